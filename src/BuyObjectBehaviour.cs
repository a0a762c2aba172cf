/*
 * Passes mouse down, drag and up on this object to the ControlScrollbar on its parent, so dragging
 * an item scrolls the list; the parent needs that component.
 */
using UnityEngine;

public class BuyObjectBehaviour : MonoBehaviour
{
	protected void OnMouseDrag ()
	{
		ControlScrollbar control = transform.parent.GetComponent<ControlScrollbar> ();
		control.OnMouseDrag ();
	}

	protected void OnMouseDown ()
	{
		ControlScrollbar control = transform.parent.GetComponent<ControlScrollbar> ();
		control.OnMouseDown ();
	}

	protected void OnMouseUp ()
	{
        ControlScrollbar control = transform.parent.GetComponent<ControlScrollbar>();
		control.OnMouseUp();
	}
}
