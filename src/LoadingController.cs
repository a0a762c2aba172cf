/*
 * Runs the startup loading scene. It fetches a version manifest, resolves a remote bundle address,
 * sets up the bundle loader on the shared Game instance and fills the item, buff, sticker pack and
 * sticker databases from bundled JSON. It then loads the scene whose build index is in nextLevel.
 * All stages run in one coroutine chain started from Start, so each begins only after the previous
 * one ends. A failed manifest fetch or loader setup shows a dialog whose button quits the app.
 * ProgressLoad is passed to the loader as its progress callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour {
	public GameObject _Loading;

	public static int nextLevel
	{
		get { return _NextLevel; }
		set { _NextLevel=value; }
	}

	/// <summary>
	/// Defaults to build index 1. Main overwrites it with the index of a scene opened before a
	/// loader existed, so that scene is reopened after loading.
	/// </summary>
	private static int _NextLevel = 1;
	private UILoading _UILoading;

	/// <summary>
	/// Indexed by bundle mode; GetBundleMode returns 2, so the log shows Remote.
	/// </summary>
	private static string[] _ModeStr = { "Direct", "Local", "Remote" };

	protected void Awake() {
		LoginController.UpdateVersion();
	}

	// Use this for initialization
	protected void Start()
	{
		Caching.expirationDelay = 1296000; //15 day

		_UILoading = _Loading.GetComponent<UILoading>();

		DoLoad();
	}

	private void DoShowError()
	{
		Game.Instance.DoDialogMessage("การโหลดข้อมูลมีปัญหา\nลองใหม่อีกครั้ง?", new string[] { "ตกลง" }, (box, button) => {
			if (button == 0) {
				Application.Quit();
			}
			box.Clear();
		});
	}

	private void DoShowError(string str)
	{
		Game.Instance.DoDialogMessage(str, new string[] { "ตกลง" }, (box, button) => {
			if (button == 0) {
				Application.Quit();
			}
			box.Clear();
		});
	}

	private void DoLoad()
	{
		Cosub.StartCosub(this, BundleCheckVersion());
	}

	private IEnumerator BundleCheckVersion()
	{
		string url = "https://bundles.example/game/bundle190.json";
		if (LoginController._Version.Equals("beta") || LoginController._Version.Equals("alpha")) {
			url = "https://bundles.example/game/bundle190_test.json";
		}

		// The suffix is the current time in whole seconds (ticks divided by ten million), so each
		// request URL differs from the last and is not answered from a cache.
		WWW www = new WWW(url + "?t=" + System.DateTime.Now.Ticks / 10000000L);
		_UILoading.Show(-1, "กำลังรับข้อมูลเวอร์ชั่น");

		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			DoShowError();
			yield break;
		}

		Hashtable root = Pritaza.MiniJSON.jsonDecode(www.text) as Hashtable;
		if (root == null) {
			yield break;
		}

		string version = root["android"] as string;
		if (version == null) {
			yield break;
		}

		// The manifest's android value becomes a folder name added to the resolved base address.
		IEnumerator setup_coroutine = GetRedirectURL("slave/bundle190/" + version + "/");
		yield return setup_coroutine;

		string path = null;
		// Current holds the last value the redirect coroutine yielded; only a found address is a
		// string (a failed lookup leaves its request there), else BundleSetup receives a null path.
		if (setup_coroutine != null && setup_coroutine.Current is string) {
			path = setup_coroutine.Current.ToString();
		}

		yield return BundleSetup(path);

	}

	public static IEnumerator GetRedirectURL(string path)
	{
		// Any mode other than 2 yields null, which BundleCheckVersion treats as no path.
		if (GetBundleMode() != 2) {
			yield return null;
		}
		else {

			string query_url = "https://cdn.example/endpoint/name.json";

			WWW www = new WWW(query_url + "?t=" + System.DateTime.Now.Ticks / 10000000L);
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				Pritaza.Native.Toast("การหาที่อยู่มีปัญหา [1]\nลองใหม่อีกครั้ง?");
				yield break;
			}

			Hashtable root = Pritaza.MiniJSON.jsonDecode(www.text) as Hashtable;
			if (root == null) {
				yield break;
			}

			string url = root["url"] as string;
			if (string.IsNullOrEmpty(url)) {
				Pritaza.Native.Toast("การหาที่อยู่มีปัญหา [2]\nลองใหม่อีกครั้ง?");
				yield break;
			}

			// The address is switched to https before the path is appended. The combined string is
			// the final yielded value, which the caller reads from Current.
			url = url.Replace("http:", "https:");

			yield return url + path;
		}
	}

	private static int GetBundleMode()
	{
		return 2;
	}

	/// <summary>
	/// The mode only picks the log label; the returned loader is the remote one either way.
	/// </summary>
	public static Pritaza.IBundleLoader GetBundleLoader(string path) {
		int mode = GetBundleMode ();
		print(string.Format("** Use Bundle [{0}] Mode **", _ModeStr [mode]));
		return new Pritaza.U5RemoteBundleLoader (path);
	}

	private IEnumerator BundleSetup(string path) {

		Game.Instance.loader = GetBundleLoader (path);
		Game.Instance.loader.SetupSkip(_UILoading.DoEnabledSkip);

		List<string> load_manual = new List<string> ();
		// The theme saved under CurrentTheme, or theme_default when none is saved, goes to Setup
		// in the list of assets to load by hand.
		load_manual.Add (PlayerPrefs.GetString ("CurrentTheme", "theme_default"));

		yield return Game.Instance.loader.Setup (ProgressLoad, load_manual);

		// When setup fails, the loader is unloaded and the scene stays on the error dialog.
		if (!Game.Instance.loader.IsReady())
		{
			DoShowError();
			Game.Instance.loader.Unload(true);
			yield break;
		}

		_UILoading.DoDisabledSkip();

		ItemsDB.CreateEntry(Game.Instance.loader.Load<TextAsset>("json", "items").text);

		// Buffs are loaded only when that asset exists; the other three assets are read directly.
		TextAsset text_buffs = Game.Instance.loader.Load<TextAsset>("json", "buffs");

		if (text_buffs != null) {
			BuffsDB.CreateEntry(text_buffs.text);
		}

		StickerPackDB.CreateEntry(Game.Instance.loader.Load<TextAsset>("json", "sticker_packs").text);
		StickerDB.CreateEntry(Game.Instance.loader.Load<TextAsset>("json", "stickers").text);

		GoNextScene();
	}

	private void ProgressLoad(float progress, int count, int total, string name)
	{
		string debug_str = string.Empty;
		// When debugging is on, cache statistics and the current asset name are appended to every
		// message shown below.
		if (GameDebug.enabled) {
			if (!string.IsNullOrEmpty(name)) {
				debug_str += "\nLoad Current: " + name;
			}

			debug_str += "\nCaching";
			debug_str += "\nEnabled: " + Caching.enabled;
			debug_str += "\nReady: " + Caching.ready;
			debug_str += "\nUse: " + Caching.spaceOccupied + " b";
			debug_str += "\nUnuse: " + Caching.spaceFree + " b";
			debug_str += "\nMax: " + Caching.maximumAvailableDiskSpace  + " b";
			debug_str += "\nExpire: " + Caching.expirationDelay + " in sec";
		}

		// Zero progress with a zero total shows the checking message with -1 in place of a
		// progress value. When count reaches total, the game-start message shows. Otherwise the
		// bar takes the progress value and the text gives the asset name and a count such as 3/10.
		if (progress == 0 && total == 0) {
			_UILoading.Show(-1, string.Format("กำลังตรวจสอบ{0}", debug_str));
		}
		else if (count == total) {
			_UILoading.Show(-1, string.Format("กำลังเริ่มเกม{0}", debug_str));
		}
		else {
			_UILoading.Show(progress, string.Format("โหลดข้อมูล {3} {0}/{1}{2}", count, total, debug_str, name));
		}
	}

	private void GoNextScene()
	{
		SceneManager.LoadScene(_NextLevel);
	}
}
