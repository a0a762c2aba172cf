/*
 * Runs a draggable knob whose 0–1 value moves it along its parent's texture width and sets the
 * parent ClipMesh's clipX. Dragging converts the pointer's world-x movement since the press into a
 * fraction of that width, added to the value saved at the press.
 */
using UnityEngine;

public class SlideBar : MonoBehaviour
{
	public delegate void CallBack();

	SlideBar.CallBack _CallBack;
	ClipMesh _Value;
	float _StartPos = 0;
	float _StartVal = 0;
	float _SlideValue = 0.5f;

	/// <summary>
	/// Values outside 0–1 are clamped, and every write repositions the knob.
	/// </summary>
	public float value
	{
		set
		{
			_SlideValue = value;

			if( _SlideValue < 0 )
			{
				_SlideValue = 0;
			}
			else if( _SlideValue > 1 )
			{
				_SlideValue = 1;
			}

			UpdateSlide();
		}
		get
		{
			return _SlideValue;
		}
	}

	protected void Awake()
	{
		// The parent must carry a ClipMesh, because UpdateSlide and dragging read its texture.
		_Value = transform.parent.GetComponent<ClipMesh>();
	}

	protected void Start()
	{
		UpdateSlide();
	}

	protected void UpdateSlide()
	{
		// At 100 pixels per unit a 300-pixel texture gives a 3-unit track, with the knob at width
		// times value.
		float width = _Value.texture.width / 100f;

		var pos = transform.localPosition;
		transform.localPosition = new Vector3( width * _SlideValue, pos.y, pos.z );

		_Value.clipX = _SlideValue;
	}

	protected void OnMouseDrag()
	{
		// Zero marks that no press is active, so a press that starts exactly at world x 0 cannot
		// drag.
		if( _StartPos == 0 )
		{
			return;
		}

		float width = _Value.texture.width/100f;

		float pos = Camera.main.ScreenToWorldPoint( Input.mousePosition ).x - _StartPos;
		// For a 3-unit track, dragging 1.5 units right adds 0.5 to the starting value.
		float delta = pos / width;
		value = _StartVal + delta;
	}

	protected void OnMouseDown()
	{
		_StartPos = Camera.main.ScreenToWorldPoint( Input.mousePosition ).x;
		_StartVal = _SlideValue;
	}

	protected void OnMouseUp()
	{
		_StartPos = 0;
		_StartVal = 0;
	}
}
