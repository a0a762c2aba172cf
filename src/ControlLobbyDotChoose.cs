using UnityEngine;

#if EMAIL || BUILD_ALL || !UNITY_EDITOR
class ControlLobbyDotChoose : MonoBehaviour {
	
	protected void OnMouseUpAsButton() {
		
		
		UIRoomLobby rl = GetComponentInParent<UIRoomLobby>();
		bool value = rl.SelectDot(int.Parse(transform.name));
		
		if (value) {
			SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1f);
		}
	}
}

#endif
