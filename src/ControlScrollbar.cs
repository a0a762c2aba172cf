/*
 * Scrolls a ScrollBar by vertical drag. Each drag frame with a changed y passes the distance moved
 * in units of 100 pixels, positive when moving down, to TranslateScroll.
 */
using UnityEngine;

internal class ControlScrollbar : MonoBehaviour
{
	public GameObject _ScrollBar;
	
	private Vector2 _StartMousePosition = Vector2.zero;
	private bool _OutControl = true;
	
	public ControlScrollbar() {}
	
	public void OnMouseDrag()
	{
		if (_OutControl) return;
		
		if (_StartMousePosition.y != Input.mousePosition.y)
		{
			float move_y = (_StartMousePosition.y / 100.0f) - (Input.mousePosition.y / 100.0f);
			
			ScrollBar scroll_bar = _ScrollBar.GetComponent<ScrollBar>();
			scroll_bar.TranslateScroll(move_y);
			
			// Rebasing the start point makes each call incremental: dragging 30 pixels down over
			// three frames sends 0.1 three times.
			_StartMousePosition = Input.mousePosition;
		}
	}
	
	public void OnMouseDown()
	{
		_StartMousePosition = Input.mousePosition;
		_OutControl = false;
	}
	
	public void OnMouseUp()
	{
		_OutControl = true;
	}
}
