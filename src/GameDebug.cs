using UnityEngine;

/// <summary>
/// Keeps a debug flag stored as the presence of the "game_debug" preference key, which is read only
/// on the first get. Setting the flag writes or deletes the key; only presence matters, not the
/// stored 1.
/// </summary>
public class GameDebug 
{
	protected static bool _Enabled = false;
	protected static bool _Load = false;

	public static bool enabled
	{
		get 
		{ 
			if (_Load == false)
			{
				_Load = true;
				_Enabled = PlayerPrefs.HasKey("game_debug");
			}
			
			return _Enabled; 
		}
		set 
		{ 
			_Enabled = value;
			if (_Enabled)
			{
				PlayerPrefs.SetInt("game_debug", 1);
			}
			else
			{
				PlayerPrefs.DeleteKey("game_debug");
			}
		}
	}
}
