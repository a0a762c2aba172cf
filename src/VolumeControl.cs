/*
 * Makes a held press on a volume button repeat. Setup must run first to supply the Setting, the
 * slot index, the direction and the toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VolumeControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public enum Type {
		MIN = -1,
		MAX = +1,
	}

	private Setting _Setting;
	private int _Index;
	private Type _Type;
	private bool _IsDown;
	private UnityEngine.UI.Toggle _Tog;
	private System.Action<UnityEngine.UI.Toggle> _Callback;

	public void Setup ( Setting setting, int index, Type type, UnityEngine.UI.Toggle tog, System.Action<UnityEngine.UI.Toggle> callback ) {
		_Setting = setting;
		_Index = index;
		_Type = type;
		_Tog = tog;
		_Callback = callback;
	}

	/// <summary>
	/// Turns the toggle on and calls the callback once, but only if a callback exists and the
	/// toggle was off.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		_IsDown = true;
		if (_Callback != null && _Tog.isOn == false) {
			_Tog.isOn = true;
			_Callback (_Tog);
		}
	}

	/// <summary>
	/// While the button is held, OnValuePress runs every frame with the index and a step of -1 for
	/// MIN or +1 for MAX.
	/// </summary>
	private void Update ( ) {
		if (_IsDown)
			_Setting.OnValuePress (_Index, (int)_Type);
	}

	public void OnPointerUp(PointerEventData eventData) {
		_IsDown = false;
	}
}
