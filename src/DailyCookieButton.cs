using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Refreshes the daily cookie button from Game.Instance.dailyCookie, on Start and on demand. Once
/// the cookie is received, the "600k" child is cleared, the "Text" child shows the stored button
/// text, and animator "ready" is false. Otherwise the claim label shows, the buy text is empty, and
/// "ready" is true.
/// </summary>
public class DailyCookieButton : MonoBehaviour
{
	public DailyCookieButton() {}
	
	protected void Start()
	{
		UpdateStatus();
	}
	
	public void UpdateStatus()
	{
		Text get_text = transform.Find("600k").GetComponent<Text>();
		Text buy_text = transform.Find("Text").GetComponent<Text>();
		
		Animator animator = GetComponent<Animator>();
		bool received = Game.Instance.dailyCookie.dailyCookieReceived;

		if (received)
		{
            get_text.text = string.Empty;
			buy_text.text = Game.Instance.dailyCookie.button_text;
			
			if (animator != null)
			{
				animator.SetBool("ready", false);
			}
		}
		else
		{
            get_text.text = "รับคุกกี้";
			buy_text.text = string.Empty;
			
			if (animator != null)
			{
				animator.SetBool("ready", true);
			}
		}
	}
}
