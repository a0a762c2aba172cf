using UnityEngine;
using TMPro;

/// <summary>
/// Runs one seat's turn countdown. DoGameTurnEnabled loads the turn's seconds and shows the bar
/// only on the seat whose parent object is named with that chair number; it hides the bar
/// elsewhere. Update subtracts frame time and starts a looping warning sound at five seconds for
/// chair 0. It stops when time runs out, the game leaves PLAYING, or cards are being exchanged, and
/// the sound object is destroyed on the next frame after that.
/// </summary>
internal class ControlTime : MonoBehaviour
{
	private TextMeshPro _Text;
	private float _Time;
	private Transform _BarObj;
	private bool _IsEnabled;
	private AudioSource _AudioSrc;
	private int _Chair = -1;
	
	public ControlTime() {}
	
	public void DoGameTurnEnabled(ControlPlay.Dtime turn)
	{
		Room room = Game.GetInstance().GetRoom();
		if (room == null) return;
		
		// The parent object's name must be an integer, or int.Parse throws before anything is
		// shown.
		_Chair = int.Parse(transform.parent.name);
		_BarObj = transform.Find("root");
		_Text = transform.Find("root/bar_acc/text").GetComponent<TextMeshPro>();
		
		if (_Chair == turn._Chair)
		{
			_IsEnabled = true;
			DoEnabled(true);
			
			_Time = turn._Time;
			UpdateTime(_Time);
		}
		else
		{
			_IsEnabled = false;
			DoEnabled(false);
			_Time = 0.0f;
			UpdateTime(string.Empty);
		}
	}
	
	private void UpdateTime(float val)
	{
		// Rounding up keeps "1" on screen until time is fully gone: 4.2 shows "5" and 0.3 shows
		// "1".
		UpdateTime(Mathf.Ceil(val).ToString());
	}
	
	private void UpdateTime(string val)
	{
		_Text.text = val;
	}
	
	private void DoEnabled(bool set)
	{
		_BarObj.gameObject.SetActive(set);
	}
	
	protected void Update()
	{
		if (!_IsEnabled)
		{
			if (_AudioSrc != null)
			{
				Destroy(_AudioSrc.gameObject);
			}
			
			return;
		}
		
		ControlPlay control = Camera.main.GetComponent<ControlPlay>();
		if (control.gameState != ControlPlay.GameStateType.PLAYING ||
			control.exchangeCard)
		{
			_IsEnabled = false;
			return;
		}

		_Time -= Time.deltaTime;
		
		if (_Time > 0.0f)
		{
			UpdateTime(_Time);
			
			if (_AudioSrc == null &&
				_Chair == 0 &&
				_Time <= 5.0f)
			{
				_AudioSrc = SoundManager.PlayAudioClip(SoundManager.SFXType.DOWN_TIME, Camera.main.transform.position, 1, true);
			}
		}
		else
		{
			UpdateTime(string.Empty);
			_IsEnabled = false;
		}
	}
}
