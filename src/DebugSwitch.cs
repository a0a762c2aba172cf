using UnityEngine;

/// <summary>
/// Toggles GameDebug.enabled after three presses, each within 0.5 s of the previous one, and shows
/// a toast with the new state. Update clears the count once 0.5 s pass without a press.
/// </summary>
public class DebugSwitch : MonoBehaviour 
{
	private int _Count = 0;
	private float _CurTime = 0.0f;
	private float _MaxTime = 0.5f;
	
	public DebugSwitch() {}
	
	private void Start()
	{
		if (GameDebug.enabled == true)
		{
			Pritaza.Native.Toast(string.Format("Game Debug Enabled: {0}", GameDebug.enabled));
		}
	}

	private void OnMouseDown()
	{
		_CurTime = 0.0f;
		_Count++;
		
		if (_Count >= 3)
		{
			_Count = 0;
			
			GameDebug.enabled = !GameDebug.enabled;
			Pritaza.Native.Toast(string.Format("Game Debug Enabled: {0}", GameDebug.enabled));
		}
	}

	private void Update()
	{
		_CurTime += Time.deltaTime;
		if (_CurTime >= _MaxTime)
		{
			_CurTime = 0.0f;
			_Count = 0;
		}
	}
}
