/*
 * Lists match rooms by cost. OnOpen removes the old rows, sends a search request if none is
 * pending, and draws the cached list; UpdateData stores a reply's list and redraws it. Opening is
 * refused while the static enabled flag is off. Rows appear only when both the list and the static
 * config are non-null. Clear drops the cache and the request flag, so the next open asks again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class UIMatchSearch : IUI
{
	static List<int> _Config = null;
	public static List<int> config { set { _Config = value; } }

	static bool _Enabled;
	public static bool enabled { set { _Enabled = value; } }

	public GameObject _ScrollRight;
	public GameObject _Content;
	public Text _Status;


	List<GameObject> _SubjectIns = new List<GameObject>();
	List<int> _CacheData;
	bool _IsRequest = false;

	public void init()
	{

	}

	/// <summary>
	/// With no remote, nothing is sent and the flag stays false, so a later open retries the
	/// request.
	/// </summary>
	void TryUpdateData()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if(remote != null)
		{
			if(!_IsRequest)
			{
				remote.GetPacket().SendRoomMatchSearch();
				_IsRequest = true;
			}
		}
	}

	void Reset()
	{
		for(int i=0; i<_SubjectIns.Count; i++)
		{
			DestroyImmediate(_SubjectIns[i]);
		}

		_SubjectIns.Clear();
	}

	public override bool OnCheckOpen()
	{
		if(!_Enabled)
		{
			Game.Instance.DoDialogMessage("ระบบยังไม่เปิดให้บริการค่ะ");
			return false;
		}

		return true;
	}

	public override void OnOpen()
	{
		Reset();

		TryUpdateData();

		ViewData();
	}

	public override void OnClose()
	{

	}

	public void UpdateData(List<int> list)
	{
		_CacheData = list;

		ViewData();
	}

	void ViewData()
	{
		List<int> list = _CacheData;

		bool isNull = list == null || _Config == null;
		_Status.gameObject.SetActive(isNull);
		if(isNull)
		{
			_Status.text = "กำลังโหลด";

			return;
		}

		_Status.text = string.Empty;

		// Each value is an index into Game.Instance.gameCost. The row is named after that index
		// and shows the formatted cost.
		for(int i=0; i<list.Count; i++)
		{
			int cost_index = list[i];

			GameObject room = (GameObject)Instantiate(Resources.Load("MatchSearch/room"));
			room.name = cost_index.ToString();
			room.transform.SetParent(_Content.transform, false);

			Text cost = room.transform.Find("cost").GetComponent<Text>();
			cost.text = Helper.Number(Game.Instance.gameCost[cost_index]);

			_SubjectIns.Add(room);
		}

		StartCoroutine(UpdateScroll());
	}

	/// <summary>
	/// Sets the scrollbar to 1 at every frame end until this object's UIAnimateScale reports
	/// isEnddForward, so the view stays at that end during the open animation.
	/// </summary>
	IEnumerator UpdateScroll()
	{
		while(true)
		{
			yield return new WaitForEndOfFrame();

			_ScrollRight.GetComponent<Scrollbar>().value = 1.0f;

			UIAnimateScale anim = GetComponent<UIAnimateScale>();
			if(anim.isEnddForward)
			{
				break;
			}
		}
	}

	public void Clear()
	{
		_IsRequest = false;

		_CacheData = null;
	}
}
