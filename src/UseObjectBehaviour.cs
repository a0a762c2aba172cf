/*
 * Forwards mouse drag, down and up events from this object to the ControlScrollbar on its parent,
 * so pressing and dragging on a child moves the scrollbar; a parent without ControlScrollbar
 * throws.
 */
using UnityEngine;

public class UseObjectBehaviour : MonoBehaviour
{
	protected void OnMouseDrag()
	{
		ControlScrollbar controlScrollbar = transform.parent.GetComponent<ControlScrollbar>();
		controlScrollbar.OnMouseDrag();
	}
	protected void OnMouseDown()
	{
		ControlScrollbar controlScrollbar = transform.parent.GetComponent<ControlScrollbar>();
		controlScrollbar.OnMouseDown();
	}
	protected void OnMouseUp()
	{
		ControlScrollbar controlScrollbar = transform.parent.GetComponent<ControlScrollbar>();
		controlScrollbar.OnMouseUp();
	}
}
