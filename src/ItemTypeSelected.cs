/*
 * On click, sends this object's name as the selected type to BCUpdateSelectType on this object or
 * its parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemTypeSelected : MonoBehaviour, IPointerClickHandler {

	#region IPointerClickHandler implementation

	public void OnPointerClick(PointerEventData eventData) {

		SendMessageUpwards("BCUpdateSelectType", new object[] { gameObject.name}); //invoke update select

	}

	#endregion

}
