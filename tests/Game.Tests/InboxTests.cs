/*
 * Checks the lobby inbox against the test server's three mails for the account: listing them, the
 * unread badge, reading, ticking, deleting, refreshing and opening a gift mail, a link mail and a
 * result mail. OpenInbox opens the inbox as a player would and returns the server's mails in the
 * server's order, so tests can find rows by mail id through Row. The last test builds twenty mails
 * offline to check ordering, lazy row filling and the ticked count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InboxTests
{
	const string Inbox = "info_data/inbox/root/";

	static string Row(GameServer.Mail mail)
	{
		// Rows are named by mail id, so paths stay valid whatever order the list shows them in.
		return Inbox + "_Subject/" + mail.Id + "/root";
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	// The lobby's inbox button, as a player taps it, and the mails of the account.
	static List<GameServer.Mail> OpenInbox()
	{
		World.ToLobby();
		List<GameServer.Mail> mails;
		lock (World.Server.Lock)
			mails = World.Server.MailsOf(World.Account).ToList();
		// Waits until the unread badge count reaches the three mails before the tap, and waits
		// again after it until the inbox data has arrived.
		Assert.True(World.Until(() => InboxNotify.unread == 3, 3f));
		Host.Call("left_menu/node/inbox", "InboxNotify.DoClickButton");
		Assert.True(World.Until(() => Game.Instance.inboxData != null, 5f));
		World.Frames(2);
		return mails;
	}

	// ---- Jobs ----

	[Fact]
	public void InboxListsTheMailsMarksOneReadAndDeletesTheSelected()
	{
		List<GameServer.Mail> mails = OpenInbox();
		Assert.Equal("3", Text("left_menu/node/inbox/notify_text/Text"));
		Assert.Equal("3/50", Text(Inbox + "_AmountMail"));
		Assert.Equal("<color=#FFFF29>ทีมงาน</color>  ข่าวสาร", Text(Row(mails[1]) + "/font/title"));

		// Opening a mail marks it read on the server, and the badge drops from 3 to 2.
		Host.Tap(Row(mails[1]));
		Assert.True(World.Until(() => mails[1].Read, 3f));
		Assert.Equal("อ่านแล้ว", Text(Row(mails[1]) + "/font/status"));
		Assert.Equal("2", Text("left_menu/node/inbox/notify_text/Text"));

		foreach (GameServer.Mail m in new[] { mails[0], mails[1] })
		{
			// Each row is ticked by a tap followed by an explicit OnValueChange call, and the
			// selected count becomes 2.
			Host.Tap(Row(m) + "/select");
			Host.Call(Row(m) + "/select", "UIInboxSelect.OnValueChange");
		}
		Assert.Equal("2", Text(Inbox + "_Selected"));
		Host.Call(Inbox, "UIInbox.OnDeleteSubject");
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible(), 3f));
		// Confirming the delete leaves only the third mail on the server. Both the count and the
		// badge then fall to 1.
		Host.Tap("msg_box/button1");
		Assert.True(World.Until(() => World.Server.MailsOf(World.Account).Count == 1 && Game.Instance.inboxData != null, 5f));
		Assert.Equal(mails[2].Id, World.Server.MailsOf(World.Account)[0].Id);
		Assert.True(World.Until(() => Text(Inbox + "_AmountMail") == "1/50", 3f));
		Assert.Equal("1", Text("left_menu/node/inbox/notify_text/Text"));
		Assert.DoesNotContain("ข่าวสาร", Host.Show(Inbox + "_Subject"));
	}

	[Fact]
	public void ARefreshWhileMailsAreTickedKeepsThemAndTheCounts()
	{
		List<GameServer.Mail> mails = OpenInbox();
		Host.Tap(Row(mails[0]) + "/select");
		Host.Call(Row(mails[0]) + "/select", "UIInboxSelect.OnValueChange");
		Assert.Equal("1", Text(Inbox + "_Selected"));
		List<UIInbox.Inbox> shown = Game.Instance.inboxData;
		// Asks for the inbox again while one mail is ticked. The new list replaces the old one, so
		// it is compared by reference.
		GameNetwork.GetInstance().GetRemote().GetPacket().SendRequestInbox(1);
		Assert.True(World.Until(() => Game.Instance.inboxData != shown, 5f));
		World.Frames(2);
		// The refresh clears the tick, while the totals and the unread badge stay at 3.
		Assert.Equal("0", Text(Inbox + "_Selected"));
		Assert.Equal("3/50", Text(Inbox + "_AmountMail"));
		Assert.Equal("3", Text("left_menu/node/inbox/notify_text/Text"));
		Assert.Equal(3, InboxNotify.unread);
	}

	[Fact]
	public void GiftMailGivesItsItemOnceResultMailReplaysTheBoardAndALinkOpens()
	{
		List<GameServer.Mail> mails = OpenInbox();
		const string detail = "info_data/inbox_detail/root";
		Host.Tap(Row(mails[0]));
		Assert.True(World.Until(() => GameObject.Find(detail + "/_Content") != null, 3f));
		Assert.Contains("คุกกี้เพิ่มโชค จำนวน 2 ชิ้น", Text(detail + "/_Content"));
		Assert.Contains("ได้รับ 10 โกลด์", Text(detail + "/_Content"));
		Host.Call(detail, "UIInboxDetail.GetItem");
		// The take button is disabled straight away, before the server's reply. This keeps the
		// gift from being taken twice.
		Assert.False(GameObject.Find(detail + "/_GetItem").GetComponent<Button>().interactable);
		// The gift adds 10 gold to this account's starting 50 and puts two of item 1001 in the
		// server inventory.
		Assert.True(World.Until(() => Game.Instance.GetUser().Data.gold == 60, 5f));
		Assert.True(World.Until(() => Host.Show().Contains("คุณได้รับ คุกกี้เพิ่มโชค จำนวน 2 ชิ้น"), 5f));
		Assert.True(mails[0].Received);
		Assert.Equal(2, World.Account.Inventory.Single(i => i.Id == 1001).Quantity);

		Host.Tap(Row(mails[1]));
		World.Frames(2);
		Host.Call(detail, "UIInboxDetail.OpenURL");
		Assert.Contains("https://links.example/news.php", Host.OpenedUrls);

		Host.Tap(Row(mails[2]));
		// Opening the third mail, a result mail, brings up ui_result.
		Assert.True(World.Until(() => GameObject.Find("ui_result") != null, 3f));
	}

	// ---- Rules ----

	[Fact]
	public void ListPutsUnreadNewestFirstFillsOnlyRowsNearTheScrollAndCountsTicks()
	{
		World.Fresh();
		// Mails 1 to 20 have read = i % 2, so odd ids are read and even ids are unread.
		Game.Instance.inboxData = Enumerable.Range(1, 20).Select(i => new UIInbox.Inbox { inbox_id = i, from_name = "a", icon = "", type = "", subject = "s", content = "{}", read = i % 2, created_t = "2020-01-" + i.ToString("00") + " 10:00" }).ToList();
		UIInbox ui = ResManage.ui_inbox;
		ui.DoUpdateData();
		Host.Frame(0.02f);
		Transform list = ui._Subject.transform;
		// Unread mails come first, newest first: 20, 18, 16 and so on through the ten even ids at
		// indices 0 to 9. The newest read mail, 19, follows at index 10.
		Assert.Equal(new[] { "20", "18", "16" }, list.Cast<Transform>().Take(3).Select(t => t.name));
		Assert.Equal("19", list.GetChild(10).name);
		// A row counts as filled once it has a "root" child. Only the rows near the scroll
		// position get one: 0 to 6 at the top, and 13 to 19 after scrolling to the bottom.
		System.Func<IEnumerable<int>> filled = () => Enumerable.Range(0, list.childCount).Where(i => list.GetChild(i).Cast<Transform>().Any(k => k.name == "root"));
		Assert.Equal(Enumerable.Range(0, 7), filled());
		ui._ScrollRight.GetComponent<Scrollbar>().value = 0f;
		Host.Frame(0.02f);
		Assert.Equal(Enumerable.Range(13, 7), filled());

		ui.SetSelect(5, 1);
		ui.SetSelect(7, 1);
		ui.SetSelect(7, 1);
		// Three ticks give a count of 3 even though two of them are for the same row.
		Assert.Equal("3", ui._Selected.GetComponent<Text>().text);
		Assert.True(ui._Delete.GetComponent<Button>().interactable);
		ui.SetSelect(7, 0);
		ui.SetSelect(5, 0);
		ui.SetSelect(7, 2);
		// Two unticks bring the count to 1, and the value 2 leaves it unchanged. The last untick
		// reaches 0 and disables delete.
		Assert.Equal("1", ui._Selected.GetComponent<Text>().text);
		ui.SetSelect(7, 0);
		Assert.False(ui._Delete.GetComponent<Button>().interactable);
	}
}
