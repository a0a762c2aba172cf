using UnityEngine;
using System.Collections;

/// <summary>
/// Drives a rewarded video button. The static counts and _Cur, the most recently started instance,
/// let SetShowData and UpdateShowButton work without a reference. The button is visible only while
/// VideoAdsController reports ready and _Current is below _Max. A click plays the "start" animation
/// and shows the ad after 3.667 s, or plays "disabled" for one second when no ad is ready.
/// _IsStartReady blocks further clicks until the matching coroutine ends.
/// </summary>
public class ControlVideoAds : MonoBehaviour
{
	public GameObject _AnimObj;
	private Animator _Anim;
	
	private bool _IsStartReady = true;
	
	private static int _Current = 0;
	private static int _Max = 0;
	public static bool _IsRetrieveVideo = false;
	
	private static ControlVideoAds _Cur;
	
	public ControlVideoAds() {}
	
	protected void Start()
	{
		// Without a controller, this instance never becomes _Cur, so the static updates leave it
		// alone.
		if (VideoAdsController.GetInstance() == null) return;
		
		_Cur = this;
		
		_Anim = _AnimObj.GetComponent<Animator>();
		
		SetShowData(_Current, _Max);
		// Display conditions are requested once until Clear resets the flag, not once for each
		// instance.
		if (!_IsRetrieveVideo)
		{
			_IsRetrieveVideo = true;
			VideoAdsController.GetInstance().RetrieveVideoDisplayCondition();
			
			print("RetrieveVideoDisplayCondition");
		}
	}
	
	/// <summary>
	/// Can run before any instance exists; the counts are kept and applied by the next Start.
	/// </summary>
	public static void SetShowData(int current, int max)
	{
		_Current = current;
		_Max = max;
		
		if (_Cur != null)
		{
			UpdateShowButton();
		}
	}
	
	public static void UpdateShowButton()
	{
		if (_Cur != null)
		{
			if (VideoAdsController.GetInstance().IsReady() && _Current < _Max)
			{
				_Cur.gameObject.SetActive(true);
			}
			else
			{
				_Cur.gameObject.SetActive(false);
			}
		}
	}
	
	public void OnRequestVideoAds()
	{
		if (!_IsStartReady) return;
		_IsStartReady = false;
		
        TrackerController.GetTracker().SendEvent("video",
                                                 "click",
                                                 string.Empty,
                                                 0);
		
		
		if (VideoAdsController.GetInstance().IsReady())
		{
			_Anim.SetBool("start", true);
			_Anim.Play(0);
			
			StartCoroutine(WaitForAnimStart());
		}
		else
		{
			if (_Anim.GetBool("disabled"))
			{
				return;
			}
			
			_Anim.SetBool("disabled", true);
			_Anim.Play(0);
			
			StartCoroutine(WaitForAnimDisabledStart());
		}
	}
	
	IEnumerator WaitForAnimDisabledStart()
	{
		yield return new WaitForSeconds(1f);
		_Anim.SetBool("disabled", false);
		_IsStartReady = true;
	}
	
	IEnumerator WaitForAnimStart()
	{
		// Waits for the start animation, 3.667 seconds, before showing the ad; readiness is
		// checked again then, and an ad no longer ready winds the button back as a closed one.
		yield return new WaitForSeconds(3.667f);
		OnShowVideoAds();
	}
	
	private void OnShowVideoAds()
	{
		if (VideoAdsController.GetInstance().IsReady())
		{
		    TrackerController.GetTracker().SendEvent("video",
		                                             "show",
		                                             string.Empty,
		                                             0);
			
			VideoAdsController.GetInstance().ShowVideoAds();
		}
		else
		{
			OnClosedVideoAds();
		}
	}
	
	public void OnClosedVideoAds()
	{
		_Anim.SetBool("start", false);
		StartCoroutine(WaitForAnimStop());
	}
	
	/// <summary>
	/// A success raises _Current, and the next UpdateShowButton hides the button once it reaches
	/// _Max.
	/// </summary>
	public void OnUpdateVideoAds(bool success, string message)
	{
		Game.Instance.DoDialogMessage(message);
		if (success)
		{
			_Current++;
		}
	}
	
	/// <summary>
	/// Waits the same 3.667 s as the start animation, then re-enables clicks and rechecks
	/// visibility.
	/// </summary>
	IEnumerator WaitForAnimStop()
	{
		yield return new WaitForSeconds(3.667f);
		_IsStartReady = true;
		UpdateShowButton();
	}
	/// <summary>
	/// After this, the next Start requests display conditions again, and the button stays hidden
	/// until new counts arrive.
	/// </summary>
	public static void Clear()
	{
		_IsRetrieveVideo = false;
		
		_Current = 0;
		_Max = 0;
	}
}
