/*
 * Counts a value down by frame time and shows it rounded up, so 2.3 shows 3; the callback runs
 * once when it reaches zero.
 */
using UnityEngine;
using System;

public class AutoReduceTime : MonoBehaviour
{
	public void Set (float v, Action callback = null)
	{
		_Callback = callback;
		_Value = v;
		UpadateValue (v);
	}
	
	private void Update ()
	{
		// A value set at zero or below is only drawn and never fires the callback.
		if (_Value <= 0)
			return;

		_Value -= Time.deltaTime;
		if (_Value <= 0) {
			_Value = 0;
			if (_Callback != null)
				_Callback ();
		}
		UpadateValue (_Value);
	}
	
	private void UpadateValue (float v)
	{
		GetComponent<UnityEngine.UI.Text> ().text = Helper.Number ((long)Mathf.Ceil (v));
	}
	private float _Value = 0;
    private Action _Callback = null;
}
