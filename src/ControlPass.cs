using UnityEngine;

#if EMAIL || BUILD_ALL || !UNITY_EDITOR
class ControlPass : MonoBehaviour {

    public int _Seat = -1;

    public class Data {
        public int _Val;
        public bool _Enabled;
    }

	protected void Start() {
		Animator animator = GetComponent<Animator>();
		if (animator != null) {
			animator.enabled = true;
		}
	}
	
	public void DoGamePassEnabled(Data data) {
		if (_Seat == data._Val) {
			GetComponent<Renderer>().enabled = data._Enabled;
            SoundManager.PlayAudioClip(SoundManager.SFXType.WARN_SKIP, Camera.main.transform.position, 1f);
		}
		else if (data._Val == -1) {
			GetComponent<Renderer>().enabled = data._Enabled;
		}
	}
}
#endif
