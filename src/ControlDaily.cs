/*
 * Drives a daily-bonus wheel of eight cards parented to this transform. Init shuffles card ids
 * into slots, spawns the cards and slides them to positions around a ring, then shows a button
 * after a delay. Dragging or tapping the button asks UIDailyBonus for a selection and starts an
 * accelerating spin about Y in Update. Once SetIndex supplies the won card, WaitForResult plans a
 * decelerating distance that stops the wheel at that slot's _R angle, and Update then asks
 * UIDailyBonus to open the card. OpenCard, KeepCard and Final handle the reveal, the retraction
 * and the teardown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControlDaily : MonoBehaviour
{
	/// <summary>
	/// Per-card slide state. _CurTime is kept between runs, so a reverse slide starts from where
	/// the forward slide ended.
	/// </summary>
	public class CardTranslate
	{
		public float _CurTime = 0.0f;
		public float _Time = 0.5f;
		public Vector3 _StartPos;
		public Vector3 _StopPos;
		public GameObject _Card;
	}
	
	private List<CardTranslate> _CardTranslate = new List<CardTranslate>();
	private int[] _Cards = new int[]{0, 0, 0, 0, 0, 0, 0, 0};
	/// <summary>
	/// Target stop angle in degrees for each slot, in 45-degree steps, used by WaitForResult.
	/// </summary>
	private int[] _R = new int[]{90, 45, 0, -45, -90, -135, 180, 135};

	private bool _StartEvent = false;
	private bool _IsCardReady = false;
	/// <summary>
	/// Spin phase: 0 accelerates, 1 decelerates to the target, 2 waits one frame, 3 notifies
	/// UIDailyBonus and moves to 4, and 4 idles.
	/// </summary>
	private int _EvetStep = 0;

	/// <summary>
	/// _EventCurRotLen counts degrees turned while accelerating, then degrees left to turn while
	/// decelerating. _V is the current speed in degrees per second.
	/// </summary>
	private float _EventDistance = 0f;
	private float _EventA = 0f;
	private float _EventCurRotLen = 0f;
	private float _CurTime = 0f;
	private float _StartTime = 0f;
	private float _V = 0f;
	private int _QueryIndex = 0;

	/// <summary>
	/// The won card id from SetIndex, or -1 while no result has arrived.
	/// </summary>
	private int _Index = -1;
	public bool isCardReady
	{
		get
		{
			return _IsCardReady;
		}
	}

	UIObjectButton _ButtonDaily;

	public void Init()
	{
		// wait ready
		_StartEvent = false;
		_IsCardReady = false;
		_EvetStep = 0;
		_EventCurRotLen = 0;

		// assign id rotation circle
		List<int> cards = new List<int>();
		for(int i=0;i<_Cards.Length;i++)
		{
			cards.Add(i);
		}
		// Cards are drawn without replacement, so _Cards ends as a random permutation of 0-7 that
		// maps each slot to a card id.
		for(int j=0;j<_Cards.Length;j++)
		{
			int r = Random.Range(0, cards.Count);
			_Cards[j] = cards[r];
			cards.RemoveAt(r);
		}

		_Index = -1;
		_Request = false;
		_Spin = false;
		_Day = -1;

		CreateCard();
	}

	/// <summary>
	/// Restores the wheel's pose and destroys the spawned cards, which leaves the component ready
	/// for another Init.
	/// </summary>
	public void Final()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		for(int i=0;i<_CardTranslate.Count;i++)
		{
			if(_CardTranslate[i]._Card != null) Destroy(_CardTranslate[i]._Card);
		}
		
		_CardTranslate.Clear();
	}

	private void CreateCard()
	{
		var left = transform.Find("left");
		var right = transform.Find("right");
		
		// open card
		float offset = _Cards.Length;
		// With eight cards, path is 0.25 and l runs from 0 to 1.75. The five values up to 1 slerp
		// from left to right. The values 1.25, 1.5 and 1.75 reuse 0.75, 0.5 and 0.25 with z
		// negated, placing the last three cards on the mirrored side of the ring.
		float path = 2f / offset;
		float l = 0;
		
		_CardTranslate.Clear();
		for(int i=0;i<_Cards.Length;i++)
		{
			// Each prefab is loaded by card id, and the card is later found again by the name
			// card<id>.
			var card = Instantiate(Resources.Load("DailyBonus/Card/"+_Cards[i])) as GameObject;
			card.name = "card"+_Cards[i];
			card.transform.parent = transform;
			card.transform.position = transform.position;
			card.transform.localScale = Vector3.one;
			
			CardTranslate card_translate = new CardTranslate();
			card_translate._Card = card;
			card_translate._StartPos = transform.localPosition;
			if(l <= 1f)
			{
				card_translate._StopPos = Vector3.Slerp(left.transform.localPosition, right.transform.localPosition, l);
			}else{
				var pos = Vector3.Slerp(left.transform.localPosition, right.transform.localPosition, 1f - (l-1f));
				card_translate._StopPos = new Vector3(pos.x, pos.y, -pos.z);
			}
		    l += path;
			_CardTranslate.Add(card_translate);
			
			StartCoroutine(TaskCardTranslate(card_translate, true));

		}

		StartCoroutine(ShowButton());
	}

	private IEnumerator TaskCardTranslate(CardTranslate card_translate, bool ready)
	{
		// A forward run slides the card from _StartPos to _StopPos. A backward run, used by
		// KeepCard, slides it back.
		int direction = ready ? 1 : -1;
		while(true)
		{
			if(card_translate._Card == null) yield break;
			
			card_translate._CurTime += Time.deltaTime * direction;
			
			if(card_translate._CurTime > card_translate._Time)
			{
				card_translate._CurTime = card_translate._Time;
			}else if(card_translate._CurTime < 0f){
				card_translate._CurTime = 0f;
			}
			
			// translate
			card_translate._Card.transform.localPosition = Vector3.Lerp(card_translate._StartPos, card_translate._StopPos, ( card_translate._CurTime / card_translate._Time));

			// Reaching either end sets _IsCardReady. The first card coroutine to finish sets it,
			// and because all cards share the same _Time they finish on about the same frame.
			if(card_translate._CurTime == card_translate._Time || card_translate._CurTime == 0f)
			{
				_IsCardReady = true;
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator ShowButton()
	{
		yield return new WaitForSeconds(0.5f);

		// Tap, drag and drop all lead to StartOpenCard or DragDailyButton, so any of these
		// gestures begins the spin.
		_ButtonDaily = UIObjectButton.Add(new Vector3(0f, -1.33f, -50f), delegate(object[] args) { StartOpenCard(); }, null, "DailyBonus/Object/button", false);
		_ButtonDaily.SetDragEvent(delegate(Vector3 diff) { DragDailyButton(diff); }, null, StartOpenCard);
		_ButtonDaily.SetDropEvent(delegate(object[] drag_data) { StartOpenCard(); }, true);
		_ButtonDaily.name = "ButtonDaily";
	}

	public void KeepCard()
	{
		CloseCard();

		_IsCardReady = false;
		for(int i=0;i<_CardTranslate.Count;i++)
		{
			StartCoroutine(TaskCardTranslate(_CardTranslate[i], false));
		}
	}

	public void SetIndex(int day, int index)
	{
		_Index = index;
		_Day = day;

		print("Daily Get : "+ index);
	}

	/// <summary>
	/// _Request makes DailyBonusSelect run only once per Init, even when the spin cannot start yet.
	/// The spin starts only once the cards are in place and no spin is already running. It
	/// accelerates at 520 degrees per second squared from a starting speed of 180 degrees per
	/// second.
	/// </summary>
	private void DragDailyButton(Vector3 diff)
	{
		if(! _Request)
		{
			_Request = true;
			var cameraObject = Camera.main.gameObject;
			var dailyBonus = cameraObject.GetComponent<UIDailyBonus>();
	    	if(dailyBonus != null) 
			{
				dailyBonus.DailyBonusSelect();
			}
		}
	    if(_StartEvent || ! _IsCardReady) return;
		
		_StartEvent = true;
		_EvetStep = 0;
		_EventA = 520f;
		_StartTime = 180f;
		_EventCurRotLen = 0;
		_CurTime = 0;
		_Spin = true;
	}

	private bool _Request = false;
	private bool _Spin = false;
	private void StartOpenCard(object[] drag_data = null)
	{
		// Tapping without dragging triggers the same spin start, then re-enters once _Spin is set;
		// while the cards still move the spin does not start and the button stays for a later tap.
		if(! _Spin)
		{
			DragDailyButton(Vector3.zero);
			if(_Spin) StartOpenCard();
			return;
		}

		if(_ButtonDaily != null)
		{
			_ButtonDaily.Remove();
		}
		
		if(_Index == -1)
		{
			StartCoroutine(WaitForData());
		}else{
			StartCoroutine(WaitForResult());
		}
	}

	private IEnumerator WaitForResult()
	{
		yield return new WaitForSeconds(1.5f);

		// The stop is planned after 1.5 more seconds of spinning. s is first 0.5*a*t², then
		// shifted by a multiple of 360 so that it matches the measured total s_max modulo 360.
		// round counts whole turns, and mod is the number of degrees left to finish the current
		// turn.
		float s_max = _EventCurRotLen;

		// query index
		float s = 0.5f * _EventA * _CurTime * _CurTime;
		
		float diff_s = s_max - s;
		diff_s %= 360;
		s += diff_s;

		int round = (int)s/360;
		float mod = s % 360;
		mod = 360f - mod;

		_QueryIndex = 0;
		// Finds the slot that holds the won card. Slot 0 stays the result when none of slots 1-7
		// matches.
		for(int i=1;i<_Cards.Length;i++)
		{
			if(_Cards[i] == _Index)
			{
				_QueryIndex = i;
				break;
			}
		}

		// query new R
		float s_fake = _R[_QueryIndex];
		// Example: s = 1000 gives round 2 and mod 80. For slot 3 (_R = -45) the distance is -45 +
		// 720 + 80 = 755, so the total rotation of 1755 equals -45 modulo 360.
		_EventDistance = s_fake + 360 * round + mod;
		_EvetStep = 1;
		_EventCurRotLen = _EventDistance;
		// _CurTime becomes the time budget for deceleration at the current speed, and it stays
		// fixed throughout step 1.
		_CurTime = _EventCurRotLen / _V;
	}

	private IEnumerator WaitForData()
	{
		// Polls every frame until SetIndex arrives, then re-enters StartOpenCard, which now takes
		// the result path.
		while(_Index == -1)
		{
			yield return new WaitForEndOfFrame();
		}
		StartOpenCard();
	}

	private void Update()
	{
		if(!_StartEvent) return;
		
		// rotation start
		if(_EvetStep == 0)
		{
			// Time stops advancing once the speed reaches 810, so the speed settles near 810
			// degrees per second after about (810 - 180) / 520 ≈ 1.2 s.
			if(_V < 810f) _CurTime += Time.deltaTime;
			_V = _StartTime + _EventA * _CurTime;
			float step = _V * Time.deltaTime;
			_EventCurRotLen += step;
			transform.Rotate(new Vector3(0, -step, 0));
		}else if(_EvetStep == 1){
			// rotation end
			_V = (_EventCurRotLen + 10f) / _CurTime;
			// The speed is proportional to the distance left, so the wheel slows smoothly. The
			// extra 10 keeps the speed above zero, so the wheel still reaches the end.
			float step = _V * Time.deltaTime;
			_EventCurRotLen -= step;
			
			if(_EventCurRotLen <= 0)
			{
				_EvetStep = 2;
				// Adding the negative remainder trims the overshoot, so the wheel stops exactly on
				// the planned angle.
				step += _EventCurRotLen;
			}
			transform.Rotate(new Vector3(0, -step, 0));
		}else if(_EvetStep == 2){
			_EvetStep = 3;
		}else if(_EvetStep == 3){
			_EvetStep = 4;
			var cameraObject = Camera.main.gameObject;
			var dailyBonus = cameraObject.GetComponent<UIDailyBonus>();
	    	if(dailyBonus != null) 
			{
				dailyBonus.DoDailyOpenCard(_Day, _Index);
			}
		}
	}

	private int _Day = -1;
	/// <summary>
	/// Reveals the card in the chosen slot, finding it by name under this transform.
	/// </summary>
	public void OpenCard(int reward)
	{
		var card = transform.Find("card"+_Cards[_QueryIndex]).GetComponent<DailyObjectBehaviour>();
		card.SetCard(reward, 1);
		card.OpenCard();
	}
	
	private void CloseCard()
	{
		// Uses the slot chosen in WaitForResult, so it acts on the card that was opened.
		var card = transform.Find("card"+_Cards[_QueryIndex]).GetComponent<DailyObjectBehaviour>();
		card.CloseCard();
	}
}
