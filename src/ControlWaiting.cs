using UnityEngine;

/// <summary>
/// Shows or hides this seat's waiting renderer. Data for this chair sets it to _Enabled, and chair
/// -1 hides it on every seat. Other chairs leave it unchanged. DoGameWaitingReset sends the chair
/// -1 case.
/// </summary>
internal class ControlWaiting : MonoBehaviour
{
	public class Data
	{
		public int _Chair;
		public bool _Enabled;
	}
	
	public int _Chair = -1;
	
	public ControlWaiting() {}
	
	public void DoGameWaitingReset()
	{
		Data data = new Data();
		data._Chair = -1;
		data._Enabled = false;
		
		DoGameWaitingEnabled(data);
	}
	
	public void DoGameWaitingEnabled(Data data)
	{
		if (_Chair == data._Chair)
		{
			GetComponent<Renderer>().enabled = data._Enabled;
		}
		else if (data._Chair == -1)
		{
			GetComponent<Renderer>().enabled = false;
		}
	}
}
