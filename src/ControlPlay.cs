/*
 * Runs one seat's side of a card game round on the client. Server events (round start, turn, play,
 * exchange, collect, result, resume) update the local hand, the current selection and the table of
 * played groups. Card movement is built as CardObjectState batches, each card paired with an end
 * point, and CardManager animates them. Player taps pass through the selection into the play and
 * exchange buttons, and then into SendPlay, SendSuspend or SendExchange packets. Seats are turned
 * into chairs relative to the local seat, so chair 0 is always the local player when a room
 * exists. Start must run before any method that touches _UIPlay.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ControlPlay : MonoBehaviour {

    /// <summary>
    /// Set to WAITING in Awake, to PLAYING by DoGameRound and DoGameStartRound, and to END by
    /// DoGameResult.
    /// </summary>
    public enum GameStateType
    {
        WAITING = 0,
        PLAYING,
        END
    }

    /// <summary>
    /// World x positions of the cards this player gave away in the last exchange they sent;
    /// OtherToHandMoving takes one entry per newly received card, in order.
    /// </summary>
    private List<float> _ExchangePosition = new List<float>();
    /// <summary>
    /// -1 means no exchange request is active; SendExchange refuses while it is -1, and
    /// CheckExchangeButtonEnabled only acts when it is 0 or 1.
    /// </summary>
    private int _AskForCard = -1;

	/// <summary>
	/// The hand is spread from START_DRAW_CARD_X across AREA_DRAW_CARD world units; -3.25 is half
	/// of 6.5, so a full spread is centred on x = 0.
	/// </summary>
	public const float START_DRAW_CARD_X = -3.25f;
	public const float START_DRAW_CARD_Y = -2.95f;
    public const float AREA_DRAW_CARD = 6.5f;

    private const float START_TABLE_X    = 280f;
    private const float START_TABLE_Y    = 420f;


    /// <summary>
    /// Layout result of GetPositionData: the left x where a hand starts, the width it spreads over,
    /// and a scale that is always 1.
    /// </summary>
    public class DPType
    {
        public float scale;
        public float start;
        public float area;

        public DPType()
        {
            scale = 1f;
            start = START_DRAW_CARD_X;
            area  = AREA_DRAW_CARD;
        }
    };

    /// <summary>
    /// One seat's remaining card count, filled from the server and decreased in DoGamePlay.
    /// </summary>
    public class SeatCard
    {
        public int _Seat;
        public int _Card;

        public SeatCard()
        { 
        }
    };

    /// <summary>
    /// Bundles chair and turn time into one object, because BroadcastMessage in DoGameTurn carries
    /// a single argument.
    /// </summary>
    public class Dtime
    {
        public int _Chair;
        public int _Time;

        public Dtime()
        { 
        }
    };


	/// <summary>
	/// Fan offsets for a played group, indexed by card count minus one; entry i is where card i
	/// sits. The middle cards sit higher, so only groups of one to four cards have a layout.
	/// </summary>
	private Vector2[][] _CardPosConst = new Vector2 [][] {
		new Vector2 [] { new Vector2 (0f, 0f) },
		new Vector2 [] { new Vector2 (-0.09f, 0.02f), 
			  new Vector2 (0.09f, 0.02f)
		},
		new Vector2 [] { new Vector2 (-0.18f, 0.02f), 
			  new Vector2 (0f, 0.08f), 
			  new Vector2 (0.18f, 0.02f)
		},
		new Vector2 [] { new Vector2 (-0.27f, 0.02f), 
			  new Vector2 (-0.09f, 0.12f), 
			  new Vector2 (0.09f, 0.12f), 
			  new Vector2 (0.27f, 0.02f)
		}
	};
	/// <summary>
	/// Z rotation in degrees for each card of a played group, indexed like _CardPosConst, so the
	/// group tilts from left to right.
	/// </summary>
	private float[][] _CardRosConst = new float[][] {
		new float[] { 0f },
		new float[] { 10f, -10f },
		new float[] { 20f, 0f, -20f },
		new float[] { 30f, 10f, -10f, -30f }
	};

    /// <summary>
    /// Each inner list is one played group in play order; the last one is the group the next play
    /// must beat.
    /// </summary>
    private List<List<CardObjectBehaviour>> _Table;						// stored card object
	private List<CardObjectBehaviour> _Select;							// selected card
	/// <summary>
	/// Keyed by card id, which is also the index into the prefab card array.
	/// </summary>
	private Dictionary<int, CardObjectBehaviour> _Hand;					// player hand
	private List<CardObjectBehaviour> _MouseOver;						// list mouse over
    private List<Room.Result> _Result;

    private int _Round;
    private GameStateType _GameState;
	
	/// <summary>
	/// Seat whose turn it is; -1 until the first DoGameTurn.
	/// </summary>
	private int _PlayingSeat;
	private int _PlayingTime;
	private int _PlayingTimeMax;
    /// <summary>
    /// Seat that last put down a non-empty group; -1 after a collect.
    /// </summary>
    private int _DownCardSeat;
    private bool _ExchangeCard;
    private float _WaitingTime;

    private UIPlay _UIPlay;

    private List<SeatCard> _SeatCard;

    /// <summary>
    /// Set directly by outside callers as well as by the round and result handlers here.
    /// </summary>
    public GameStateType gameState
    {
        get { return _GameState; }
        set { _GameState = value; }
    }

    public List<Room.Result> gameResult
    {
        get { return _Result; }
    }

	/// <summary>
	/// Builds the collections and sets -1 sentinels before any Start or network event can touch
	/// them.
	/// </summary>
	void Awake()
	{
        _Table = new List<List<CardObjectBehaviour>>();
		_Select = new List<CardObjectBehaviour>();
		_Hand = new Dictionary<int, CardObjectBehaviour>();
		_MouseOver = new List<CardObjectBehaviour>();
        _GameState = GameStateType.WAITING;

        _Round = 0;
		_PlayingSeat  = -1;
		_PlayingTime  = -1;
        _PlayingTimeMax = -1;
        _DownCardSeat = -1;
        ControlTutorial.init();
    }

	/// <summary>
	/// _UIPlay is only assigned here, so UI calls made before Start would hit a null field.
	/// </summary>
	void Start()
	{
		CardManager.Init ();
        _UIPlay = Camera.main.GetComponent<UIPlay>();
    }
    /// <summary>
    /// Acts only on the local player's turn and outside an exchange. The play button is enabled
    /// only when the selection is valid against the last table group; otherwise the tutorial
    /// receives the hand, the required group and the selection to offer a suggestion.
    /// </summary>
    public void CheckPlayButtonEnabled()
    {
        Game g = Game.GetInstance();
        Room room = g.GetRoom();

        if (room == null || _PlayingSeat != room.MySeat || exchangeCard == true)
        {
            return;
        }

        if (IsSelected())
        {
            if (VerifyInputCard())
            {
                _UIPlay.DoEnablePlayButton(true);
                ControlTutorial.show(ControlTutorial.State.CLICK_PLAY);
            }
            else
            {
                _UIPlay.DoEnablePlayButton(false);
                ControlTutorial.helpSuggest(_Hand, GetCardRequire(), _Select);
            }
        }
        else
        {
            _UIPlay.DoEnablePlayButton(false);
            ControlTutorial.helpSuggest(_Hand, GetCardRequire(), _Select);
        }
    }

    /// <summary>
    /// During an exchange with request 0 or 1, any non-empty selection enables the button; which
    /// cards are chosen is not checked here.
    /// </summary>
    public void CheckExchangeButtonEnabled()
    {
        if (exchangeCard == false)
        {
            return;
        }
        if (_AskForCard == 0 || _AskForCard == 1)
        {
            if (IsSelected())
            {
                _UIPlay.DoEnableExchangeButton(true);
             }
            else
            {
                _UIPlay.DoEnableExchangeButton(false);
            }  
        }
    }

    /// <summary>
    /// Returns the live list, so callers see and can change the selection directly.
    /// </summary>
    public List<CardObjectBehaviour> card_select
    {
        get { return _Select; }
    }

    /// <summary>
    /// INVALID cards are ignored. Otherwise the card's Selected() state decides whether it joins or
    /// leaves the sorted selection, and both buttons are checked again.
    /// </summary>
    public void OnCardSelect(CardObjectBehaviour card)
    {
        if (card.state == CardObjectBehaviour.HandType.INVALID)
        {
			return;
        }
		
		if (card.Selected())
		{
			AddOrderSelect(card);
		}
		else
		{
			RemoveSelect(card);
		}

        CheckPlayButtonEnabled();
        CheckExchangeButtonEnabled();
    }

    public void DoCardsReady(List<CardObjectBehaviour> cards)
    {
        for (int i=0; i<cards.Count; i++ )
        {
            CardObjectBehaviour card = cards[i];
            card.state = CardObjectBehaviour.HandType.NORMAL;
            // A card tapped while the hand moved lies down again, so it leaves the selection too.
            _Select.Remove(card);
        }

        _UIPlay.UpdateConsoleState();
    }
    /// <summary>
    /// Called once a group lands. Older groups are dimmed and pushed aside, and ex &gt; 0 widens
    /// the push by 0.2 of its base range.
    /// </summary>
    public void HandToTable(int card_count, int ex)
    {

      if (card_count > 0)
      {
          DoUnActiveOldCard();
          DoTackle((ex>0)?0.2f:0f);
      }
    }

    /// <summary>
    /// Pushes every group except the newest away from the newest one. The direction is the average
    /// start point to average end point of the newest group. Its length grows fivefold per card:
    /// 0.006 for one card, 0.03 for two, 0.15 for three and 0.75 for four. Each older card moves by
    /// a random amount on each axis, between 0.5 + p and 1 + p times that vector. Nothing happens
    /// with fewer than two groups.
    /// </summary>
    private void DoTackle(float p)
    {
        if (_Table.Count > 1)
        {
            List<CardObjectBehaviour> card = _Table[_Table.Count - 1];

            Vector3 end_point = Vector3.zero;
            Vector3 start_point = Vector3.zero;
            for (int i = 0; i < card.Count; i++)
            {
                end_point += card[i].moveEndPosition;
                start_point += card[i].moveStartPosition;
            }
            end_point /= card.Count;
            start_point /= card.Count;
            Vector2 d = end_point - start_point;

            float scale = 0.006f * Mathf.Pow(5, card.Count - 1);
            d = d.normalized * scale;

            CardObjectState tackle_state = new CardObjectState();
            tackle_state.event_type = CardObjectBehaviour.MovingType.NONE;

            for (int k = 0; k < _Table.Count; k++)
            {
                if (k == _Table.Count - 1)
                {
                    break;
                }
                List<CardObjectBehaviour> row = _Table[k];
                for (int i = row.Count; (--i) >= 0; )
                {
                    CardObjectBehaviour c = row[i];
                    Vector3 t = new Vector3(UnityEngine.Random.Range(d.x * (0.5f + p), d.x * (1.0f + p)), 
                                            UnityEngine.Random.Range(d.y * (0.5f + p), d.y * (1.0f + p)));
                    tackle_state.card.Add(c);
                    tackle_state.end_point.Add(c.transform.localPosition + t);
                }
            }

            CardManager.TableCardTackle(tackle_state);
        }
    }

    /// <summary>
    /// Deactivates the cards of every group but the newest, so only the group to beat stays active.
    /// </summary>
    private void DoUnActiveOldCard()
    {
        if (_Table.Count > 1)
        {
            for (int k = 0; k < _Table.Count; k++)
            {
                if (k == _Table.Count - 1)
                {
                    break;
                }
                List<CardObjectBehaviour> row = _Table[k];
                for (int i = row.Count; (--i) >= 0; )
                {
                    CardObjectBehaviour c = row[i];
                    c.CardActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Insertion keeps _Select ascending by card_id. For example, with [3, 9] and 5 inserted, i = 0
    /// gives sort 1 and 5 &lt; 3 fails; i = 1 gives sort 2, then 5 &lt; 9 sets it back to 1, so the
    /// result is [3, 5, 9]. A larger id such as 12 ends at sort = Count and is appended, and an
    /// empty list inserts at 0.
    /// </summary>
    private void AddOrderSelect(CardObjectBehaviour card)
    {
        int sort = 0;
        for (int i = 0; i < _Select.Count; i++)
        {
            sort = i + 1;
            if (card.card_id < _Select[i].card_id)
            {
                sort = i;
                break;
            }
        }
        _Select.Insert(sort, card);

    }

    /// <summary>
    /// Removes one matching entry, searching from the end; a card that is not in the list leaves it
    /// unchanged.
    /// </summary>
    private void RemoveSelect(CardObjectBehaviour card)
    {
        for (int i = _Select.Count; (--i) >= 0; )
        {
            if (_Select[i] == card)
            {
                _Select.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Flies every card of the given table to the avatar of the collecting seat, then pushes each
    /// card back by 0.5 in z and releases one reference. DoGameCollect passes a copy here because
    /// _Table is already empty by then.
    /// </summary>
    private void ClearTable(List<List<CardObjectBehaviour>> table, int seat)
    {
        int chair = FindChair(seat);
        Vector3 pos = GetObjectPos(chair);

        CardObjectState collect_state = new CardObjectState();
        collect_state.ignore_collider_remove    = true;
        collect_state.ignore_collider_add        = true;
        collect_state.event_type = CardObjectBehaviour.MovingType.TABLE_TO_OTHER;
        for (int i = table.Count; (--i) >= 0; )
        {
            List<CardObjectBehaviour> row = table[i];
            for (int j = row.Count; (--j) >= 0; )
            {
                collect_state.card.Add(row[j]);
                collect_state.end_point.Add(pos);
            }
        }
        CardManager.TableToOtherMoving(collect_state);

        for (int i = 0; i < table.Count; i++)
	    {
            List<CardObjectBehaviour> row = table[i];
            for(int j=0; j<row.Count; j++)
            {
                if (row[j] == null)
                   continue;
                
                // sorting bad issue..
                Vector3 pve = row[j].transform.localPosition;
                row[j].transform.localPosition = new Vector3(pve.x, pve.y, pve.z + 0.5f);
                row[j].RefUnUse();
            }
            
        }

    }


    /// <summary>
    /// Width is proportional to the card count, with 13 cards filling the whole area, and the
    /// spread is centred. For 13 cards, area is 6.5 and start is -3.25. For 5 cards, area is 2.5,
    /// delta is 4 and start is -1.25, so the hand covers -1.25..1.25. For 0 cards, area is 0 and
    /// start is 0. More than 13 cards start further left than -3.25.
    /// </summary>
    public static DPType GetPositionData(int count)
    {
        DPType ret = new DPType();

        float area  = (count / 13f) * AREA_DRAW_CARD;
        float delta = AREA_DRAW_CARD - area;

        ret.scale = 1f;
        ret.start = START_DRAW_CARD_X + delta / 2f;
        ret.area = area;
        return ret;
    }

    /// <summary>
    /// Updates every entry with that seat and does nothing if the seat is absent; _SeatCard must
    /// not be null, which DoGamePlay checks first.
    /// </summary>
    private void SetSeatCard(int seat, int card)
    {
        for (int i = 0; i < _SeatCard.Count; i++)
        {
            if (_SeatCard[i]._Seat == seat)
            {
                _SeatCard[i]._Card = card;
            }
        }
    }

    /// <summary>
    /// Returns -1 when there is no seat list or the seat is not in it.
    /// </summary>
    public int GetSeatCard(int seat)
    {
        if (_SeatCard == null)
            return -1;

        for (int i = 0; i < _SeatCard.Count; i++)
        {
            if (_SeatCard[i]._Seat == seat)
            {
                return _SeatCard[i]._Card;
            }
        }
        return -1;
    }

    /// <summary>
    /// CardManager is ticked every frame. In debug mode, key A builds a one-seat room and deals
    /// cards 1..Card.MAX_CARD to exercise a round end to end.
    /// </summary>
    void Update()
    {
        CardManager.Update();
        if (Game.debug == true && Input.GetKeyDown(KeyCode.A))
        { 
            Room r = new Room(1, 1, "name", 1,1,1,100, 100, 1);
            r.DoSeatSit(1, null);
            Game.Instance.SetRoom(r);

            DoGameCollect(1, 1);
            List<int> hand_card = new List<int>();
            for (int i = 1; i <= Card.MAX_CARD; i++)
            {
                hand_card.Add(i);
            }

            DoGameRound(1);
            DoGameStartRound(1, hand_card, new List<SeatCard> { new SeatCard() { _Seat = 1, _Card = 52 } });
            DoGameTurn(1, 100);
        }
    }

    public int round
    {
        get{ return _Round; }
        set{ _Round = value; }
    }

    /// <summary>
    /// Only round 1 disables the start button, plays the ready countdown and auto-uses items.
    /// </summary>
    public void DoGameRound(int round_no)
    {
        _GameState = GameStateType.PLAYING;
        if (round_no == 1)
        {

            _UIPlay.DoDisableConsoleStartButton(true);
            
            StartCoroutine(GameRoundWait());

            AutoUseItem();
        } 
    }

    /// <summary>
    /// Uses every inventory item flagged autouse that has a positive quantity, passing its
    /// inventory index.
    /// </summary>
    private void AutoUseItem()
    {
        User user = Game.Instance.GetUser();
        if (user == null)
            return;

        List<User.InventoryData> il = user.Inventory;

        for (int i = 0; i < il.Count; i++)
        {
            ItemData item = il[i].item;
            if (item != null && item.autouse && il[i].quantity > 0)
            {
                Game.Instance.DoUseItem(i, 0);
            }
        }
    }

    public void DoGameStartRound(int round_no, List<int> cards, List<SeatCard> seat_card)
    {
        _GameState = GameStateType.PLAYING;
        _UIPlay.DoDisableConsoleStartButton(false);
        GameRound(round_no, cards, seat_card);
    }

    /// <summary>
    /// Shows the ready object for 2 seconds, then the go object for 5 seconds with its sound.
    /// </summary>
    private IEnumerator GameRoundWait()
    {
        GameObject go = Instantiate(Resources.Load("Play/321/ready")) as GameObject;
        Destroy(go, 2f);
        yield return new WaitForSeconds(2f);
        go = Instantiate(Resources.Load("Play/321/321go")) as GameObject;
        Destroy(go, 5f);
        SoundManager.PlayAudioClip(SoundManager.SFXType.GO321,
                                   Camera.main.transform.position, 1f);
    }

    /// <summary>
    /// Resets the round state, broadcasts reset messages to the scene objects, and stores the seat
    /// counts before UpdateAccCardCount reads them. It then deals the hand, and reports an
    /// achievement when Card.CardType2Count of the dealt cards is 4.
    /// </summary>
    private void GameRound(int round_no, List<int> cards, List<SeatCard> seat_card)
	{
        _Round = round_no;
		_Table.Clear ();
		_Hand.Clear ();
        _UIPlay.UpdateConsoleState();
        _UIPlay.UpdateRound(round_no);
        GameObject.Find("play").BroadcastMessage("DoGameActiveReset", null, SendMessageOptions.DontRequireReceiver);
        GameObject.Find("gear").BroadcastMessage("DoGameActiveReset");
        GameObject.Find("play").BroadcastMessage("DoGameWaitingReset");
        UIPlay.consoleStart.BroadcastMessage("DoGameWaitingReset", null, SendMessageOptions.DontRequireReceiver);
        _SeatCard = seat_card;
        _UIPlay.UpdateAccCardCount();
        StartToHandMoving (cards);

        if (Card.CardType2Count(cards) == 4)
        {
            Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.luckyplayer",
                                                    100,
                                                    LuckyplayerCallback);
        }
	}


    protected void LuckyplayerCallback(bool success)
    {
    }

    /// <summary>
    /// Instantiates each dealt card from its prefab and stacks them 0.002 apart diagonally, with
    /// sort order -i. All cards move to a pile at the hand's start x; for 13 cards, card i ends at
    /// x = -3.25 + 0.002 * (i + 1). Each card is registered in _Hand and gains a reference.
    /// </summary>
    private void StartToHandMoving(List<int> hands)
    {
        Game g = Game.GetInstance();
        GameObject[] cards = g.GetResourceManager().GetPrefebCards();

        int count = hands.Count;
        DPType dt = GetPositionData(count);
        
        Vector3 v = Vector3.zero;
        CardObjectState moving_state = new CardObjectState();
        moving_state.event_type = CardObjectBehaviour.MovingType.START_TO_HAND;
        moving_state.queue      = CardObjectState.Queue.SYNC;
        for (int i = 0; i < hands.Count; i++)
        {
            v.x += 0.002f;
            v.y -= 0.002f;

            GameObject go_out_card = Instantiate(cards[hands[i]], v, Quaternion.identity);
            CardObjectBehaviour cob = go_out_card.GetComponent<CardObjectBehaviour>();
            cob.Initialize(hands[i], -i, 1f);

            moving_state.card.Add(cob);
            moving_state.end_point.Add(new Vector3(dt.start + v.x, START_DRAW_CARD_Y+v.y, 0f));


            _Hand[cob.card_id] = cob;
            cob.RefUse();
        }
        CardManager.StartToHandMoving(moving_state);
    }

    /// <summary>
    /// Appends the current hand ids to the incoming list, so the caller's list is changed. Ids not
    /// yet in the hand are instantiated at start and fly with a 0.25 delay to the next recorded
    /// exchange slot. Cards already held are re-sent to their own position with no delay, so the
    /// whole hand takes part in one batch.
    /// </summary>
    private void OtherToHandMoving(List<int> hands, Vector3 start)
    {
        Game g = Game.GetInstance();
        GameObject[] cards = g.GetResourceManager().GetPrefebCards();

        foreach (int key in _Hand.Keys)
        {
            hands.Add(key);
        }
 
        int j = 0;

        CardObjectState moving_state = new CardObjectState();
        moving_state.event_type = CardObjectBehaviour.MovingType.OTHER_TO_HAND;
        for (int i = 0; i < hands.Count; i++)
        {
            GameObject copy_cards            = null;
            CardObjectBehaviour cob          = null;
            float                v            = 0f;

            if (_Hand.TryGetValue(hands[i], out cob) == false)
            {
                copy_cards = Instantiate(cards[hands[i]], start, Quaternion.identity);
                cob = copy_cards.GetComponent<CardObjectBehaviour>();
                cob.Initialize(hands[i], -i, v);
                cob.SetNewCard();

                _Hand[cob.card_id] = cob;
                cob.RefUse();

                moving_state.card.Add(cob);
                moving_state.delay.Add(0.25f);
                moving_state.end_point.Add(new Vector3(_ExchangePosition[j], START_DRAW_CARD_Y, 0f));
                j++;
            }
            else
            {
                _Hand[cob.card_id] = cob;
                moving_state.card.Add(cob);
                moving_state.delay.Add(0.0f);
                moving_state.end_point.Add(cob.transform.position);
            }
        }
        CardManager.OtherToHandMoving(moving_state);
    }

    private bool VerifyInputCard()
    {
        return Card.VerifyInputCard(_Hand, GetCardRequire(), _Select);
    }

    /// <summary>
    /// In debug mode the selection is first played locally as seat 1, and the normal checks still
    /// run after it. A packet goes out only when the selection is non-empty, it is the local turn
    /// and the cards are valid, and true is returned only then.
    /// </summary>
    public bool SendPlay()
    {
		if (Game.debug)
		{
			DoGamePlay(1, ConverseCardObjectBehaviourToCardID (_Select));
		}

		if (_Select.Count <= 0)
		{
			return false;
		}
		
		Game g = Game.GetInstance();
		Room room = g.GetRoom();
		if (room.MySeat != _PlayingSeat)
		{
			return false;
		}
		
		GameNetwork gn = GameNetwork.GetInstance();
		
		if (VerifyInputCard())
		{
			Remote r = gn.GetRemote();
			if (r != null)
			{
				Packet p = r.GetPacket();
                p.SendPlay(_Select);
                return true;
            }
		}

        return false;
    }

    #region _achievements

    protected void CardBusterCallback(bool success)
    {
    }

    protected void EatThisCallback(bool success)
    {
    }
    #endregion

    /// <summary>
    /// A pass is sent as a play with no cards. It is refused on an empty table, where the player
    /// must lead, and when it is not the local turn.
    /// </summary>
    public bool SendSuspend()
    {
        if (_Table.Count <= 0)
        {
            return false;
        }

        Game g = Game.GetInstance();
        Room room = g.GetRoom();
        if (room.MySeat != _PlayingSeat)
        {
            return false;
        }

        GameNetwork gn = GameNetwork.GetInstance();

        Remote r = gn.GetRemote();
        if (r != null)
        {
            Packet p = r.GetPacket();
            p.SendPlay(new List<CardObjectBehaviour>());
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Sends the current selection without validating it; only an active request and a remote are
    /// required.
    /// </summary>
    public bool SendExchange()
    {
        if (_AskForCard == -1)
        {
            return false;
        }
        
        GameNetwork gn = GameNetwork.GetInstance();
        Remote r = gn.GetRemote();
        if (r == null)
        {
            return false;
        }
        Packet p = r.GetPacket();
        p.SendExchange(_Select);

        return true;
    }
	

	public bool IsSelected()
	{
		if (_Select == null)
			return false;
		
		if (_Select.Count > 0)
		{
			return true;
		}
		
		return false;
	}
	
	public int playingSeat
	{
		get{ return _PlayingSeat; }
	}

	public int playingTime
	{
		get{ return _PlayingTime; }
	}
	
	public int playingTimeMax
	{
		get{ return _PlayingTimeMax; }
	}

    public int askForCard
    {
        get { return _AskForCard; }
        set { _AskForCard = value; }
    }

    /// <summary>
    /// Setting true calls UIPlay.DoExchange every time, even if it was already true; setting false
    /// only stores the value.
    /// </summary>
    public bool exchangeCard
    {
        get { return _ExchangeCard; }
        set 
        {
            _ExchangeCard = value;
            if (_ExchangeCard)
            {
                _UIPlay.DoExchange();
            }
        }
    }

    public float waitingTime
    {
        get { return _WaitingTime; }
        set { _WaitingTime = value; }
    }

    /// <summary>
    /// Vibrates twice, 0.7 seconds apart.
    /// </summary>
    private IEnumerator GameTurnVibrate()
    {
        Handheld.Vibrate();
        yield return new WaitForSeconds(0.7f);
        Handheld.Vibrate();
    }
    /// <summary>
    /// Broadcasts the turn to the play object as a Dtime and starts the timer with the current time
    /// equal to its maximum. Chair 0 means the local player's turn, which also plays the console
    /// animation and vibrates if the setting is on.
    /// </summary>
    public void DoGameTurn(int seat, int time)
    {
        ControlTutorial.clear();
        Dtime d = new Dtime();
        d._Chair = FindChair(seat);
        d._Time = time;
        GameObject.Find("play").BroadcastMessage("DoGameTurnEnabled", d);
        GameObject.Find("play").BroadcastMessage("DoGamePlayingEnabled", d._Chair);
        _PlayingSeat = seat;
        _PlayingTime = time;
        _PlayingTimeMax = time;
        _UIPlay.UpdateConsoleState();

        if (d._Chair == 0)
        { 
            GameObject obj = GameObject.Find("console");
            if (obj != null)
            {
                obj.BroadcastMessage("ShowAnim", SendMessageOptions.DontRequireReceiver);

            }
            if (Setting.GetVibrateOn())
            {
                StartCoroutine(GameTurnVibrate());
            }
        }

    }
    /// <summary>
    /// On the local turn, Card marks which hand cards can answer the required group; if none can,
    /// only pass is offered. In round 1 with an empty table, a hand holding card id 1 has every
    /// card with id above 4 deactivated and deselected. On an empty table pass is hidden, because
    /// the player must lead. On other players' turns the marks are reset.
    /// </summary>
    public void UpdateCardCanPlay()
    {

        int chair = FindChair(_PlayingSeat);
        if ( chair == 0)
        {
            bool can_play = Card.UpdateCardCanDownList(_Hand, GetCardRequire());
            if (can_play == false)
            {
                _UIPlay.DoHidePlay();
                _UIPlay.DoPassCenter();
                _UIPlay.DoEnableSuggestButton(false);
            } 
            if (round == 1 && _Table.Count <= 0)
            {
                bool has_card1 = false;
                foreach (KeyValuePair<int, CardObjectBehaviour> v in _Hand)
                {
                    if (v.Key == 1)
                    {
                        has_card1 = true;
                        break;
                    }
                }
                if (has_card1)
                {
                    foreach (KeyValuePair<int, CardObjectBehaviour> v in _Hand)
                    {
                        if (v.Key > 4)
                        {
                            v.Value.CardActive(false);
                            v.Value.CancelSelectAndHover();
                        }
                    }
                }
            }
            if (_Table.Count <= 0)
            {
                _UIPlay.DoHidePass();
                _UIPlay.DoPlayCenter();
            }
        }
        else
        {
            Card.ResetCardCanDownList(_Hand);
        }
    }

    public int downCardSeat
    { 
        get { return _DownCardSeat; }
    }

	private IEnumerator EmptyHandSound()
	{	
		yield return new WaitForSeconds(0.5f);
	}
    /// <summary>
    /// An empty play, which is a pass, keeps the previous _DownCardSeat. A seat's count only
    /// decreases while it is positive; for example, 5 with 2 cards played becomes 3. A seat not in
    /// the list shows -1. For the local chair, the achievement checks use equality, so they fire
    /// again on each later local play while a counter stays at 4 or at 2.
    /// </summary>
    public void DoGamePlay(int seat, List<int> cards)
    {
        if (cards.Count > 0)
        {
            _DownCardSeat = seat;
        }

        int chair = FindChair(seat);
        Vector3 pos = GetObjectPos(chair);

        if (_SeatCard != null)
        { 
            int count = GetSeatCard(seat);
            if (count > 0)
            {
                SetSeatCard(seat, count - cards.Count);
                count = GetSeatCard(seat);
                if (count == 0)
                { 
                    StartCoroutine(EmptyHandSound());
                }
            }
            _UIPlay.AddObjectAccCardCount(chair, count);
        }

        if (chair == 0)
        {
            Room room = Game.GetInstance().GetRoom();
            if (cards.Count == 3)
            {
                room.card3_downcount ++;
            }
            if (room.card3_downcount == 4)
            {
                Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.cardbuster",
                                                        100,
                                                        CardBusterCallback);
            }
            if (cards.Count == 4)
            {
                room.card4_downcount ++;
            }
            if (room.card4_downcount == 2)
            {
                Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.eatthis",
                                                        100,
                                                        EatThisCallback);
            }
        }

        DoDownCard(seat, cards, pos);
    }

    /// <summary>
    /// The sender finds the given cards in _Hand in dictionary order, records their x slots,
    /// removes them, flies them to the receiver and releases them. The receiver gets new cards
    /// flying in from the sender's position. Every seat refreshes the exchange console.
    /// </summary>
    public void DoGameExchange(int send, List<int> cards, int receive)
    {
        Game g = Game.GetInstance();
        Room room = g.GetRoom();
        if (room.MySeat == send)
        {
            _ExchangePosition.Clear();
            List<CardObjectBehaviour> downs = new List<CardObjectBehaviour>();
            foreach (KeyValuePair<int, CardObjectBehaviour> v in _Hand)
            {
                int key = v.Key;
                for (int i = 0; i < cards.Count; i++)
                {
                    if (cards[i] == key)
                    {
                        downs.Add(v.Value);
                        // Records where each given card stood so received cards can later take the
                        // same slots; the list holds this exchange's slots only.
                        _ExchangePosition.Add(v.Value.transform.position.x);
                        break;
                    }
                }
            }

            for (int i = 0; i < cards.Count; i++)
            {
                _Hand.Remove(cards[i]);
            }
            MoveDownCardToPlayer(downs, receive);
            ClearSelectDownCard(downs);
        }
        else if (room.MySeat == receive)
        {
            int chair = FindChair(send);
            Vector3 pos = GetObjectPos(chair);

            OtherToHandMoving(cards, pos);
        }
        _UIPlay.UpdateExchangeConsole();
    }

    /// <summary>
    /// The table is copied before _Table is cleared so ClearTable can still animate the old groups.
    /// A non-zero flag also discards the hand.
    /// </summary>
    public void DoGameCollect(int seat, int flag)
    {
        _DownCardSeat = -1;
        List<List<CardObjectBehaviour>> ot = new List<List<CardObjectBehaviour>>(_Table);
        DoUnActiveOldCard();
        _Table.Clear();
        Card.ResetCardCanDownList(_Hand);
        ClearTable(ot, seat);
        if (flag != 0)
        {
            ClearHand();
        }
    }

    public void DoGameCollectHand()
    {
        ClearHand();
    }

    /// <summary>
    /// Releases every hand card. Mouse-over and selection are cleared only when the hand was
    /// non-empty.
    /// </summary>
    public void ClearHand()
    { 
        if (_Hand != null && _Hand.Count > 0)
        {
            foreach (KeyValuePair<int, CardObjectBehaviour> v in _Hand)
            {
                v.Value.RefUnUse();
            }
            _Hand.Clear();
			_MouseOver.Clear();
			_Select.Clear ();
        }
    }

    public void DoGameResult(List<Room.Result> result)
    {
        gameState = ControlPlay.GameStateType.END;
        _Result = result;
        _UIPlay.DoDisableConsoleButton();
        _UIPlay.DoResult(_Result);
    }

    public void DoGameContinueTime(float time)
    {
        _UIPlay.DoContinueTime(time);
    }

    public void DoGameContinueStatus(int seat, int status)
    {
        _UIPlay.DoContinueStatus(seat, status);
    }

    public void DoGameSuspend(int seat)
    { 
    }

    public void DoGameRank(int seat, string rank)
    { 
    }

    /// <summary>
    /// For the local seat, the played ids are matched to hand objects, moved to the table, removed
    /// from the hand and the rest of the hand is spread again. For other seats, new card objects
    /// are created at that seat's avatar position.
    /// </summary>
    private void DoDownCard(int seat, List<int> cards, Vector3 v)
    {

        Game g = Game.GetInstance();
        Room room = g.GetRoom();

        if (room.MySeat == seat)
        {
            List<CardObjectBehaviour> downs = new List<CardObjectBehaviour>();
            foreach (KeyValuePair<int, CardObjectBehaviour> pair in _Hand)
            {
                for (int i = 0; i < cards.Count; i++)
                {
                    if (pair.Key == cards[i])
                    {
                        downs.Add(pair.Value);
                    }
                }
            }
            MoveDownCard(seat, downs);
            ClearSelectDownCard(downs);
            ShowHandCard(CardObjectBehaviour.MovingType.SHOW_HAND_CARD);
        }
        else
        {
            List<CardObjectBehaviour> c = ConverseCardIDToCardObjectBehaviour(cards, v);

            MoveDownCard(seat, c);
        }
    }

    /// <summary>
    /// Sorts the hand ascending by id and spreads it evenly, with x_i = start + area * i / (count -
    /// 1). For 5 cards this gives -1.25, -0.625, 0, 0.625 and 1.25. A single card gets start + area
    /// / 2, which is -0.25 + 0.25 = 0, the centre. Higher ids get lower sort orders.
    /// </summary>
    public void ShowHandCard(CardObjectBehaviour.MovingType type)
    {
        CardObjectState show_state = new CardObjectState();
        show_state.event_type = type;
        show_state.queue = CardObjectState.Queue.SYNC;

        foreach (KeyValuePair<int, CardObjectBehaviour> pair in _Hand)
        {
            show_state.card.Add(pair.Value);
            
        }

        show_state.card.Sort((CardObjectBehaviour a, CardObjectBehaviour b) =>
        {
            if (a.card_id > b.card_id)
            {
                return 1;
            }
            if (a.card_id < b.card_id)
            {
                return -1;
            }
            return 0;
        });

        int count = show_state.card.Count;
        ControlPlay.DPType dt = GetPositionData(count);
        for (int i = 0; i < count; i++)
        {
            float start = (dt.start + (count > 1 ? (dt.area * ((float)i / (count - 1))) : (dt.area / 2f)));
            CardObjectBehaviour cob = show_state.card[i];
            cob.UpdateSortOrder(-i);
            show_state.end_point.Add(new Vector3(start, START_DRAW_CARD_Y));
        }
        CardManager.HandToShow(show_state);
    }

    /// <summary>
    /// Gathers the hand back into the diagonal pile at the hand's start x, using the same 0.002
    /// step as dealing.
    /// </summary>
    public void KeepHandCard()
    {
        List<CardObjectBehaviour> cards = new List<CardObjectBehaviour>();
        foreach (KeyValuePair<int, CardObjectBehaviour> pair in _Hand)
        {
            cards.Add(pair.Value);
        }

        CardObjectState keep_state = new CardObjectState();
        keep_state.event_type = CardObjectBehaviour.MovingType.KEEP_HAND_CARD;
        keep_state.queue = CardObjectState.Queue.SYNC;

        Vector3 v = Vector3.zero;
        ControlPlay.DPType dt = GetPositionData(cards.Count);
        for (int i = 0; i < cards.Count; i++)
        {
            CardObjectBehaviour cob = cards[i];
            keep_state.card.Add(cob);
            v.x += 0.002f;
            v.y -= 0.002f;
            keep_state.end_point.Add(new Vector3(dt.start + v.x, START_DRAW_CARD_Y + v.y));
        }

        CardManager.HandToKeep(keep_state);
    }

    private List<int> ConverseCardObjectBehaviourToCardID(List<CardObjectBehaviour> cards)
    {
        List<int> r = new List<int>();
        for (int i = 0; i < cards.Count; i++)
        {
            r.Add(cards[i].card_id);
        }
		return r;
	}

	/// <summary>
	/// Creates a new card object at start_pos for each id, taking card_id from the prefab's
	/// component and giving sort order -i.
	/// </summary>
	private List<CardObjectBehaviour> ConverseCardIDToCardObjectBehaviour(List<int> cards, Vector3 start_pos)
	{
		Game g = Game.GetInstance();
		GameObject[] inst_cards = g.GetResourceManager().GetPrefebCards();
		List<CardObjectBehaviour> r = new List<CardObjectBehaviour> ();
        for (int i = 0; i < cards.Count; i++)
        {
            GameObject p_card = inst_cards[cards[i]];
            CardObjectBehaviour p_cob = p_card.GetComponent<CardObjectBehaviour>();
            GameObject c_card = Instantiate(p_card, start_pos, Quaternion.identity);
            CardObjectBehaviour c_cob = c_card.GetComponent<CardObjectBehaviour>();
            c_cob.Initialize(p_cob.card_id, -i, 0f);
            r.Add(c_cob);
        }
		return r;
	}
	/// <summary>
	/// Flies the given cards to the receiving seat's avatar position.
	/// </summary>
	public void MoveDownCardToPlayer(List<CardObjectBehaviour> downs, int receive)
    {
        int chair = FindChair(receive);
        Vector3 pos = GetObjectPos(chair);

        CardObjectState downs_state = new CardObjectState();
        downs_state.ignore_collider_add = true;
        downs_state.event_type = CardObjectBehaviour.MovingType.HAND_TO_OTHER;
        for (int i = 0; i < downs.Count; i++)
        {
            CardObjectBehaviour cob = downs[i];
            downs_state.card.Add(cob);
            downs_state.end_point.Add(pos);
        }
        CardManager.HandToOtherMoving(downs_state);
    }


	/// <summary>
	/// Places a group of one to four cards onto the table; counts above four have no entry in the
	/// layout tables. Sort orders count down from the integer z of the last card already on the
	/// table, or from -1 on an empty table. When the group lands on an existing group, a pair gets
	/// special 1, and three or four cards get special 2 and travel only 75% of the way. One random
	/// shift (x ±0.2, y ±0.15) and one tilt are shared by the whole group. The y offset -0.2 + 0.45
	/// nets +0.25.
	/// </summary>
	public void MoveDownCard(int seat, List<CardObjectBehaviour> downs)
	{
        int high = -1;
        int c = _Table.Count;
        int special = 0;
        if (c > 0)
        {
            int q = _Table[c - 1].Count;
            if (q > 0)
            {
                GameObject go = _Table[c - 1][q - 1].gameObject;
                high = (int)go.transform.position.z ;
                if (downs.Count == 2)
                {
                    special = 1;
                }
                else if (downs.Count == 3 || downs.Count == 4)
                {
                    special = 2;
                }
            }
        }

        CardObjectState downs_state = new CardObjectState();
        downs_state.ignore_collider_add = true;
        downs_state.event_type = CardObjectBehaviour.MovingType.HAND_TO_TABLE;

        int count = downs.Count;
        if (count > 0)
        {
            Vector2[] cardPos = _CardPosConst[count - 1];
            float[] cardRos = _CardRosConst[count - 1];

            float sx = UnityEngine.Random.Range(-0.2f, 0.2f);
            float sy = UnityEngine.Random.Range(-0.15f, 0.15f);
            // Both arguments are ints, so the integer overload is used and the tilt is a whole
            // number of degrees.
            float cr = UnityEngine.Random.Range(15, -15);
            for (int i = 0; i < downs.Count; i++)
            {
                CardObjectBehaviour cob = downs[i];
                cob.UpdateScale(CardManager.HAND_SCALE);
                cob.UpdateSortOrder(high - (i + 1));

                cob.transform.localRotation = Quaternion.Euler(0f, 0f, cardRos[i] + cr);
                cob.RefUse();
                downs_state.card.Add(cob);
                downs_state.special = special;
                Vector3 ep = new Vector3(cardPos[i].x + sx, cardPos[i].y + sy - 0.2f + 0.45f);
                if (special > 1)
                {
                    Vector3 t = ep - cob.transform.localPosition;
                    ep = cob.transform.localPosition + t * 0.75f;
                }
                downs_state.end_point.Add(ep);
            }
            _Table.Add(downs);
            CardManager.HandToTableMoving(downs_state);
        }
	}

	/// <summary>
	/// Clears the whole selection even when only some of the selected cards were played.
	/// </summary>
	public void ClearSelectDownCard(List<CardObjectBehaviour> select)
	{
		if (select.Count > 0)
		{
			for(int i =0; i<select.Count; i++)
			{
				CardObjectBehaviour v = select[i];
				_Hand.Remove(v.card_id);
				v.RefUnUse();
			}
		}
		_Select.Clear ();
	}

    /// <summary>
    /// The chair is the number of steps forward from the local seat to the given seat. With four
    /// seats and MySeat 2, seat 0 is reached after b = 2, then 3, then 0, so it is chair 2. A seat
    /// that is never matched returns Room.MAX_PLAYER, and with no room the seat is returned
    /// unchanged.
    /// </summary>
    public static int FindChair(int seat)
    {
		int ret = 0;
		Room r = Game.GetInstance().GetRoom();
		if (r != null)
		{
			int b = r.MySeat;
			for (ret = 0; ret < Room.MAX_PLAYER; ret ++)
			{
				if (b == seat)
				{
					break;
				}
				b = (b + 1) % Room.MAX_PLAYER;
			}
		}
		else
		{
			return seat;
		}	
		return ret;
    }

    /// <summary>
    /// Inverse of FindChair, giving (MySeat + chair) mod Room.MAX_PLAYER, or -1 with no room.
    /// </summary>
    public static int FindSeat(int chair)
    {
		Room r = Game.GetInstance().GetRoom();
		if (r == null)
			return -1;
		
		return (r.MySeat + chair) % Room.MAX_PLAYER;
    }

	/// <summary>
	/// Other chairs use the parent of their avatar and chair 0 uses the local player's object;
	/// without UIPlay on the main camera the result is the origin.
	/// </summary>
	public Vector3 GetObjectPos(int chair)
	{
        UIPlay p = Camera.main.GetComponent<UIPlay>();
        if (p == null)
            return Vector3.zero;
        
        if (chair > 0)
        {
            UIPlay.ObjectSeat os = p.GetObjectSeat(chair);
            return os._Avatar.transform.parent.position;
        }

		return p.GetMyObjectPos();
	}

    public void DoPrepareNewRound()
    { 
        UIPlay p = Camera.main.GetComponent<UIPlay>();
        p.DoPrepareNewRound();
    }

    public void DoEndExchange()
    {
        UIPlay p = Camera.main.GetComponent<UIPlay>();
        p.DoEndExchange();
    }

    /// <summary>
    /// Rebuilds a round from saved resume data. It deals the saved hand, then recreates each table
    /// group at the origin and places it, with every group but the last deactivated. Saved seats
    /// are reduced by one before use. Ranks are applied for seats above 0, and the entry for the
    /// current round also sets the object rank. Saved passes are replayed through the remote, and
    /// the data is cleared so it is used only once.
    /// </summary>
    public void DoResume()
    {
        Game g = Game.GetInstance();
        Room room = g.GetRoom();
        GameNetwork gn = GameNetwork.GetInstance();
        Remote r = gn.GetRemote();
        
		User.ResumeData rd = g.resumeData;

		DoGameStartRound(rd._RoundNo, rd._Hand, rd._SeatCard);
		_DownCardSeat = rd._RequireSeat - 1;

        for (int i = 0; i < rd._Table.Count; i++)
        {
            List<CardObjectBehaviour> downs = new List<CardObjectBehaviour>();
            List<CardObjectBehaviour> hand  = ConverseCardIDToCardObjectBehaviour(rd._Table[i], new Vector3 (0f, 0f));
            for (int w = 0; w < hand.Count; w++)
            {
                downs.Add(hand[w]);
                if (i < rd._Table.Count - 1)
                {
                    hand[w].CardActive(false);
                }
            }
           
            MoveDownCard(_DownCardSeat, downs);
        }

        UIPlay p = Camera.main.GetComponent<UIPlay>();
        for (int i = 0; i < rd._Rank.Count; i++)
        {
			User.Rank crank = rd._Rank[i];
			if (crank._Seat > 0)
			{
				int chair = 0;
				if (room.MySeat != crank._Seat - 1)
				{
					chair = FindChair(crank._Seat - 1);
				}
				
				for (int w = 0; w < crank._Rank.Count; w++)
				{
					p.UpdateRank(chair, crank._Rank[w]);
					if (w == (round - 1))
					{
						p.UpdateObjectRank(chair, crank._Rank[w], true);
					}
				}
			}
        }
        if (rd._PassSeat != null)
        {
            for (int i = 0; i < rd._PassSeat.Count; i++)
            {
                r.DoGamePass(rd._PassSeat[i]);
            }  
        }
        _UIPlay.UpdateAccRank();

        g.resumeData = null;
    }

    public void DoSuggest()
    {
        Card.DoSuggestCard(_Hand, GetCardRequire());
    }

    /// <summary>
    /// Ids of the group to beat; an empty list means a free lead.
    /// </summary>
    public List<int> GetCardRequire()
    {
        return ConverseCardObjectBehaviourToCardID(GetCardRequireObject());
    }

    public List<CardObjectBehaviour> GetCardRequireObject()
    {
        if (_Table.Count <= 0)
        {
            return new List<CardObjectBehaviour> ();
        }
        return _Table[_Table.Count - 1];
    }

    /// <summary>
    /// The result follows dictionary order, and ids that are not in the hand are skipped.
    /// </summary>
    public List<CardObjectBehaviour> GetHandCardObjectByID(List<int> card)
    {
        List<CardObjectBehaviour> ret = new List<CardObjectBehaviour>();

        foreach (KeyValuePair<int, CardObjectBehaviour> v in _Hand)
        {
            int key = v.Key;
            for (int i = 0; i < card.Count; i++)
            {
                if (card[i] == key)
                {
                    ret.Add(v.Value);
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<int, CardObjectBehaviour> hand_card
    {
        get { return _Hand; }
    }

    public bool isYouPlay()
    {
        Game g = Game.GetInstance();
        Room room = g.GetRoom();
        if (room != null && room.MySeat == playingSeat)
        {
            return true;
        }
        return false;
    }
}
