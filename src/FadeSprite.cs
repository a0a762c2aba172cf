/*
 * Fades the Renderer's material alpha over _Time seconds. Init caches the current colour as the
 * fade-in target, so it must run before DoFadeIn, or the fade ends at Color's default value. Both
 * Do methods only set the endpoints and the countdown; Update does the interpolation.
 */
using UnityEngine;

public class FadeSprite : MonoBehaviour {

	public float _Time = 0.5F;
	Color _ImageColor;
	Color _Start, _End;
	float _T;
	
	public void Init()
	{
		if(this.GetComponent<Renderer>() == null || this.GetComponent<Renderer>().material == null) return;

		_ImageColor = this.GetComponent<Renderer>().material.color;
	}

	public void DoFadeIn()
	{
		_Start = new Color(_ImageColor.r, _ImageColor.g, _ImageColor.b, 0);
		_End = _ImageColor;
		_T = _Time;

		this.GetComponent<Renderer>().material.color = _Start;
	}
	
	public void DoFadeOut()
	{
		_Start = this.GetComponent<Renderer>().material.color;
		_End = new Color(_Start.r, _Start.g, _Start.b, 0);
		_T = _Time;
	}

	/// <summary>
	/// Progress is 1 - _T / _Time, so 0.2 s into a 0.5 s fade gives 0.4. Clamping _T at 0 makes the
	/// last frame land exactly on _End.
	/// </summary>
	protected void Update()
	{
		if( _T > 0){
			_T -= Time.deltaTime;
			if( _T < 0) _T = 0;
			
			this.GetComponent<Renderer>().material.color = Color.Lerp( _Start, _End, 1 - ( _T / _Time ) );
		}

	}
}
