/*
 * Records the pointer position when the object is pressed. While the press is held, IsDropFailed
 * reports true once the pointer has moved more than 140 pixels from there on either axis.
 */
using UnityEngine;

class ShortCutDropFailed : MonoBehaviour
{
	Vector2 _StartMousePosition = Vector2.zero;
	bool _IsDown = false;

	protected void OnMouseDown()
	{
		_IsDown = true;
		_StartMousePosition = Input.mousePosition;
	}
	protected void OnMouseUp()
	{
		_IsDown = false;
	}
	public bool IsDropFailed()
	{
		// A released press never counts, however far the pointer moved.
		if( !_IsDown )
		{
			return false;
		}

		if( _StartMousePosition.x != Input.mousePosition.x ||
		    _StartMousePosition.y != Input.mousePosition.y )
		{
			// Distances, so movement past 140 pixels counts whichever way it goes.
			float dx = _StartMousePosition.x / 100f - Input.mousePosition.x / 100f;
			float dy = _StartMousePosition.y / 100f - Input.mousePosition.y / 100f;

			if( Mathf.Abs(dx) > 1.4f ||
			    Mathf.Abs(dy) > 1.4f )
			{
				return true;
			}
		}

		return false;
	}
}
