/*
 * Same countdown as the float version but in double, formatted by Helper.DrawDigitTime; the
 * callback runs once on reaching zero.
 */
using UnityEngine;
using System;

public class AutoReduceTimeDigit : MonoBehaviour
{
	public void Set (double v, Action callback = null)
	{
		_Callback = callback;
		_Value = v;
		UpadateValue (v);
	}
	
	private void Update ()
	{
		// Set with zero or less draws once and leaves the callback unfired.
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
	
	private void UpadateValue (double v)
	{
		GetComponent<UnityEngine.UI.Text> ().text = Helper.DrawDigitTime (v);
	}
	private double _Value = 0;
    private Action _Callback = null;
}
