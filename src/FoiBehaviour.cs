using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints a UI Image through a wrapping cycle of seven colors. Every 0.33 s the blend moves on to
/// the next pair in _MainColor. The hue is nudged by this frame's deltaTime/2.15, and alpha swings
/// between 0.3 and 1.0.
/// </summary>
public class FoiBehaviour : MonoBehaviour
{
	private int _StartColor = 0;
	
	private Color[] _MainColor = new Color[]
	{
		new Color(254.0f / 255.0f, 0, 0),
		new Color(254.0f / 255.0f, 102.0f / 255.0f, 0),
		new Color(254.0f / 255.0f, 237.0f / 255.0f, 0),
		new Color(0, 254.0f / 255.0f, 0),
		new Color(0, 152.0f / 255.0f, 254.0f / 255.0f),
		new Color(68.0f / 255.0f, 0, 254.0f / 255.0f),
		new Color(152.0f / 255.0f, 0, 254.0f / 255.0f)
	};
	
	private int _EndColor = 1;

	private Image _Image;
	private float _Cur = 0;
	
	private float _HueTime = 2.15f;
	private float _MapTime = 0.33f;
	
	private float _CurAlpha = 0f;
	private float _AlphaTime = 2.75f;
	private float _Dir = 1f;
	
	private HSBColor _HSBC;
	
	private void Start()
	{
		_Image = GetComponent<Image>();
	}

	private void FixedUpdate()
	{
		if (_Image == null) return;
		
		float deltaTime = Time.deltaTime;
		
		// _Cur runs from 0 to 1 over _MapTime and is clamped at exactly 1, so the equality check
		// below can fire.
		_Cur += deltaTime / _MapTime;
		if (_Cur > 1f)
		{
			_Cur = 1f;
		}
		
		Color color = Color.Lerp(_MainColor[_StartColor], _MainColor[_EndColor], _Cur);
		
		_HSBC = HSBColor.FromColor(color);
		_HSBC.h = (_HSBC.h + deltaTime / _HueTime) % 1f;
		
		color = HSBColor.ToColor(_HSBC);
		
		// Going from 0 to 0.7 takes 0.7 × 2.75 = 1.925 s each way, and the direction flips at each
		// bound.
		_CurAlpha += deltaTime / _AlphaTime * _Dir;
		if (_CurAlpha > 0.7f)
		{
			_CurAlpha = 0.7f;
			_Dir = -1f;
		}
		else if (_CurAlpha < 0.0f)
		{
			_CurAlpha = 0.0f;
			_Dir = 1f;
		}
		
		color = new Color(color.r, color.g, color.b, 0.3f + _CurAlpha);
		
		_Image.color = color;
		
		if (_Cur == 1f)
		{
			_Cur = 0;
			
			_StartColor = GetNextIndex(_StartColor);
			_EndColor = GetNextIndex(_EndColor);
		}
	}

	private int GetNextIndex(int index)
	{
		index++;
		if (index >= _MainColor.Length)
		{
			index = 0;
		}
		
		return index;
	}
}
