/*
 * Turns a horizontal mouse drag into a single swipe. A press records the start point and arms the
 * drag. Once the pointer is more than 0.75 units (75 pixels) away either way, the parent's
 * UIRoomLobby.TapDot gets the offset, and a flip sound plays if it returns true.
 */
using UnityEngine;

internal class ControlRoomLobby : MonoBehaviour
{
	private Vector2 _StartMousePosition = Vector2.zero;
	private bool _OutControl = true;
	
	public ControlRoomLobby() {}
	
	public void OnMouseDrag()
	{
		if (_OutControl) return;
		
		if (_StartMousePosition.x != Input.mousePosition.x)
		{
			float move_x = (Input.mousePosition.x / 100.0f) - (_StartMousePosition.x / 100.0f);
			
			if (move_x < -0.75f || move_x > 0.75f)
			{
				// Disarming before TapDot means one press produces at most one swipe, even if the
				// drag continues.
				_OutControl = true;
				bool result = transform.parent.GetComponent<UIRoomLobby>().TapDot(move_x);
				if (result)
				{
					SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1);
				}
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
