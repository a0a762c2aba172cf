using UnityEngine;

#if EMAIL || BUILD_ALL || !UNITY_EDITOR
class ControlLobbyDotChoose : MonoBehaviour {
	
	protected void OnMouseUpAsButton() {
		
		
		UIRoomLobby room_lobby = GetComponentInParent<UIRoomLobby>();
		bool changed = room_lobby.SelectDot(int.Parse(transform.name));
		
		if (changed) {
			SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1f);
		}
	}
}

#endif
