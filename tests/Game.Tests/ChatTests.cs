/*
 * End-to-end tests of the chat against the running game and its fake server. They cover lobby and
 * room lines, the like button, the sticker picker, scrolling and recents, and the shortcut bar's
 * drag, move, delete and tap. Rule tests check ChatBlock's rate limits, recents ordering and
 * saving, and slot range and paging. Helpers open the panel with its minimize button and send by
 * typing into the input and then tapping send. Results are read back from ChatText._ChatMessage
 * per channel and from the shown objects. Every lobby test starts from World.ToLobby, so a test's
 * state comes only from its own steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatTests
{
	const string Chat = "bottom_menu/left/root/chat/";

	// The chat box's lines of that channel, oldest first.
	static List<string> Lines(ChatInput.ChatChannel channel = ChatInput.ChatChannel.GLOBAL)
	{
		// The store is null until a message arrives, and a channel's list may be null. Both give
		// an empty list, so the count checks still work.
		List<ChatText.Message> list = ChatText._ChatMessage == null ? null : ChatText._ChatMessage[(int)channel];
		return list == null ? new List<string>() : list.Select(m => m._Message).ToList();
	}

	// The chat panel opened with its minimize button, as a player opens it.
	static void OpenChat()
	{
		Host.Tap(Chat + "minimize");
		// The panel counts as open once the maximize button exists.
		Assert.True(World.Until(() => GameObject.Find(Chat + "maximize") != null, 3f));
	}

	static void Say(string text)
	{
		Assert.True(Host.Type(Chat + "chat_input/input", text));
		// A frame passes between typing and tapping send.
		World.Frames(1);
		Assert.True(Host.Tap(Chat + "chat_input/send_button"));
	}

	// ---- Jobs ----

	[Fact]
	public void ChatLineGoesToEveryoneInTheLobbyChannelAndBackIntoTheChatBox()
	{
		World.ToLobby();
		OpenChat();
		Say("สวัสดี");
		// The line comes back from the server under the account name Tester.
		Assert.True(World.Until(() => Lines().LastOrDefault() == "Tester: สวัสดี", 5f));
		Assert.Contains("Tester: สวัสดี", Host.Show(Chat + "window/chat_box"));
		// An empty line sends nothing.
		Host.Call(Chat + "chat_input/input", "ChatInput.doEnter");
		World.Frames(5);
		Assert.Single(Lines());
	}

	[Fact]
	public void LikeSendsStickerHundredAndShowsItInTheChatBox()
	{
		World.ToLobby();
		OpenChat();
		Assert.True(Host.Tap(Chat + "chat_input/like_button"));
		// Like sends a sticker line, and the like button is gone after use.
		Assert.True(World.Until(() => Lines().LastOrDefault() == "Tester: ส่งสติ๊กเกอร์ ถูกใจ", 5f));
		Assert.Null(GameObject.Find(Chat + "chat_input/like_button"));
	}

	[Fact]
	public void AfterLobbyChatARoomsChatAndLikeGoToTheRoomChannelWithABalloonOverTheSeat()
	{
		World.ToLobby();
		World.Frames(600);	// the Lobby's clock well ahead of the room's to come
		OpenChat();
		foreach (string text in new[] { "หนึ่ง", "สอง", "สาม" })
			Say(text);
		Host.Tap(Chat + "chat_input/like_button");
		// Three lines and one like make four. The like is a sticker, so it falls under its own
		// limit and not under the three-line one.
		Assert.True(World.Until(() => Lines().Count == 4, 5f));
		Host.Tap("lobby/room_data/button/play_button/play_button");
		// The play button takes the game through to the Play scene, and the chat panel there must
		// be opened again.
		Assert.True(World.Until(() => World.Scene == "Play" && GameObject.Find(Chat + "minimize") != null, 10f));
		World.Frames(3);
		OpenChat();
		Say("ลุยเลย");
		Assert.True(World.Until(() => Lines(ChatInput.ChatChannel.ROOM).LastOrDefault() == "Tester: ลุยเลย", 5f));
		// Seat 0 is the local player's chair, so the balloon shows under play/0.
		Assert.Contains("TextObject: ลุยเลย", Host.Show("play/0"));
		// The room line stays out of the lobby channel, which still holds its four lines.
		Assert.Equal(4, Lines().Count);
		Host.Tap(Chat + "chat_input/like_button");
		Assert.True(World.Until(() => Lines(ChatInput.ChatChannel.ROOM).Last() == "Tester: ส่งสติ๊กเกอร์ ถูกใจ", 5f));
		Assert.Contains("sticker", Host.Show("play/0"));
	}

	// The sticker picker opened from its tab under the chat window, on the first pack's tab.
	static void OpenStickers()
	{
		OpenChat();
		Assert.True(World.Until(() => GameObject.Find(Chat + "window/open_sticker") != null, 3f));
		Host.Tap(Chat + "window/open_sticker");
		Assert.True(World.Until(() => GameObject.Find(Chat + "sticker_node") != null, 3f));
		World.Frames(2);
		Host.Tap(Chat + "sticker_node/tab1");
	}

	[Fact]
	public void OwnedPacksFillThePickerAndADoubleTapSendsTheStickerAndKeepsItRecent()
	{
		World.ToLobby();
		// The account owns stickers 1 to 5. Only the tabs of owned packs and the cells of the
		// first pack's stickers exist.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Game.Instance.GetUser().Sticker.Select(s => s.id));
		OpenStickers();
		Assert.NotNull(GameObject.Find(Chat + "sticker_node/tab2"));
		Assert.Null(GameObject.Find(Chat + "sticker_node/tab3"));
		Assert.NotNull(GameObject.Find(Chat + "sticker_node/sticker_set/2"));
		Assert.Null(GameObject.Find(Chat + "sticker_node/sticker_set/3"));
		string cell = Chat + "sticker_node/sticker_set/1";
		// The first tap enlarges the cell and the second sends it. The wait on the scale is not
		// asserted.
		Host.Tap(cell);
		World.Until(() => GameObject.Find(cell).transform.localScale.x > 1.2f, 2f);
		Host.Tap(cell);
		Assert.True(World.Until(() => Lines().LastOrDefault() == "Tester: ส่งสติ๊กเกอร์ หัวเราะ", 5f));
		// Tab 0 holds the recents. The sent sticker, id 2, is saved first, and -1 marks the end of
		// the list, so that page has one cell.
		Host.Tap(Chat + "sticker_node/tab0");
		Assert.Equal(2, PlayerPrefs.GetInt("sticker_recent0"));
		Assert.Equal(-1, PlayerPrefs.GetInt("sticker_recent1"));
		Assert.NotNull(GameObject.Find(Chat + "sticker_node/sticker_set/0"));
		Assert.Null(GameObject.Find(Chat + "sticker_node/sticker_set/1"));
	}

	[Fact]
	public void APackOfMoreThanFifteenStickersScrollsToItsSecondPage()
	{
		World.ToLobby();
		OpenStickers();
		List<int> ids = Enumerable.Range(1, 20).ToList();
		// The account's sticker list is shared with the server thread, hence the lock. The sticker
		// and pack tables are rebuilt with twenty stickers in one pack, and DoStickerData then
		// acts as the server's ownership update.
		lock (World.Server.Lock)
			World.Account.Stickers = ids;
		StickerDB.CreateEntry("[" + string.Join(",", ids.Select(i => "{\"id\":" + i + ",\"icon\":\"s" + i + "\",\"name\":\"n" + i + "\"}")) + "]");
		StickerPackDB.CreateEntry("[{\"id\":1,\"icon\":\"p1\",\"sticker\":[" + string.Join(",", ids) + "]}]");
		GameNetwork.GetInstance().GetRemote().DoStickerData(ids.Select(i => new StickerData { id = i }).ToList());
		Transform cells = GameObject.Find(Chat + "sticker_node/sticker_set").transform;
		// A page has 15 cells, 0 to 14, so the last cell of page one is shown.
		Assert.True(cells.Find("14").gameObject.activeSelf);
		ScrollBar bar = UISticker._Sticker._ScrollBarObj.GetComponent<ScrollBar>();
		// The scroll height is set here because this scene's bar has none.
		bar._ScrollHeight = 300f;	// the prefab's bar height; the scene's blank bar has none
		bar.TranslateScroll(10f);
		Assert.Equal(1f, bar.getIndex);
		// Page two holds 20 - 15 = 5 stickers, so cells 0 to 4 show and cell 5 is hidden. Its cell
		// 0 is sticker 16, whose name is n16.
		Assert.True(cells.Find("4").gameObject.activeSelf);
		Assert.False(cells.Find("5").gameObject.activeSelf);
		Host.Tap(Chat + "sticker_node/sticker_set/0");
		World.Until(() => cells.Find("0").localScale.x > 1.2f, 2f);
		Host.Tap(Chat + "sticker_node/sticker_set/0");
		Assert.True(World.Until(() => Lines().LastOrDefault() == "Tester: ส่งสติ๊กเกอร์ n16", 5f));
	}

	[Fact]
	public void ShortcutSlotsTakeADraggedStickerMoveAndDeleteItAndATapSendsIt()
	{
		World.ToLobby();
		OpenStickers();
		const string bar = "right_menu/node/shortcut/data/";
		GameServer.Account account = World.Account;
		// Cell 2 of the first pack is sticker 3, and the server records slot 1 as type 1.
		Host.Drag(Chat + "sticker_node/sticker_set/2", bar + "1");
		Assert.True(World.Until(() => Game.Instance.shortcutData[1]._ID == 3, 5f));
		Assert.Equal(1, account.ShortcutType[1]);
		Host.Tap(bar + "1");
		Assert.True(World.Until(() => Lines().LastOrDefault() == "Tester: ส่งสติ๊กเกอร์ ร้องไห้", 5f));
		// A drag between slots moves the sticker and leaves slot 1 empty.
		Host.Drag(bar + "1", bar + "3");
		Assert.True(World.Until(() => Game.Instance.shortcutData[3]._ID == 3 && Game.Instance.shortcutData[1]._ID == 0, 5f));
		// Dropping on the chat window deletes the slot, after which all 45 of the server's slot
		// ids are zero.
		Host.Drag(bar + "3", Chat + "window");
		Assert.True(World.Until(() => Game.Instance.shortcutData[3]._Type == UIShortCut.ShortCutType.NONE, 5f));
		Assert.Equal(new int[45], account.ShortcutId);
	}

	[Fact]
	public void ASlotDraggedRightOffTheBarIsDeletedAsOneDraggedLeftIs()
	{
		World.ToLobby();
		OpenStickers();
		const string bar = "right_menu/node/shortcut/data/";
		Host.Drag(Chat + "sticker_node/sticker_set/2", bar + "1");
		Assert.True(World.Until(() => Game.Instance.shortcutData[1]._ID == 3, 5f));
		// A drop target 4 units right of slot 1, off the bar.
		new GameObject("right_of_bar").transform.position = GameObject.Find(bar + "1").transform.position + new Vector3(4f, 0f, 0f);
		Host.Drag(bar + "1", "right_of_bar");
		Assert.True(World.Until(() => Game.Instance.shortcutData[1]._Type == UIShortCut.ShortCutType.NONE, 5f));
	}

	[Fact]
	public void AnItemSlotPagedOntoAStickersButtonSendsNoStickerWhenTapped()
	{
		World.ToLobby();
		OpenStickers();
		const string bar = "right_menu/node/shortcut";
		Host.Drag(Chat + "sticker_node/sticker_set/2", bar + "/data/1");
		Assert.True(World.Until(() => Game.Instance.shortcutData[1]._ID == 3, 5f));
		// The item goes into slot 6 through the server.
		GameNetwork.GetInstance().GetRemote().GetPacket().SendShortcutUpdate(6, new UIShortCut.ShortCutData { _ID = 1001, _Type = UIShortCut.ShortCutType.ITEM });
		Assert.True(World.Until(() => Game.Instance.shortcutData[6]._ID == 1001, 5f));
		// Paging by 5 puts slot 6 on button 1, so the tap now hits an item, and no sticker line
		// may appear within 3 s.
		Host.Call(bar, "UIShortCut.UpdateNext");
		Host.Tap(bar + "/data/1");
		Assert.False(World.Until(() => Lines().Any(l => l.Contains("ส่งสติ๊กเกอร์")), 3f));
	}

	// ---- Rules ----

	[Fact]
	public void ChatBlockAllowsThreeLinesInFiveSecondsAndAStickerEveryTwo()
	{
		// ChatInput.Clear empties the send history. The version is restored at the end, but only
		// when every assertion passes.
		Host.Reset();
		ChatInput.Clear();
		string version = LoginController._Version;
		LoginController._Version = "release";
		// a, @b and c are three lines inside five seconds, so d is refused with a 5-second wait.
		// Five seconds of frame time then free the next line.
		Assert.Null(ChatInput.ChatBlock("a"));
		Assert.Null(ChatInput.ChatBlock("@b"));	// release, no gm: an ordinary line
		Assert.Null(ChatInput.ChatBlock("c"));
		Assert.Equal("รอ 5 วินาที คุณจะสามารถส่งได้อีกครั้ง", ChatInput.ChatBlock("d"));
		Host.Frame(5f);
		Assert.Null(ChatInput.ChatBlock("e"));
		// A null line stands for a sticker. The first passes and the second, sent at once, must
		// wait 2 seconds.
		Assert.Null(ChatInput.ChatBlock(null));
		Assert.Equal("รอ 2 วินาที คุณจะสามารถส่งได้อีกครั้ง", ChatInput.ChatBlock(null));
		Host.Frame(2f);
		Assert.Null(ChatInput.ChatBlock(null));
		LoginController._Version = version;
	}

	[Fact]
	public void StickerRecentsPutTheLastUsedFirstSaveThemAndLoadOnlyOwnedOnes()
	{
		Host.Reset();
		// The recents start as 7 and 9. Adding 5 gives 5,7,9, adding 7 gives 7,5,9, and adding 5
		// again gives 5,7,9, with no duplicates. The save writes the three ids and then -1.
		PlayerPrefs.DeleteAll();
		var node = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("sticker_node"));
		node.name = "sticker_node";
		UISticker ui = node.AddComponent<UISticker>();
		ui.recent = new UISticker.PackData { pack_id = -2, sticker = new List<int> { 7, 9 } };
		ui.UpdateRecent(5);
		ui.UpdateRecent(7);
		ui.UpdateRecent(5);
		ui.SaveRecent();
		Assert.Equal(new[] { 5, 7, 9 }, ui.recent.sticker);
		Assert.Equal(new[] { 5, 7, 9, -1 }, Enumerable.Range(0, 4).Select(i => PlayerPrefs.GetInt("sticker_recent" + i)));

		// The user owns only 9 and 5, so loading drops 7 and keeps the saved order.
		Game.Instance.NewUser(new User.UserData()).SetUserSticker(new List<StickerData> { new StickerData { id = 9 }, new StickerData { id = 5 } });
		Host.Call("sticker_node", "UISticker.LoadRecent");
		Assert.Equal(new[] { 5, 9 }, ui.recent.sticker);
	}

	[Fact]
	public void ShortcutUpdateKeepsSlotsInRangeAndTheBarShowsEachOnItsPage()
	{
		Host.Reset();
		Game.Instance.loader = new Pritaza.U5RemoteBundleLoader("http://bundles.example/");
		StickerDB.CreateEntry("[{\"id\":3,\"icon\":\"s3\",\"name\":\"x\"}]");
		// The bar gets 45 empty slots, numbered 0 to 44.
		Game.Instance.shortcutData = Enumerable.Range(0, 45).Select(i => new UIShortCut.ShortCutData()).ToArray();
		var menu = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("right_menu"));
		menu.name = "right_menu";
		const string bar = "right_menu/node/shortcut";
		GameObject.Find(bar).AddComponent<UIShortCut>();
		Host.Frame(0.02f);

		var remote = new Remote();
		remote.DoUpdateShortUpdate(7, new UIShortCut.ShortCutData { _Type = UIShortCut.ShortCutType.STICKER, _ID = 3 });
		// Slot 45 is outside 0..44. The update is dropped, and the array keeps its length.
		remote.DoUpdateShortUpdate(45, new UIShortCut.ShortCutData { _Type = UIShortCut.ShortCutType.STICKER, _ID = 9 });
		Assert.Equal(3, Game.Instance.shortcutData[7]._ID);
		Assert.Equal(45, Game.Instance.shortcutData.Length);
		Assert.DoesNotContain(Game.Instance.shortcutData, d => d._ID == 9);

		Func<int, Sprite> icon = i => GameObject.Find(bar + "/data/" + i + "/normal").GetComponent<SpriteRenderer>().sprite;
		// On page one, button 2 shows slot 2, which is empty. After UpdateNext, with 5 slots a
		// page, button 2 shows slot 7 and button 1 shows slot 6, which is empty.
		Assert.Null(icon(2));
		Host.Call(bar, "UIShortCut.UpdateNext");
		Assert.Equal("2", GameObject.Find(bar + "/next/page_down").GetComponent<TMPro.TextMeshPro>().text);
		Assert.NotNull(icon(2));
		Assert.Null(icon(1));
		// From page 2, two steps back go to page 1 and then wrap to the last page, 45 / 5 = 9.
		Host.Call(bar, "UIShortCut.UpdatePrevious");
		Host.Call(bar, "UIShortCut.UpdatePrevious");
		Assert.Equal("9", GameObject.Find(bar + "/previous/page_up").GetComponent<TMPro.TextMeshPro>().text);
	}
}
