/*
 * Shows one item's icon, name, type text and description in a popup that opens itself on Start and
 * names its parent object for removal on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIItemDetail : IUI
{
	public GameObject _ScrollRight;
	public GameObject _Content;

	public Image _Icon;
	public Text _Title;
	public Text _Type;
	public Text _Detail;

	/// <summary>
	/// Fills the fields from ItemsDB, then keeps the scrollbar reset while the popup animates in.
	/// </summary>
	public void UpdateData(int item_id)
	{
		var item = ItemsDB.GetItem(item_id);
		_Icon.sprite = ItemsDB.GetIcon(item_id, _Icon);
		_Title.text = item.name;
		_Type.text = ItemsDB.GetTypeString(item_id);
		_Detail.text = item.desc;

		StartCoroutine(UpdateScroll());
	}

	private List<GameObject> _SubjectIns = new List<GameObject>();

	/// <summary>
	/// Sets the scrollbar value to 1 at the end of every frame until the UIAnimateScale reports its
	/// forward animation has ended.
	/// </summary>
	private IEnumerator UpdateScroll()
	{
		while(true) {
			yield return new WaitForEndOfFrame();
			_ScrollRight.GetComponent<Scrollbar>().value = 1;
			UIAnimateScale anim = GetComponent<UIAnimateScale>();
			if(anim.isEnddForward){
				break;
			}
		}
	}

	void Start()
	{
		Open();
	}

	public override bool OnCheckOpen() { return true; }
	public override void OnOpen()
	{
		StartCoroutine(UpdateScroll());
	}
	
	/// <summary>
	/// Marks the popup for destruction and names its parent as the object to remove.
	/// </summary>
	public override void OnClose()
	{
		closeDestroy = true;
		destroyObject = transform.parent.gameObject;
	}
}
