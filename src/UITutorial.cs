/*
 * Tutorial pager that shows one of ten images from Resources, turned with next/previous buttons or
 * a horizontal drag. Both directions wrap around. Drag handlers turn at most one page per drag,
 * using _OutControl as a latch that OnBeginDrag opens and a page turn or OnEndDrag closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITutorial : IUI, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	[SerializeField]
	private Image _Content;
	/// <summary>
	/// Stays null until init runs.
	/// </summary>
	private GameObject _Tutorial;

	private int _Index = 0;
	private int _MaxImage = 10;

	private Vector2 _StartMousePosition = Vector2.zero;
	private bool _OutControl = true;

	public GameObject tutorial {
		get {
			return _Tutorial;
		}
	}

	public override bool OnCheckOpen ()
	{
		return true;
	}

	public override void OnOpen ()
	{

	}

	public override void OnClose ()
	{

	}

	/// <summary>
	/// Finds the object by scene path and hides it.
	/// </summary>
	public void init() {
		_Tutorial = GameObject.Find("info_data/tutorial");
		_Tutorial.SetActive(false);
	}

	/// <summary>
	/// Returns false, without reloading, when the index is already shown.
	/// </summary>
	public bool SelectPage(int index) {
		if (_Index == index)
			return false;

		_Index = index;
		SetImage(_Index);
		return true;
	}

	// OnButton
	public void OnNext()
	{
		int toIndex = _Index;
		toIndex += 1;
		if (toIndex >= _MaxImage)
		{
			toIndex = 0;
		}
		SelectPage(toIndex);
	}

	public void OnPrevious()
	{
		int toIndex = _Index;
		toIndex -= 1;
		if (toIndex < 0)
		{
			toIndex = _MaxImage - 1;
		}
		SelectPage(toIndex);
	}

	private void SetImage(int index)
	{
            // Image names are one-based, so index 0 loads "Tutorial/1" and index 9 loads
            // "Tutorial/10".
            _Content.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Tutorial/" + (index + 1));
        }

	#region IDragHandler implementation

	public void OnDrag (PointerEventData eventData)
	{
		if (_OutControl)
			return;
		
		if (_StartMousePosition.x != Input.mousePosition.x)
		{
			// Dividing by 100 makes the threshold 100 pixels. For example, a drag from x 300 to
			// 180 gives -1.2 and turns to the next page, and one to 420 gives 1.2 and turns back.
			float deltaX = (Input.mousePosition.x / 100) - (_StartMousePosition.x / 100);
			if (deltaX < -1 || deltaX > 1)
			{
				_OutControl = true;
				
				if (deltaX < -1)
				{
					OnNext();
				}
				else if (deltaX > 1)
				{
					OnPrevious();
				}
				
				SoundManager.PlayAudioClip(SoundManager.SFXType.GUIDE, Camera.main.transform.position);
			}
		}
	}

	#endregion

	#region IBeginDragHandler implementation

	public void OnBeginDrag (PointerEventData eventData)
	{
		_StartMousePosition = Input.mousePosition;
		_OutControl = false;
	}

	#endregion

	#region IEndDragHandler implementation

	public void OnEndDrag (PointerEventData eventData)
	{
		_OutControl = true;
	}

	#endregion
}
