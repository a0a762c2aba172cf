/*
 * Runs a settings panel with four volume sliders (index 0 master, 1 music, 2 sound, 3 voice),
 * min/max buttons for each slider, and six switches: the same four channel mutes, then vibration
 * (4) and ControlTutorial's enabled state (5). Start loads each flag and volume from SoundManager,
 * PlayerPrefs and ControlTutorial into fields and widgets. The volume fields hold the last values
 * sent to SoundManager, and CheckAndUpdateValue pushes only the sliders that differ from them.
 * Every switch handler stores its flag first, then redraws the switch and sprites from that same
 * flag, so the field, the store and the widget agree.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
	[SerializeField]Button[] _BTMin = null;
	[SerializeField]Button[] _BTMax = null;
	[SerializeField]Slider[] _Bar = null;
	[SerializeField]Toggle[] _SWButton = null;
	[SerializeField]Sprite _ImageBarUnlock;
	[SerializeField]Sprite _ImageBarlock;
	[SerializeField]Sprite _ImageMinUnlock;
	[SerializeField]Sprite _ImageMinlock;
	[SerializeField]Sprite _ImageMaxUnlock;
	[SerializeField]Sprite _ImageMaxlock;

	float _MasterVolume;
	float _SoundVolume;
	float _MusicVolume;
	float _VoiceVolume;

	bool _MuteMaster = false;
	bool _MuteSound = false;
	bool _MuteBGM = false;
	bool _MuteVoice = false;
	bool _MuteVibrate = false;
	bool _MuteGod = false;

	/// <summary>
	/// Needs _BTMin and _SWButton to be at least as long as _BTMax; at any index above 3 the button
	/// gets a null click action.
	/// </summary>
	void Start ()
	{
		//add new script to min, max buttons
		for( int i = 0; i < _BTMax.Length; ++i )
		{
			Action<Toggle> onClick = null;
			if( i == 0 )
				onClick = OnMasterClick;
			if( i == 1 )
				onClick = OnMusicClick;
			if( i == 2 )
				onClick = OnSoundClick;
			if( i == 3 )
				onClick = OnVoiceClick;

			_BTMax[i].gameObject.AddComponent<VolumeControl>().
					Setup( this, i, VolumeControl.Type.MAX, _SWButton[i], onClick );
			_BTMin[i].gameObject.AddComponent<VolumeControl>().
					Setup( this, i, VolumeControl.Type.MIN, _SWButton[i], onClick );
		}

		//init mute varible
		_MuteMaster = SoundManager.GetMuteMaster();
		_MuteBGM = SoundManager.GetMuteBGM();
		_MuteSound = SoundManager.GetMuteSound();
		_MuteVoice = SoundManager.GetMuteVoice();
		// Fields hold "muted", while vibrate and ControlTutorial store "enabled", hence the
		// negation.
		_MuteVibrate = !Setting.GetVibrateOn();
		_MuteGod = !ControlTutorial.GetEnabled();

		//init volume varible
		_MasterVolume = SoundManager.GetVolumeMaster();
		_MusicVolume = SoundManager.GetVolumeBGM();
		_SoundVolume = SoundManager.GetVolumeSound();
		_VoiceVolume = SoundManager.GetVolumeVoice();

		//init slider volume
		_Bar[0].value = _MasterVolume;
		_Bar[1].value = _MusicVolume;
		_Bar[2].value = _SoundVolume;
		_Bar[3].value = _VoiceVolume;

		//init mute
		Visual_MuteMaster( _MuteMaster );
		Visual_MuteBGM( _MuteBGM );
		Visual_MuteSound( _MuteSound );
		Visual_MuteVoice( _MuteVoice );
		Visual_MuteVibrate( _MuteVibrate );
		Visual_MuteGod( _MuteGod );
		
		// Bars were just set from the loaded fields, so this only sends a volume whose slider kept
		// a value different from the one loaded.
		CheckAndUpdateValue();
	}
	public static bool GetVibrateOn(){
		// With no saved key the default 1 makes vibration count as on.
		return PlayerPrefs.GetInt("vibrate",1) == 1;
	}
	public static void SetVibrateOn(bool set){
		PlayerPrefs.SetInt("vibrate",set ? 1:0);
	}
	public float GetVolume()
	{
		return _MusicVolume;
	}
	/// <summary>
	/// A muted channel (set true) shows the lock sprites on its fill, min and max buttons; unmuted
	/// shows the unlock ones.
	/// </summary>
	void UpdateLockState(int index, bool set ){
		if (set == false) {
			_Bar[index].fillRect.GetComponent<Image>().sprite = _ImageBarUnlock;
			_BTMin[index].GetComponent<Image>().sprite = _ImageMinUnlock;
			_BTMax[index].GetComponent<Image>().sprite = _ImageMaxUnlock;
		} 
		else {
			_Bar[index].fillRect.GetComponent<Image>().sprite = _ImageBarlock;
			_BTMin[index].GetComponent<Image>().sprite = _ImageMinlock;
			_BTMax[index].GetComponent<Image>().sprite = _ImageMaxlock;
		}
	}
	void Visual_MuteMaster( bool set )
	{
		// A switch that is on means sound, so it shows the inverse of the mute flag.
		_SWButton[0].isOn = !set;
		UpdateLockState( 0, set );
	}
	void Visual_MuteBGM( bool set )
	{
		_SWButton[1].isOn = !set;
		UpdateLockState( 1, set );
	}
	void Visual_MuteSound( bool set )
	{
		_SWButton[2].isOn = !set;
		UpdateLockState( 2, set );
	}
	void Visual_MuteVoice( bool set )
	{
		_SWButton[3].isOn = !set;
		UpdateLockState( 3, set );
	}
	void Visual_MuteVibrate( bool set ){
		_SWButton[4].isOn = !set;	
	}
	void Visual_MuteGod( bool set ){
		_SWButton[5].isOn = !set;				
	}

	/// <summary>
	/// With mode 1, each call adds half the frame time, so a bar held for about two seconds goes
	/// from 0 to 1; negative mode lowers it the same way.
	/// </summary>
	public void OnValuePress( int idx, int mode )
	{
		var bar = _Bar[idx];
		var before = bar.value;

		float after = before + ( Time.deltaTime/2.0f ) * mode;
		if( after < 0 )
		{
			after = 0;
		}
		else if( after > 1 )
		{
			after = 1;
		}

		bar.value = after;

		// Moving master rescales the other bars by the same ratio, e.g. master 0.5 to 0.25 turns
		// music 0.4 into 0.2. If master started at 0 the ratio cannot be taken, so the others are
		// set to 0.
		if( idx == 0 )
		{
			if( before <= 0 )
			{
				_Bar[1].value = 0;
				_Bar[2].value = 0;
				_Bar[3].value = 0;
			}
			else
			{
				_Bar[1].value = ( bar.value ) * ( _Bar[1].value ) / before;
				_Bar[2].value = ( bar.value ) * ( _Bar[2].value ) / before;
				_Bar[3].value = ( bar.value ) * ( _Bar[3].value ) / before;
			}
		}
		
		CheckAndUpdateValue();
	}

	/// <summary>
	/// Switching master off mutes all four channels, and switching it on unmutes all four.
	/// </summary>
	public void OnMasterClick( Toggle tog )
	{
		if ( !tog.isOn ) 
		{
			_MuteMaster = true;
			SoundManager.MuteMaster( _MuteMaster );
			Visual_MuteMaster( _MuteMaster );
			
			_MuteBGM = true;
			SoundManager.MuteBGM( _MuteBGM );
			Visual_MuteBGM( _MuteBGM );
			
			_MuteSound = true;
			SoundManager.MuteSound( _MuteSound );
			Visual_MuteSound( _MuteSound );
			
			_MuteVoice = true;
			SoundManager.MuteVoice( _MuteVoice );
			Visual_MuteVoice( _MuteVoice );
		}
		else 
		{
			_MuteMaster = false;
			SoundManager.MuteMaster( _MuteMaster );
			Visual_MuteMaster( _MuteMaster );
			
			_MuteBGM = false;
			SoundManager.MuteBGM( _MuteBGM );
			Visual_MuteBGM( _MuteBGM );
			
			_MuteSound = false;
			SoundManager.MuteSound( _MuteSound );
			Visual_MuteSound( _MuteSound );
			
			_MuteVoice = false;
			SoundManager.MuteVoice( _MuteVoice );
			Visual_MuteVoice( _MuteVoice );
		}
	}
	
	/// <summary>
	/// Turning a single channel on also unmutes master, but the other channels stay muted.
	/// </summary>
	public void OnMusicClick( Toggle tog )
	{
		if( !tog.isOn )
		{
			_MuteBGM = true;
			SoundManager.MuteBGM( _MuteBGM );
			Visual_MuteBGM( _MuteBGM );
		}
		else
		{
			_MuteMaster = false;
			SoundManager.MuteMaster( _MuteMaster );
			Visual_MuteMaster( _MuteMaster );
			

			_MuteBGM = false;
			SoundManager.MuteBGM( _MuteBGM );
			Visual_MuteBGM( _MuteBGM );
		
		}
	}

	public void OnSoundClick( Toggle tog )
	{
		if( !tog.isOn )
		{
			_MuteSound = true;
			SoundManager.MuteSound( _MuteSound );
			Visual_MuteSound( _MuteSound );
		}
		else
		{
			_MuteMaster = false;
			SoundManager.MuteMaster( _MuteMaster );
			Visual_MuteMaster( _MuteMaster );
			
			_MuteSound = false;
			SoundManager.MuteSound( _MuteSound );
			Visual_MuteSound( _MuteSound );

		}
	}

	public void OnVoiceClick( Toggle tog )
	{
		if( !tog.isOn )
		{
			_MuteVoice = true;
			SoundManager.MuteVoice( _MuteVoice );
			Visual_MuteVoice( _MuteVoice );
		}
		else
		{
			_MuteMaster = false;
			SoundManager.MuteMaster( _MuteMaster );
			Visual_MuteMaster( _MuteMaster );
			
			_MuteVoice = false;
			SoundManager.MuteVoice( _MuteVoice );
			Visual_MuteVoice( _MuteVoice );

		}
	}

	public void OnVibrateClick( Toggle tog ){
		if( !tog.isOn )
		{
			_MuteVibrate = true;
			Setting.SetVibrateOn(!_MuteVibrate);
			Visual_MuteVibrate( _MuteVibrate );
		}
		else
		{			
			_MuteVibrate = false;
			Setting.SetVibrateOn(!_MuteVibrate);
			Visual_MuteVibrate( _MuteVibrate );
		}
	}

	public void OnGodFingerClick( Toggle tog ){
		if( !tog.isOn )
		{
			_MuteGod = true;
			ControlTutorial.SetEnabled(!_MuteGod);
			Visual_MuteGod( _MuteGod );
		}
		else
		{			
			_MuteGod = false;
			ControlTutorial.SetEnabled(!_MuteGod);
			Visual_MuteGod( _MuteGod );
		}
	}
	
	/// <summary>
	/// Switches are set first because each handler reads isOn. Master runs first and unmutes every
	/// channel, and the tutorial switch defaults to off. Writing _Bar[0] here does not rescale the
	/// other bars, because that only happens in OnValuePress.
	/// </summary>
	public void OnDefaultClick()
	{

		//init switches
		_SWButton[0].isOn = true;
		_SWButton[1].isOn = true;
		_SWButton[2].isOn = true;
		_SWButton[3].isOn = true;
		_SWButton[4].isOn = true;
		_SWButton[5].isOn = false;


		OnMasterClick(_SWButton[0]);
		OnMusicClick(_SWButton[1]);
		OnSoundClick(_SWButton[2]);
		OnVoiceClick(_SWButton[3]);
		OnVibrateClick(_SWButton[4]);
		OnGodFingerClick(_SWButton[5]);

		//init slider volume
		_Bar[0].value = 1f;
		_Bar[1].value = 0.4f;
		_Bar[2].value = 0.8f;
		_Bar[3].value = 1f;

		CheckAndUpdateValue();
	}



	/// <summary>
	/// Floats are compared exactly, so any change to a slider, even a tiny one, is sent.
	/// </summary>
	public void CheckAndUpdateValue()
	{
		if( _MasterVolume != _Bar[0].value )
		{
			_MasterVolume = _Bar[0].value;
			SoundManager.VolumeMaster( _MasterVolume );
		}

		if( _MusicVolume != _Bar[1].value )
		{
			_MusicVolume = _Bar[1].value;
			SoundManager.VolumeBGM( _MusicVolume );
		}

		if( _SoundVolume != _Bar[2].value )
		{
			_SoundVolume = _Bar[2].value;
			SoundManager.VolumeSound( _SoundVolume );
		}

		if( _VoiceVolume != _Bar[3].value )
		{
			_VoiceVolume = _Bar[3].value;
			SoundManager.VolumeVoice( _VoiceVolume );
		}
	}
}
