/*
 * On click, parses an object named like "3_7" into 3 and 7 and sends both to BCUpdateSelectDetail
 * on this object or its parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSelected : MonoBehaviour, IPointerClickHandler {

	#region IPointerClickHandler implementation

	public void OnPointerClick(PointerEventData eventData) {

		string[] ids = gameObject.name.Split('_');
		SendMessageUpwards("BCUpdateSelectDetail", new object[] { int.Parse(ids[0]), int.Parse(ids[1]) }); //invoke update select

	}

	#endregion

}
