/*
 * Opens an item detail panel for this object's item, on either a UI pointer click or a
 * UIObjectButton callback when that component is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemObjectBehaviour : MonoBehaviour, IPointerClickHandler {

	public int _ItemID = -1;

	// Use this for initialization
	void Start () {
		UIObjectButton btn = GetComponent<UIObjectButton>();
		if (btn != null) {
			btn.SetCallBack(OnButtonClick, null);
		}
	}

	private void OnButtonClick(params object[] args) {
		OpenUIItemDetail();
	}

	#region IPointerClickHandler implementation

	public void OnPointerClick(PointerEventData eventData) {
		OpenUIItemDetail();
	}

	#endregion

	private void OpenUIItemDetail() {

		// An id of -1 means unset, so the object's name is parsed as the id instead; a name that
		// is not an integer keeps -1 and opens nothing.
		if (_ItemID == -1 && !int.TryParse(name, out _ItemID)) {
			_ItemID = -1;
			return;
		}

		GameObject uiobj = (GameObject)Instantiate(Resources.Load("Item/item_detail"));

		uiobj.name = "item_detail";
		Transform root = uiobj.transform.Find("root");
		// The panel is placed at this object's z minus 20.
		root.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, transform.position.z - 20f);
		UIItemDetail uiitem_detail = root.GetComponent<UIItemDetail>();
		uiitem_detail.UpdateData(_ItemID);
	}

}
