using UnityEngine;

internal class ControlPlaying : MonoBehaviour
{
	public int _Seat = -1;
	
	public ControlPlaying() {}
	
	/// <summary>
	/// Shows the ready effect on this seat when it matches chair and removes it otherwise; the
	/// "effect" child name is what keeps it to one instance.
	/// </summary>
	public void DoGamePlayingEnabled(int chair)
	{
		if (_Seat == chair)
		{
			if (transform.Find("effect") == null)
			{
				GameObject effect = Instantiate(Resources.Load("Play/PlayEffect/play_effect_ready")) as GameObject;
				effect.name = "effect";
				effect.transform.parent = transform;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.rotation = Quaternion.identity;
			}
			
			// Only seat 0 plays the warning sound, so it is heard once per turn and not for every
			// seat.
			if (_Seat == 0)
			{
				SoundManager.PlayAudioClip(SoundManager.SFXType.WARN_HEY, Camera.main.transform.position, 1);
			}
		}
		else
		{
			Transform effect = transform.Find("effect");
			if (effect != null)
			{
				Destroy(effect.gameObject);
			}
		}
	}
}
