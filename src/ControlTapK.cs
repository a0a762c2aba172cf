using UnityEngine;

/// <summary>
/// Turns horizontal drag on an object with a ControlK into a steering value from -1 to 1 and passes
/// it to MoveCustom on each drag frame. Presses are ignored while isUpdateStep is set, and release
/// calls ResetControlSelf.
/// </summary>
internal class ControlTapK : MonoBehaviour
{
	private Vector2 _StartMousePosition = Vector2.zero;
	private bool _OutControl = true;
	
	public ControlTapK() {}
	
	public void OnMouseDrag()
	{
		if (_OutControl) return;
		
		if (_StartMousePosition.x != Input.mousePosition.x)
		{
			float move = (Input.mousePosition.x / 100.0f) - (_StartMousePosition.x / 100.0f);

			if (move != 0) 
			{
				float limit = 0.2f;
				
				if (move < -limit)
				{
					move = -limit;
				}
				else if (move > limit)
				{
					move = limit;
				}
				
				ControlK control = GetComponent<ControlK>();
				if (control != null)
				{
					// The offset is measured from the press point and is never rebased. A 10-pixel
					// drag right gives move 0.1 and angle 0.5, while 50 pixels clamps to 0.2 and
					// gives angle 1.
					float angle = move / limit;
					
					bool result = control.MoveCustom(angle);
					if (result)
					{
					}
				}
			}
		}
	}
	
	public void OnMouseDown()
	{
		ControlK control = GetComponent<ControlK>();
		if (control != null && control.isUpdateStep) return;
		
		_StartMousePosition = Input.mousePosition;
		_OutControl = false;
	}
	
	public void OnMouseUp()
	{
		_OutControl = true;
		
		ControlK control = GetComponent<ControlK>();
		if (control != null)
		{
			control.ResetControlSelf();
		}
	}
}
