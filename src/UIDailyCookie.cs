/*
 * Shows the daily-cookie day count and a countdown to an end time set through the public time
 * fields. Start computes the seconds from the local clock to that time, never below 0, and Update
 * subtracts frame time and redraws both texts every frame. Buy and get requests go to
 * Game.Instance.dailyCookie.
 */
using UnityEngine;
using System;

public class UIDailyCookie : MonoBehaviour
{

    public GameObject _TextDay;
    public GameObject _TextTime;

	public int _TimeYear = 2015;
	public int _TimeMonth = 8;
	public int _TimeDay = 10;
	public int _TimeHr;
	public int _TimeMin;
	public int _TimeSec;
	private double _TotalSec = 0;

    void Start()
    {
        UpdateTextDay(Game.Instance.dailyCookie.dailyCookieTotalDay);
        
		// The DateTime constructor throws for invalid field values; the gap is measured against
		// local time.
		DateTime endTime = new DateTime(_TimeYear, _TimeMonth, _TimeDay, _TimeHr, _TimeMin, _TimeSec);
		TimeSpan timeaSpan = endTime - DateTime.Now;
		_TotalSec = timeaSpan.TotalSeconds;
        if (_TotalSec < 0)
        {
            _TotalSec = 0;
        }
		UpdateTextTime(Helper.NumberBigTime((int)_TotalSec));
	}
  
	public void DoSendBuy()
	{
        Game.Instance.dailyCookie.SendBuy();
	}

    public void DoSendGet()
    {
        Game.Instance.dailyCookie.SendGet();
    }

    public void UpdateTextDay(int day)
    {
		_TextDay.GetComponent<UnityEngine.UI.Text>().text =  Helper.Number(day) + " วัน";
    }

    void UpdateTextTime(string str)
    {
		_TextTime.GetComponent<UnityEngine.UI.Text>().text = str;

    }

    void Update()
    {

        // After Start, the countdown follows accumulated deltaTime and does not read the clock
        // again, and it stops at 0.
        if (_TotalSec > 0)
		{
			_TotalSec -= Time.deltaTime;
			if(_TotalSec < 0)
			{
                _TotalSec = 0;
			}
		}
        UpdateTextTime(Helper.NumberBigTime((int)_TotalSec));
        UpdateTextDay(Game.Instance.dailyCookie.dailyCookieTotalDay);
		  
	}
}
