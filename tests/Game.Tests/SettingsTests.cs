/*
 * Tests the settings panel, the redeem page, the sound, vibration and hint switches and the
 * tutorial pages. Some tests run through a full lobby; others build components on a fresh world.
 * The helpers work together: OpenSettings opens the panel and selects a tab, Switch taps a toggle
 * and then runs the handler its prefab wires to it, and Dialog waits for a message box, returns
 * its text and confirms it. Job tests then check the server account, SoundManager and the
 * playerprefs.txt file. Rule tests call component methods directly and read sliders, input fields
 * and the buttons' interactable flags.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Hierarchy paths: Sound and Code are the panel's sound and redeem tabs, and Links is the
	/// prefix every opened URL is expected to begin with.
	/// </summary>
	const string Panel = "info_data/setting/root/", Sound = Panel + "sound/", Code = Panel + "redeem/", Links = "https://links.example/";

	static string Text(string path)
	{
		// A missing path makes Find return null, so the test fails here with an exception.
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	static int Owned(int id)
	{
		// Sums the quantities of every inventory stack with that id; the result is 0 when none is
		// held.
		return World.Account.Inventory.Where(i => i.Id == id).Sum(i => i.Quantity);
	}

	// The settings panel from the top bar's (or the login screen's) button, on that tab.
	static void OpenSettings(string button, int tab)
	{
		Host.Tap(button);
		// Waits up to 3 s for the panel to be loaded and active before selecting the tab; two
		// frames then pass before anything on it is read.
		Assert.True(World.Until(() => ResManage.found_setting && ResManage.ui_setting.isActiveAndEnabled, 3f));
		Host.Call(Panel, "UISetting.OnSelectTab", tab.ToString());
		World.Frames(2);
	}

	// A switch tapped, and the handler its prefab wires to it.
	static void Switch(string row, string handler)
	{
		// The tap flips the Toggle, and the explicit call then runs the handler the way the
		// prefab's event would, passing the switch's path.
		Host.Tap(Sound + row + "/switch");
		Host.Call(Sound, "Setting." + handler, Sound + row + "/switch");
	}

	static string Dialog()
	{
		// Waits up to 5 s for the box, keeps its shown text, confirms it with button1 and lets two
		// frames pass for it to close.
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible(), 5f));
		string text = Host.Show("msg_box");
		Host.Tap("msg_box/button1");
		World.Frames(2);
		return text;
	}

	// ---- Jobs ----

	[Fact]
	public void EventCodeGivesTheServersRewardOnceAndRedeemCodesAreRefused()
	{
		World.ToLobby();
		OpenSettings("info/right/setting", 2);
		// A four-character code is not sent, so ten frames later no message box has opened.
		Host.Type(Code + "_InputEventCode", "SLAV");
		Host.Call(Code, "Redeem.DoSendEventCode");
		World.Frames(10);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
		// Lower case is accepted: the reward dialog appears, two of item 1001 land in the account
		// and the field is cleared. The upper-case retry that follows is refused as already used.
		Host.Type(Code + "_InputEventCode", "slave");
		Host.Call(Code, "Redeem.DoSendEventCode");
		Assert.Contains("ได้รับรางวัลจากรหัสกิจกรรมแล้วค่ะ", Dialog());
		Assert.Equal(2, Owned(1001));
		Assert.Equal("", GameObject.Find(Code + "_InputEventCode").GetComponent<InputField>().text);
		Host.Type(Code + "_InputEventCode", "SLAVE");
		Host.Call(Code, "Redeem.DoSendEventCode");
		Assert.Contains("คุณใช้รหัสนี้ไปแล้วค่ะ", Dialog());

		// A 10- and 8-character redeem code clears its fields on send, but the server refuses it,
		// so items and gold keep their previous values.
		Host.Type(Code + "_InputRedeem0", "ABCDEFGHIJ");
		Host.Type(Code + "_InputRedeem1", "KLMNOPQR");
		Host.Call(Code, "Redeem.DoSendRedeem");
		Assert.Equal("", GameObject.Find(Code + "_InputRedeem0").GetComponent<InputField>().text);
		World.Frames(10);
		Assert.Equal(2, Owned(1001));
		Assert.Equal(50, World.Account.Gold);
	}

	[Fact]
	public void SoundSwitchesAndBarsGoToSoundManagerAndThePlayerPrefsFileAndDefaultsRestoreThem()
	{
		World.ToLobby();
		OpenSettings("info/right/setting", 0);
		// The music bar starts at 0.4.
		Assert.Equal(0.4f, GameObject.Find(Sound + "music/bar").GetComponent<Slider>().value);
		// Master mute also mutes BGM, sound and voice, and turns the voice switch off.
		Switch("master", "OnMasterClick");
		Assert.True(SoundManager.GetMuteMaster() && SoundManager.GetMuteBGM() && SoundManager.GetMuteSound() && SoundManager.GetMuteVoice());
		Assert.False(GameObject.Find(Sound + "voice/switch").GetComponent<Toggle>().isOn);
		// Unmuting sound clears the master mute as well but leaves voice muted.
		Switch("sound", "OnSoundClick");
		Assert.False(SoundManager.GetMuteMaster() || SoundManager.GetMuteSound());
		Assert.True(SoundManager.GetMuteVoice());
		// The bar is set through its property setter; CheckAndUpdateValue then carries the 0.5
		// into the saved sound_volume.
		Host.Call(Sound + "sound/bar", "Slider.set_value", "0.5");
		Host.Call(Sound, "Setting.CheckAndUpdateValue");
		Switch("vibrate", "OnVibrateClick");
		Switch("hint", "OnGodFingerClick");
		Assert.False(Setting.GetVibrateOn());
		Assert.False(ControlTutorial.GetEnabled());
		// Saved prefs are lines of tab-separated name, type letter (f for float, i for int) and
		// value.
		string[] file = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "playerprefs.txt"));
		Assert.Contains("sound_volume\tf\t0.5", file);
		Assert.Contains("mute_voice\ti\t1", file);
		Assert.Contains("vibrate\ti\t0", file);
		Assert.Contains("tutorial\ti\t1", file);

		// Defaults put the sound values back and refresh the switches, so the voice toggle is on
		// again.
		Host.Call(Sound, "Setting.OnDefaultClick");
		Assert.Equal(0.8f, SoundManager.GetVolumeSound());
		Assert.False(SoundManager.GetMuteVoice() || SoundManager.GetMuteMaster());
		Assert.True(Setting.GetVibrateOn());
		Assert.True(GameObject.Find(Sound + "voice/switch").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void InfoTabShowsThePlayerAndTheLinksOpenFromSettingsAndTheLoginScreen()
	{
		World.ToLobby();
		// Tab 1 is the info tab, filled from the signed-in player.
		OpenSettings("info/right/setting", 1);
		Assert.Equal("Tester", Text(Panel + "info/_Name").Trim());
		Assert.Equal(World.Account.UserId.ToString(), Text(Panel + "info/_UserID"));
		Assert.Equal("1", Text(Panel + "info/_Level"));
		// Each handler opens one URL; DoWeb opens the bare prefix, hence the empty page name in
		// the list below.
		foreach (string link in new[] { "DoFacebookFanpage", "DoBug", "DoWeb", "DoOtherGame", "DoReview", "DoCommunity" })
			Host.Call(Panel + "info", "Info." + link);
		Assert.Equal(new[] { "fanpage.php", "bug.php", "", "games.php", "review.php", "group.php" }.Select(p => Links + p), Host.OpenedUrls);

		// A restart to the login screen with that sign-in's PlayerPrefs: its info tab from them, its own links.
		var signIn = new[] { "LoginMode", "LoginUsername", "LoginDisplayName", "LoginUserID", "LoginUserLevel" }.ToDictionary(k => k, k => PlayerPrefs.GetString(k));
		World.Fresh();
		foreach (var p in signIn)
			PlayerPrefs.SetString(p.Key, p.Value);
		Host.Start("Loading");
		// Loading leads on to the Login scene; waits up to 10 s for its settings button to exist.
		Assert.True(World.Until(() => World.Scene == "Login" && GameObject.Find("login/root/bg_bar/setting") != null, 10f));
		World.Frames(2);
		OpenSettings("login/root/bg_bar/setting", 1);
		Assert.Equal("Tester", Text(Panel + "info/_Name").Trim());
		Assert.Equal("1", Text(Panel + "info/_Level"));
		Host.Call(Panel, "UISetting.Close");
		// Cleared so that the check below holds only the login screen's links.
		Host.OpenedUrls.Clear();
		Host.Tap("login/root/bg_ui/comunity");
		Host.Tap("login/root/bg_bar/bug_report");
		// Taps every child of the bottom menu in hierarchy order; their URLs follow the community
		// and bug-report ones.
		foreach (Transform link in GameObject.Find("bottom_menu/left").transform)
			Host.Tap("bottom_menu/left/" + link.name);
		Assert.Equal(new[] { "fanpage.php", "bug.php", "studio.php", "partner1.php", "partner2.php" }.Select(p => Links + p), Host.OpenedUrls);
	}

	[Fact]
	public void NewPlayersLobbyOpensTheQuickTutorOnceItLeadsToTheTutorialAndHelpOpensItToo()
	{
		World.ToLobby();
		// A new player's lobby opens the quick tutor without any tap.
		Assert.True(World.Until(() => ResManage.found_quick_tutor && ResManage.ui_quick_tutor.isActiveAndEnabled, 3f));
		Host.Tap("info_data/quick_tutor/tutorial");
		Assert.True(World.Until(() => ResManage.found_tutorial && ResManage.ui_tutorial.isActiveAndEnabled && !ResManage.ui_quick_tutor.isActiveAndEnabled, 3f));
		// One Next moves from page 1 to page 2, which shows as the sprite's name.
		Host.Call("info_data/tutorial/root", "UITutorial.OnNext");
		Assert.Equal("2", GameObject.Find("info_data/tutorial/root/_Content").GetComponent<Image>().sprite.name);
		Host.Call("info_data/tutorial/root", "UITutorial.Close");
		Assert.True(World.Until(() => !ResManage.ui_tutorial.isActiveAndEnabled, 3f));

		// Running the lobby's Init again does not bring the quick tutor back.
		Host.Call("camera", "UILobby.Init");
		World.Frames(2);
		Assert.False(ResManage.ui_quick_tutor.isActiveAndEnabled);
		// The help button opens the full tutorial directly.
		Host.Tap("info/right/help");
		Assert.True(World.Until(() => ResManage.ui_tutorial.isActiveAndEnabled, 3f));
	}

	// ---- Rules ----

	[Fact]
	public void EventCodesNeedFiveCharactersRedeemCodesTenAndEightAndAStoredRewardCodeIsSplitEachTimeThePageIsShown()
	{
		World.Fresh();
		// The redeem prefab is built alone, and Redeem is added only after RewardCode is set, so
		// the page reads the stored code when it first runs.
		var page = (GameObject)Object.Instantiate(Resources.Load("redeem"));
		page.name = "redeem";
		// The stored code is 10 characters, a dash and 8 characters, and is split into the two
		// fields.
		Game.Instance.RewardCode = "ABCDEFGHIJ-KLMNOPQR";
		page.AddComponent<Redeem>();
		Host.Frame(0.02f);
		System.Func<string, InputField> field = n => GameObject.Find("redeem/" + n).GetComponent<InputField>();
		System.Func<string, bool> usable = n => GameObject.Find("redeem/" + n).GetComponent<Button>().interactable;
		Assert.Equal("ABCDEFGHIJ", field("_InputRedeem0").text);
		Assert.Equal("KLMNOPQR", field("_InputRedeem1").text);
		Assert.True(usable("_ButtonRedeem"));
		// The event-code button is off while its field is empty.
		Assert.False(usable("_ButtonEventCode"));
		page.SetActive(false);
		page.SetActive(true);	// shown again: the stored code fills the fields afresh
		Assert.Equal("ABCDEFGHIJ", field("_InputRedeem0").text);
		Assert.Equal("KLMNOPQR", field("_InputRedeem1").text);
		// Only the five-character code enables the event button; 4 and 6 characters leave it off.
		foreach (string code in new[] { "ABCD", "ABCDE", "ABCDEF" })
		{
			field("_InputEventCode").text = code;
			Host.Call("redeem", "Redeem.OnEventCodeEdit", code);
			Assert.Equal(code.Length == 5, usable("_ButtonEventCode"));
		}
		field("_InputRedeem1").text = "KLMNOPQ";
		// Seven characters in the second field make the redeem button unusable.
		Host.Call("redeem", "Redeem.OnRedeem1Edit", "KLMNOPQ");
		Assert.False(usable("_ButtonRedeem"));

		// With the 7-character field the send is refused and the first field keeps its text. After
		// the second field is restored to 8 characters, the send clears the field and the stored
		// RewardCode.
		new GameObject("PRITAZA_SLAVE_Redeem").AddComponent<RedeemController>();
		Host.Call("redeem", "Redeem.DoSendRedeem");
		Assert.Equal("ABCDEFGHIJ", field("_InputRedeem0").text);
		field("_InputRedeem1").text = "KLMNOPQR";
		Host.Call("redeem", "Redeem.DoSendRedeem");
		Assert.Equal("", field("_InputRedeem0").text);
		Assert.Equal("", Game.Instance.RewardCode);
	}

	[Fact]
	public void MasterStepKeepsTheBarsRatiosMutedSoundsDoNotPlayAndDefaultsRestoreTheSettings()
	{
		World.Fresh();
		// A tagged main camera is the only extra object added before the panel opens on a fresh
		// world.
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
		UISetting ui = ResManage.ui_setting;
		ui.Open();
		Host.Frame(0.2f);
		Setting setting = ui.setting_object;
		Slider master = GameObject.Find(Sound + "master/bar").GetComponent<Slider>(), music = GameObject.Find(Sound + "music/bar").GetComponent<Slider>();
		master.value = 0.5f;
		// Music at 0.4 under master 0.5 is a 0.8 ratio. One step down puts master at 0.4, and
		// music keeps the ratio at 0.4 × 0.8 = 0.32.
		setting.OnValuePress(0, -1);
		Assert.Equal(0.4f, master.value, 3);
		Assert.Equal(0.32f, music.value, 3);
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("master_volume"), 3);
		Assert.False(PlayerPrefs.HasKey("bgm_volume"));	// saved only while music plays

		var clip = Resources.Load<AudioClip>("Sound/SFX/button");
		SoundManager.VolumeSound(0.5f);
		// The played source gets the call's volume times the sound volume: 0.5 × 0.5 = 0.25.
		Assert.Equal(0.25f, SoundManager.PlayAudioClip(clip, Vector3.zero, 0.5f, SoundManager.SoundType.SFX).volume, 3);
		SoundManager.MuteSound(true);
		// With SFX muted, no source is created and null comes back.
		Assert.Null(SoundManager.PlayAudioClip(clip, Vector3.zero, 1f, SoundManager.SoundType.SFX));

		setting.OnDefaultClick();
		Assert.Equal(new[] { 1f, 0.4f }, new[] { master.value, music.value });
		Assert.Equal(1f, SoundManager.GetVolumeMaster());
		Assert.False(SoundManager.GetMuteSound());
		Assert.True(Setting.GetVibrateOn());
		Assert.False(ControlTutorial.GetEnabled());	// the defaults turn the finger hints off
		// While hints are disabled, show creates no tutorial object; after SetEnabled(true) the
		// same call creates it.
		ControlTutorial.init();
		ControlTutorial.show(ControlTutorial.State.SELECT_CARD);
		Assert.Null(GameObject.Find("tutorial_obj_SELECT_CARD"));
		ControlTutorial.SetEnabled(true);
		ControlTutorial.show(ControlTutorial.State.SELECT_CARD);
		Assert.NotNull(GameObject.Find("tutorial_obj_SELECT_CARD"));
	}

	[Fact]
	public void TutorialPagesWrapBothWaysAndADotSelectsItsPage()
	{
		World.Fresh();
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
		UITutorial ui = ResManage.ui_tutorial;
		ui.Open();
		System.Func<string> page = () => GameObject.Find("info_data/tutorial/root/_Content").GetComponent<Image>().sprite.name;
		// Page 0 is already shown, so selecting it returns false; the same holds for dot 4's page
		// at the end.
		Assert.False(ui.SelectPage(0));
		// Previous from the first page wraps to page 10, and Next from there wraps back to page 1.
		ui.OnPrevious();
		Assert.Equal("10", page());
		ui.OnNext();
		Assert.Equal("1", page());
		// Dots are numbered from zero, so dot 4 shows sprite 5.
		Host.Tap("info_data/tutorial/root/dot/4");
		Assert.Equal("5", page());
		Assert.False(ui.SelectPage(4));
	}
}
