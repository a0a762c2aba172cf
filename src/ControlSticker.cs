/*
 * Tracks a horizontal drag between press and release. The start point is rebased whenever the
 * pointer gets more than 0.4 units (40 pixels) from it, and no other code in this class reads the
 * rebased point.
 */
using UnityEngine;

internal class ControlSticker : MonoBehaviour
{
	private Vector2 _StartMousePosition = Vector2.zero;
	private bool _OutControl = true;
	
	public ControlSticker() {}
	
	public void OnMouseDrag()
	{
		if (_OutControl) return;
		
		if (_StartMousePosition.x != Input.mousePosition.x)
		{
			float move_x = (Input.mousePosition.x / 100.0f) - (_StartMousePosition.x / 100.0f);
			
			if (move_x < -0.4f || move_x > 0.4f)
			{
				_StartMousePosition = Input.mousePosition;
			}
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
