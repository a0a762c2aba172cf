/*
 * Shows the lobby's rooms in pages of six slots, with a row of page dots and previous/next arrow
 * buttons. Slot behaviours arrive one by one through AddRoomObject, and Init runs only once all
 * six are registered. UpdateRoomData copies the rooms from Game into _PageData, and UpdateContent
 * redraws the dots, the arrow states and the visible slots. TapDot and SelectDot change the page
 * index in _PageData and redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class UIRoomLobby : MonoBehaviour
{
	private GameObject _Dot;

	private UIObjectButton _Left;
	private UIObjectButton _Right;

	public class PageData {
		public List<RoomLobby> _RoomData;
		/// <summary>
		/// cur_page_count is written by UpdateDot, and cur_page_select is a zero-based page index.
		/// </summary>
		public int cur_page_count = 0;
		public int cur_page_select = 0;
	}
	private PageData _PageData = new PageData();

	private RoomObjectBehaviour[] _RoomObject = new RoomObjectBehaviour[6];
	private int _room_per_page = 6;

	private void Init() {
		_Dot = transform.Find("room_box/dot").gameObject;

		_Left = transform.Find("button/previous").GetComponent<UIObjectButton>();
		_Left.SetCallBack(OnPrevious, null);
		_Left.SetOneTimeActive(true);

		_Right = transform.Find("button/next").GetComponent<UIObjectButton>();
		_Right.SetCallBack(OnNext, null);
		_Right.SetOneTimeActive(true);

		// UpdateRoomData returns early while this list is null, so room updates are ignored until
		// Init has run.
		_PageData._RoomData = new List<RoomLobby>();
		UpdateRoomData();
	}

	private void OnPrevious(params object[] args) {
		TapDot(1f);
	}

	private void OnNext(params object[] args) {
		TapDot(-1f);
	}

	public void UpdateRoomData() {
		if(_PageData._RoomData == null)
			return;
		
		_PageData._RoomData.Clear();
		foreach(var p in Game.GetInstance().GetRoomLobby())
			_PageData._RoomData.Add(p.Value);
		
		UpdateContent();
	}

	/// <summary>
	/// k must be 0 to 5. Init runs on every call made while all six slots are filled, not only the
	/// first.
	/// </summary>
	public void AddRoomObject(int k, RoomObjectBehaviour room_obj) {
		_RoomObject[k] = room_obj;

		bool all_set = true;
		for(int i=0; i<_RoomObject.Length; i++) {
			if(_RoomObject[i]==null) {
				all_set = false;
				break;
			}
		}

		if(all_set) {
			Init();
		}
	}

	private void UpdateContent() {
		UpdateDot();
		UpdateArrowVisual();

		int slot = 0;
		int per_page = _room_per_page;
		// For example, page 2 with six rooms per page starts at room 12.
		int first_room = _PageData.cur_page_select * per_page;

		for(int i=0; i<_RoomObject.Length; i++)
			_RoomObject[i].gameObject.SetActive(false);

		// Rooms before first_room are skipped and the rest fill slots in order, stopping after
		// six. With 14 rooms on page 2, rooms 12 and 13 fill slots 0 and 1 and the other four stay
		// hidden.
		for(int i=0; i<_PageData._RoomData.Count; i++) {
			if(i>=first_room) {
				if(_RoomObject[slot]!=null) {
					_RoomObject[slot].gameObject.SetActive(true);
					_RoomObject[slot].UpdateDisplay(i, _PageData._RoomData[i]);
				}
				slot++;
			}
			if(slot>=per_page)
				break;
		}
	}

	private void UpdateDot() {
		var pd = _PageData;

		// The count comes from Game, not from _RoomData. 13 rooms give 2 full pages plus one
		// partial page, so 3. No rooms still give 1 page.
		int count = Game.Instance.GetRoomLobby().Count;
		int page_count = count / _room_per_page;
		if(count % _room_per_page > 0)
			page_count++;

		if(page_count<=0)
			page_count = 1;

		int selected = 0;
		if(pd!=null) {
			pd.cur_page_count = page_count;
			// If the rooms shrink so the selected page no longer exists, the selection falls back
			// to the first page.
			if(pd.cur_page_select>=page_count) {
				pd.cur_page_select = 0;
			}

			selected = pd.cur_page_select;
		}

		// Destroy only takes effect at the end of the frame. Renaming old dots to "destroy" keeps
		// the Find below from matching them and keeps later calls from collecting them again.
		List<Transform> list = new List<Transform>();
		foreach(Transform t in _Dot.transform) {
			if(t.name!="destroy")
				list.Add(t);
		}
		
		for(int i=0; i<list.Count; i++) {
			list[i].gameObject.name = "destroy";
			Destroy(list[i].gameObject);
		}

		float offset = -1.7f;
		float width = 3.4f;
		
		// Dots are spread across 3.4 units starting at -1.7. For 3 pages the step is 1.7, giving
		// -1.7, 0 and 1.7. A single dot sits at -1.7.
		float step = page_count>1 ? width/(page_count-1) : 0f;
		for(int i=0; i<page_count; i++) {
			GameObject dot = Instantiate(Resources.Load("Lobby/non_selected")) as GameObject;
			dot.name = i.ToString();
			dot.transform.parent = _Dot.transform;
			dot.transform.localPosition = new Vector3(offset+i*step, 0, 0);
			dot.transform.localScale = Vector3.one;
		}

		// The selected marker is parented under the dot for the current page and offset by -1 on
		// its local z.
		GameObject selected_dot = _Dot.transform.Find(selected.ToString()).gameObject;
		GameObject marker = Instantiate(Resources.Load("Lobby/selected")) as GameObject;
		marker.name = selected.ToString();
		marker.transform.parent = selected_dot.transform;
		marker.transform.localPosition = new Vector3(0, 0, -1f);
		marker.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// A positive v moves back one page and a negative v moves forward one page. It returns false
	/// at either end, or when v is zero, so the arrows never wrap.
	/// </summary>
	public bool TapDot(float v) {
		var pd = _PageData;

		if(v>0) {
			if(pd.cur_page_select-1>=0) {
				return SelectDot(pd.cur_page_select-1);			
			}
		}
		else if(v<0) {
			if(pd.cur_page_select+1<pd.cur_page_count) {
				return SelectDot(pd.cur_page_select+1);			
			}
		}
		
		return false;
	}

	/// <summary>
	/// Selecting the page already shown returns false without redrawing. Out-of-range values wrap:
	/// values at or above the count go to 0, and negative values go to the last page.
	/// </summary>
	public bool SelectDot(int v) {
		var pd = _PageData;
		if(pd.cur_page_select==v) {
			return false;
		}

		pd.cur_page_select = v;
		if(pd.cur_page_select>=pd.cur_page_count) {
			pd.cur_page_select = 0;
		}
		else if(pd.cur_page_select<0) {
			if(pd.cur_page_count>0)
				pd.cur_page_select = pd.cur_page_count-1;
			else
				pd.cur_page_select = 0;
		}

		UpdateContent();
		
		return true;
	}

	/// <summary>
	/// Each arrow is reset when there is a page in its direction. It is put in its visually
	/// selected state on the first or last page.
	/// </summary>
	private void UpdateArrowVisual() {
		var pd = _PageData;

		if(pd.cur_page_select>0) {
			_Left.DoReset();
		}
		else {
			_Left.DoVisualSelect();
		}

		if(pd.cur_page_select<(pd.cur_page_count-1)) {
			_Right.DoReset();
		}
		else {
			_Right.DoVisualSelect();
		}
	}
}
