using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Runs a daily wheel reward card. OpenCard adds a tween that scales the card to full size over
/// 0.25 s. At the end of that frame it writes the reward for the wheel's current day and selection
/// and plays the happy animation. The tween's finish callback, named in its JSON, shows the get
/// button half a second later. CloseCard shrinks the card to zero with a sound, and its callback
/// takes no action.
/// </summary>
public class DailyObjectBehaviour : MonoBehaviour
{
	public DailyObjectBehaviour() {}
	
	protected void Start()
	{
		TextMeshPro text = transform.Find("text").GetComponent<TextMeshPro>();
		text.text = "";
	}
	
	public void SetCard(int reward, int day)
	{
		TextMeshPro text = transform.Find("text").GetComponent<TextMeshPro>();
		text.text = Helper.changeWheelBonus(reward, 1) + " คุกกี้";
	}
	
	private IEnumerator DelayShowText()
	{
		yield return new WaitForEndOfFrame();
		
		UIDailyWheel wheel = Camera.main.transform.GetComponent<UIDailyWheel>();
		int select = wheel.cur_select;
		int day = wheel.cur_day;
		
		// The reward table is indexed by the wheel's day, then by selection. A missing day row
		// ends the coroutine with no text and no animation.
		int[] slot = Game.Instance.dailyUserRewardData[wheel.cur_day];
		if (slot == null)
		{
			yield break;
		}
		
        SetCard(slot[select], day);
		wheel.DoPlayAnimHappy(select); 
	}
	
	public void OpenCard()
	{
		tween ani = gameObject.AddComponent<tween>();
		ani.start = new System.Collections.Generic.List<string>() { "ScaleToEase" };
		// The "fin" value matches OpenCallBack by name, so renaming that method cuts the path to
		// the get button.
		ani.start_param = new System.Collections.Generic.List<string>() { "{\"x\":\"1\",\"y\":\"1\",\"z\":\"1\",\"time\":\"0.25\",\"fin\":\"OpenCallBack\"}" };
		ani.start_obj = new System.Collections.Generic.List<GameObject>() { gameObject };
		ani.mouse_param = new System.Collections.Generic.List<string>() ;
		ani.in_param = new System.Collections.Generic.List<string>() ;
		ani.out_param = new System.Collections.Generic.List<string>() ;
		
		StartCoroutine(DelayShowText());
	}
	
	private void OpenCallBack()
	{
		StartCoroutine(ShowCard());
	}
	
	IEnumerator ShowCard()
	{
		yield return new WaitForSeconds(0.5f);
		
		UIDailyWheel ui = Camera.main.GetComponent<UIDailyWheel>();
		ui.ShowGetButton();
	}
	
	public void CloseCard()
	{
		tween ani = gameObject.AddComponent<tween>();
		ani.start = new System.Collections.Generic.List<string>() { "ScaleToEase" };
		// z stays at 1, so only the width and height shrink.
		ani.start_param = new System.Collections.Generic.List<string>() { "{\"x\":\"0\",\"y\":\"0\",\"z\":\"1\",\"time\":\"0.25\",\"fin\":\"CloseCallBack\"}" };
		ani.start_obj = new System.Collections.Generic.List<GameObject>() { gameObject };
		ani.mouse_param = new System.Collections.Generic.List<string>() ;
		ani.in_param = new System.Collections.Generic.List<string>() ;
		ani.out_param = new System.Collections.Generic.List<string>() ;
		
		SoundManager.PlayAudioClip(SoundManager.SFXType.DAILY_DOWN, Camera.main.transform.position, 1);
	}
	
	private void CloseCallBack()
	{
	}
}
