/*
 * Shows a random loading tip. Start reads the "intermission" JSON array of strings into a static
 * list, picks one, and lays out the tip icon and text around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Pritaza;

public class UIIntermission : MonoBehaviour
{
	public GameObject _TipObject;
	public GameObject _TipIcon;

	/// <summary>
	/// Static, so it outlives the scene; each Start appends the loaded entries again.
	/// </summary>
	static List<string> _TipText = new List<string>();

	public static string GetRandTipText()
	{
		if (_TipText.Count <= 0)
			return string.Empty;

		// The integer Range excludes its maximum, so the index runs from 0 to Count-1.
		int rand = UnityEngine.Random.Range(0, _TipText.Count);
		
		return _TipText[rand];
	}

	void Start()
	{
		TextAsset asset = Game.Instance.loader.Load<TextAsset>("json", "intermission");
		if (asset != null)
		{
			string json = asset.text;
			
			object o = Pritaza.MiniJSON.jsonDecode (json);
			
			ArrayList jsonArray = o as ArrayList;
	        
			for (int i = 0; i < jsonArray.Count; ++i)
			{
				string text = jsonArray[i].ToString();
				_TipText.Add(text);
			}
		}
		
		string tip_text = GetRandTipText();

		Text tip = _TipObject.GetComponent<Text>();
		tip.text = tip_text;

		UpdateTipPosition();
	}

	/// <summary>
	/// Example: preferredWidth 300 and icon width 65 put the text at x 20, (65-25)/2, and the icon
	/// at x -150.
	/// </summary>
	protected void UpdateTipPosition()
	{
		RectTransform icon = _TipIcon.GetComponent<RectTransform>();
		RectTransform text = _TipObject.GetComponent<RectTransform>();
		Text label = _TipObject.GetComponent<Text>();

		float text_width = label.preferredWidth / 2.0f;
		float icon_width = (icon.sizeDelta.x - 25.0f) / 2.0f;

		text.anchoredPosition = new Vector2(icon_width, 0.0f);
		icon.anchoredPosition = new Vector2(-text_width, icon.anchoredPosition.y);
	}
}
