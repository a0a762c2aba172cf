// Rule tests of a round: which hands Card takes and which beat which, CardManager's move queues, the card fan demo's decks, ControlPlay's turn and table state and the exchange counts and countdown.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CardRulesTests
{
	// A card object of that id (ids 1..52: (id-1)/4 is the rank group, 3 up to 2).
	static CardObjectBehaviour Card(int id)
	{
		var card = ((GameObject)Object.Instantiate(Resources.Load("Card/Club/3"))).GetComponent<CardObjectBehaviour>();
		card.card_id = id;
		return card;
	}

	static Dictionary<int, CardObjectBehaviour> Hand(params int[] ids)
	{
		return ids.ToDictionary(id => id, Card);
	}

	static bool Valid(Dictionary<int, CardObjectBehaviour> hand, int[] table, params int[] select)
	{
		return global::Card.VerifyInputCard(hand, table.ToList(), select.Select(id => hand[id]).ToList());
	}

	[Fact]
	public void OneRankGroupOfOneToFourCardsMatchesTheTableCountWithAHigherCardOrThreeOnOneFourOnTwo()
	{
		Host.Reset();
		var hand = Hand(5, 6, 7, 9, 13, 14, 45, 49, 50, 51, 52);
		int[] empty = new int[0];
		Assert.True(Valid(hand, empty));	// nothing selected passes the check
		Assert.True(Valid(hand, empty, 5));
		Assert.True(Valid(hand, empty, 5, 6, 7));
		Assert.False(Valid(hand, empty, 5, 9));	// two rank groups
		Assert.False(Valid(hand, new[] { 10 }, 9));	// same group, lower suit
		Assert.True(Valid(hand, new[] { 10 }, 13));
		Assert.True(Valid(hand, new[] { 10 }, 5, 6, 7));	// three beat one
		Assert.False(Valid(hand, new[] { 10 }, 13, 14));
		Assert.True(Valid(hand, new[] { 11, 12 }, 13, 14));
		Assert.False(Valid(hand, new[] { 11, 12 }, 5, 6));
		Assert.True(Valid(hand, new[] { 11, 12 }, 49, 50, 51, 52));	// four beat two
		Assert.False(Valid(hand, new[] { 1, 2, 3 }, 49, 50, 51, 52));	// but not three
		Assert.True(Valid(hand, new[] { 1, 2, 3 }, 5, 6, 7));
	}

	[Fact]
	public void CardsThatCannotBeatTheTableAreDisabledAndTheSuggestionIsTheLowestSingle()
	{
		Host.Reset();
		var hand = Hand(5, 9, 13, 51, 52);
		Assert.True(global::Card.UpdateCardCanDownList(hand, new List<int> { 50 }));
		Assert.Equal(new[] { 51, 52 }, hand.Where(kv => kv.Value.GetComponent<Renderer>().material.color.Equals(Color.white)).Select(kv => kv.Key).OrderBy(id => id));	// the rest greyed
		Assert.False(global::Card.UpdateCardCanDownList(Hand(5, 9, 13), new List<int> { 50 }));
		Assert.Equal(new[] { 5 }, global::Card.GetSuggestCard(Hand(13, 5, 9), new List<int>()).Select(c => c.card_id));
	}

	[Fact]
	public void SyncMovesRunOneAfterAnotherAndACardNoMoveHoldsIsDestroyed()
	{
		Host.Reset();
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
		CardManager.Init();
		CardObjectBehaviour a = Card(1), b = Card(2);
		var first = new CardObjectState { queue = CardObjectState.Queue.SYNC };
		first.card.Add(a);
		first.end_point.Add(new Vector3(1f, 0f));
		var second = new CardObjectState { queue = CardObjectState.Queue.SYNC };
		second.card.Add(b);
		second.end_point.Add(new Vector3(2f, 0f));
		CardManager.HandToShow(first);
		CardManager.HandToShow(second);
		Host.Frame(0.1f);
		CardManager.Update();
		Assert.Equal(Vector3.zero, b.transform.localPosition);	// waits for the first move
		Host.RunUntil(() => { CardManager.Update(); return CardManager._SyncState.Count == 0; }, 2f);
		Assert.Equal(new Vector3(2f, 0f), new Vector3(b.transform.localPosition.x, b.transform.localPosition.y));
		Host.Frame(0.1f);
		Assert.True(a == null && b == null);	// each move's hold was the only one
	}

	[Fact]
	public void ADelayedMoveGoesOnPastACardDestroyedBeforeItsTurn()
	{
		Host.Reset();
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
		CardManager.Init();
		CardObjectBehaviour a = Card(1), b = Card(2), c = Card(3);
		var state = new CardObjectState { queue = CardObjectState.Queue.SYNC };
		foreach (CardObjectBehaviour card in new[] { a, b, c })
		{
			state.card.Add(card);
			state.end_point.Add(new Vector3(1f, 0f));
			state.delay.Add(0.1f);
		}
		CardManager.HandToShow(state);
		Host.Frame(0.1f);
		CardManager.Update();	// the first card on its way, one at a time
		Object.DestroyImmediate(b.gameObject);
		Assert.True(Host.RunUntil(() => { CardManager.Update(); return CardManager._SyncState.Count == 0; }, 3f));
		Assert.Equal(new Vector3(1f, 0f), new Vector3(c.transform.localPosition.x, c.transform.localPosition.y));
	}

	// The card fan demo: D swaps two cards of the hand with the second deck, S fans the hand in weight order.
	[Fact]
	public void TheFanDemosSwapsAfterAFanMoveTheCardsShownOutOfTheDeck()
	{
		Host.Reset();
		foreach (string p in new[] { "p1", "p2", "p3" })
			new GameObject(p);
		var demo = new GameObject("demo").AddComponent<Test>();
		string[] names = { "c0", "c1", "c2", "c3", "c4", "c5" };
		for (int i = 0; i < 3; i++)
		{
			demo._Card.Add(Resources.Load<GameObject>("Demo/" + names[2 * i]));
			demo._Card2.Add(Resources.Load<GameObject>("Demo/" + names[2 * i + 1]));
		}
		Host.Frame(1f / 30f);
		for (int round = 0; round < 10; round++)
			foreach (string key in new[] { "D", "S" })
			{
				Host.Key(key);
				for (int i = 0; i < 15; i++)
					Host.Frame(1f / 30f);
				// the hand shown is the deck's cards: a card's clone is on screen just while the deck holds it
				Assert.Equal(names.Where(n => GameObject.Find(n + "(Clone)") != null), demo._Card.Select(c => c.name).OrderBy(n => n));
			}
	}

	// The Play scene (no server round) with a room of four where this client sits in seat 2.
	static ControlPlay Table()
	{
		World.Fresh();
		Host.Start("Play");
		Assert.True(World.Until(() => World.Scene == "Play" && Game.Instance.loader != null));	// by way of Loading
		World.Frames(3);
		var room = new Room(1, 1, "room", 10, Rooms, 100, 0, 0, 2);
		Game.Instance.SetRoom(room);
		for (int i = 0; i < 4; i++)
			room.DoSeatSit(i, new User(new User.UserData { user_id = i + 1, username = "u" + i }));
		return Camera.main.GetComponent<ControlPlay>();
	}

	const int Rooms = 2;

	[Fact]
	public void TurnsAndTheTableFollowTheRoundWithTheLocalSeatAsChairZero()
	{
		ControlPlay play = Table();
		Assert.Equal(new[] { 2, 3, 0, 1 }, Enumerable.Range(0, 4).Select(ControlPlay.FindSeat));
		Assert.Equal(3, ControlPlay.FindChair(1));
		play.DoGameRound(1);
		play.DoGameStartRound(1, new List<int> { 2, 7, 20 }, Enumerable.Range(0, 4).Select(s => new ControlPlay.SeatCard { _Seat = s, _Card = 3 }).ToList());
		play.DoGameTurn(2, 15);
		Assert.True(play.isYouPlay());
		Assert.Equal(ControlPlay.GameStateType.PLAYING, play.gameState);
		Assert.False(play.SendSuspend());	// no pass on an empty table
		play.DoGamePlay(3, new List<int> { 10 });
		Assert.Equal(new[] { 10 }, play.GetCardRequire());
		Assert.Equal(2, play.GetSeatCard(3));
		Assert.Equal(3, play.downCardSeat);
		play.DoGameTurn(0, 15);
		Assert.False(play.isYouPlay());
		Assert.False(play.SendSuspend());	// not this seat's turn
		play.DoGameCollect(3, 0);
		Assert.Empty(play.GetCardRequire());
		Assert.Equal(-1, play.downCardSeat);
		Assert.Equal(3, play.hand_card.Count);
	}

	[Fact]
	public void TheKingIsAskedForTwoCardsTheQueenForOne()
	{
		ControlPlay play = Table();
		var remote = new Remote();
		remote.DoAskForCard(1);
		Assert.Equal(0, play.askForCard);
		remote.DoWaitingExchange(1, 1500);
		Assert.True(play.exchangeCard);
		var text = GameObject.Find("exchange/change_card/sw");
		Assert.EndsWith("กรุณาแลกไพ่ 2 ใบ", text.GetComponent<TMPro.TextMeshPro>().text);
		remote.DoAskForCard(2);
		Assert.Equal(1, play.askForCard);
		Camera.main.GetComponent<UIPlay>().UpdateExchangeConsole();
		Assert.EndsWith("กรุณาแลกไพ่ 1 ใบ", text.GetComponent<TMPro.TextMeshPro>().text);
		remote.DoAskForCard(3);	// other ranks give nothing
		Assert.Equal(1, play.askForCard);
	}

	[Fact]
	public void TheExchangeCountdownsTickSoundStopsWhenItRunsDown()
	{
		ControlPlay play = Table();
		AudioClip tick = SoundManager.GetSound(SoundManager.SFXType.DOWN_TIME);
		var length = typeof(AudioClip).GetProperty("length");
		length.SetValue(tick, 30f);	// the blank clip has no length: a real one outlasts the countdown
		try
		{
			play.gameState = ControlPlay.GameStateType.PLAYING;
			new Remote().DoWaitingExchange(1, 100);	// one second
			World.Frames(3);
			Assert.Single(Object.FindObjectsOfType<AudioSource>().Where(a => a.clip == tick));
			Host.RunFor(1.5f);
			Assert.Equal(0f, play.waitingTime);
			Assert.Empty(Object.FindObjectsOfType<AudioSource>().Where(a => a.clip == tick));
		}
		finally
		{
			length.SetValue(tick, 0f);
		}
	}
}
