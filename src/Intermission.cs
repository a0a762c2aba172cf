/*
 * Shows a transition scene between levels. LoadLevel keeps the target scene and the ad request in
 * static fields, which outlive the scene switch, then opens the Intermission scene. Start there
 * either shows an interstitial, after which OnInterstitialCompleted begins loading, or starts
 * LoadScene at once, which loads the target in the background while updating a percentage text and
 * a slider.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Intermission : MonoBehaviour {

	public GameObject _PercentText;
	public GameObject _Slider;
	public GameObject _AdsObject;

	private static string _NextLevelName;
	private static bool _Ads = false;
	private static float _MinTime = 2f;

	private float _CurTime;

	public static void LoadLevel(string name, bool ads = false) {
		_Ads = ads;
		_NextLevelName = name;

		SceneManager.LoadScene("Intermission");
	}

	// Use this for initialization
	protected void Start () {

		// Nothing is loaded when this scene opens without an earlier LoadLevel call.
		if (_NextLevelName == null) {
			return;
		}

		bool show_ads = Game.Instance.IsShowAds();
		if (_Ads && show_ads) {
			Game.Instance.AddAdsCooldown();
			_Ads = false;
			InterstitialController ic = _AdsObject.GetComponent<InterstitialController>();
			ic.ShowInterstitialAds();
		} else {
			StartCoroutine(LoadScene());
		}
	}

	IEnumerator LoadScene() {
		Text percent_text = _PercentText.GetComponent<Text>();
		Slider percent_slider = _Slider.GetComponent<Slider>();

		AsyncOperation loader = SceneManager.LoadSceneAsync(_NextLevelName);
		loader.allowSceneActivation = false;

		_CurTime = 0f;
		while (_CurTime < _MinTime || !loader.isDone) {

			_CurTime += Time.deltaTime;
			// The new scene is not activated until at least _MinTime seconds have passed; capping
			// _CurTime there leaves isDone as the only thing that ends the loop.
			if (_CurTime > _MinTime) {
				loader.allowSceneActivation = true;
				_CurTime = _MinTime;
			}
			
			// While activation is held back Unity reports progress of at most 0.9, so 0.45 becomes
			// 0.5 and shows 50%.
			double progress = loader.progress / 0.9;
			if (progress > 1d) {
				progress = 1d;
			}

			percent_text.text = Mathf.Ceil((float)progress * 100f) + "%";
			percent_slider.value = (float)progress;

			yield return new WaitForEndOfFrame();
		}
	}

	private void OnInterstitialCompleted() {
		StartCoroutine(LoadScene());
	}

}
