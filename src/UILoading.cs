/*
 * Drives a loading screen: a percentage and slider for progress, a tip line with an icon placed
 * beside it, and an optional skip button that forwards to the game's loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
	public GameObject _TipObject;
	public GameObject _TipIcon;
	public GameObject _TipBG;
	public GameObject _PercentText;
	public GameObject _Slider;
	public Button _Skip;

	void Awake()
	{
		Show(-1, string.Empty);
	}

	public void Show(float progress, string text)
	{
		ShowProgress(progress);
		ShowText(text);
	}

	public void ShowProgress(float progress)
	{
		// A progress of exactly -1 hides the percent text and slider; Awake uses it to start
		// hidden.
		bool bEnable = !(progress == -1);
		_PercentText.SetActive(bEnable);
		_Slider.SetActive(bEnable);

		if (!bEnable) return;

		var percent = _PercentText.GetComponent<Text>();
		var slider = _Slider.GetComponent<Slider>();
		// Rounds up, so 0.423 shows "43%".
		percent.text = Mathf.CeilToInt(progress * 100f) + "%";
		slider.value = progress;
	}

	public void ShowText(string text)
	{
		var tip = _TipObject.GetComponent<Text>();
		tip.text = text;
		UpdateTipPosition();
	}

	/// <summary>
	/// An empty tip hides the tip, icon and background; otherwise it places them from the text
	/// width.
	/// </summary>
	protected void UpdateTipPosition()
	{
		var tip = _TipObject.GetComponent<Text>();
		bool bEnable = !tip.text.Equals(string.Empty);
		_TipIcon.SetActive(bEnable);
		_TipObject.SetActive(bEnable);
		_TipBG.SetActive(bEnable);
		if (!bEnable) return;
		var icon = _TipIcon.GetComponent<RectTransform>();
		var pos = _TipObject.GetComponent<RectTransform>();

		// For example, a 200-wide text and a 65-wide icon put the tip at (20, 25) and the icon at
		// x -100.
		float pivot = tip.preferredWidth / 2;
		float back = (icon.sizeDelta.x - 25)/2;
		pos.anchoredPosition = new Vector2(back, 25);
		icon.anchoredPosition = new Vector2(-pivot, icon.anchoredPosition.y);
	}

	/// <summary>
	/// Showing the skip button moves the slider 70 units left; DoDisabledSkip moves it back to 0.
	/// </summary>
	public void DoEnabledSkip()
	{
		_Skip.gameObject.SetActive(true);
		RectTransform pos = _Slider.GetComponent<RectTransform>();
		pos.anchoredPosition = new Vector2(-70, pos.anchoredPosition.y);
	}

	public void DoDisabledSkip()
	{
		_Skip.gameObject.SetActive(false);
		RectTransform pos = _Slider.GetComponent<RectTransform>();
		pos.anchoredPosition = new Vector2(0, pos.anchoredPosition.y);
	}

	public void DoSkip()
	{
		if (Game.Instance.loader != null) {
			Game.Instance.loader.Skip();
		}
	}
}
