/*
 * Forwards Unity's frame, GUI, scene-load, focus and quit events to the Game singleton and the
 * network layer. Start sends any scene other than Loading to it while no bundle loader exists,
 * keeping that scene's build index. Only the instance returned by Game.getMain stays; any other
 * removes itself.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class Main : MonoBehaviour {

	private bool _Use;
	private static Co _Co;

	public static Co co {
		get { return _Co; }
	}

	private void Start() {

		if (!SceneManager.GetActiveScene().name.Equals("Loading") && Game.Instance.loader == null) {
			LoadingController.nextLevel = SceneManager.GetActiveScene().buildIndex;
			SceneManager.LoadScene("Loading");
			return;
		}

		Main main = Game.getMain();
		if (main != this) {
			Destroy(this);
			return;
		}

		// _Use stays false on redirected or duplicate instances, so their event methods do
		// nothing.
		_Use = true;

		_Co = gameObject.AddComponent<Co>();
		_Co.Init();

		Game.Instance.Start();
	}

	private void Update() {

		if (!_Use)
			return;

		Game.Instance.Update();
		GameNetwork.GetInstance().ProcessNetworkEvents(false);
	}

	private void OnGUI() {

		if (!_Use)
			return;

		GUIEx.InBound();
		Game.Instance.OnGUI();
		GUIEx.OutBound();
	}

	private void OnApplicationQuit() {
		if (!_Use)
			return;

		GameNetwork.GetInstance().ClearRemote();
	}

	private void OnLevelWasLoaded() {

		if (!_Use)
			return;

		Game.GetInstance().OnLevelWasLoaded(this);
	}

	private void OnApplicationFocus(bool focusStatus) {
		if (!_Use)
			return;

		Game.GetInstance().OnApplicationFocus(focusStatus);
	}
}
