/*
 * Covers shared start-up and UI rules. Only one Main survives and its Co is ready for Game.Start.
 * A scene started without bundles detours through Loading. Queued dialogs appear one at a time.
 * Small widgets such as tween, UIObjectButton and UITransition behave as expected in a running
 * world. Each test starts its own world with World.Start and advances it with World.Frames or Host
 * taps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's shared rules: Main's start, the dialog queue and the shared widgets.
public class GameTests
{
	/// <summary>
	/// Returns null when the box is hidden. Otherwise it takes the first line of Host.Show for the
	/// text object and returns what follows the first ": ", trimmed. For example, "label:
	/// value\nrest" gives "value".
	/// </summary>
	static string Dialog { get { return Game.Instance.GetUIMessageBox().GetVisible() ? Host.Show("msg_box/text").Split('\n')[0].Split(new[] { ": " }, 2, System.StringSplitOptions.None)[1].Trim() : null; } }

	[Fact]
	public void OfTwoMainsOnlyTheGamesOneWorksAndItsCoIsReadyBeforeGameStart()
	{
		World.Start();
		GameObject second = new GameObject("Main2", typeof(Main));
		World.Frames(2);

		Main main = Game.getMain();
		// Whichever of the two objects did not become Game.getMain() must have lost both Main and
		// Co.
		GameObject other = main.gameObject == second ? GameObject.Find("Main") : second;
		Assert.NotNull(other);
		Assert.Null(other.GetComponent<Main>());
		Assert.Null(other.GetComponent<Co>());
		Assert.Same(main.GetComponent<Co>(), Main.co);
		// Game.Start has run (its LoginController is there) and Co was set up for it.
		Assert.NotNull(main.GetComponent<LoginController>());
		bool ran = false;
		// A probe queued on Main.co right after start-up must run within two frames, which shows
		// that Co was initialised.
		Main.co.addCo("probe", Probe(() => ran = true));
		World.Frames(2);
		Assert.True(ran);
	}

	static IEnumerator Probe(System.Action done)
	{
		done();
		yield break;
	}

	[Fact]
	public void ASceneStartedWithoutBundlesLoadsThemFirstThenComesBack()
	{
		World.Start("Lobby");
		World.Frames(1);
		Assert.Equal("Loading", World.Scene);
		// Starting Lobby without a loader sends the game to the Loading scene with nextLevel set
		// to 2, and it returns to Lobby once the loader exists.
		Assert.Equal(2, LoadingController.nextLevel);
		Assert.True(World.Until(() => World.Scene == "Lobby" && Game.Instance.loader != null));
	}

	[Fact]
	public void DialogsShowOneAtATimeTheNextAfterTheFirstsButton()
	{
		World.Start();
		World.Frames(1);
		int chosen = -1;
		Game.Instance.DoDialogMessage("หนึ่ง");
		// The second dialog's callback records the zero-based button index and clears the box.
		// Tapping button2 gives 1 and leaves no box showing.
		Game.Instance.DoDialogMessage("สอง", new[] { "ใช่", "ไม่" }, (box, button) => { chosen = button; box.Clear(); });
		World.Frames(2);
		Assert.Equal("หนึ่ง", Dialog);

		Host.Tap("msg_box/button1");
		World.Frames(1);
		Assert.Equal("สอง", Dialog);
		Host.Tap("msg_box/button2");
		Assert.Equal(1, chosen);
		Assert.Null(Dialog);
	}

	// ---- Shared widgets ----

	[Fact]
	public void ATweenShownByActiveBeforePlayInPlaysItsInActionsInThatFrame()
	{
		World.Start();
		World.Frames(1);
		GameObject panel = new GameObject("panel");
		panel.SetActive(false);
		tween t = panel.AddComponent<tween>();
		t.start_param = new List<string>();
		t.mouse_param = new List<string>();
		t.out_param = new List<string>();
		// One in-action scales the panel to 2 over 0.1 s. Its parameters are a JSON object whose
		// values are strings.
		t.in_ = new List<string> { "ScaleTo" };
		t.in_param = new List<string> { "{\"x\":\"2\",\"y\":\"2\",\"z\":\"2\",\"time\":\"0.1\"}" };
		t.in_obj = new List<GameObject> { panel };
		// The panel starts inactive. ActiveBeforePlayIn has to make it active and run the
		// in-actions, so the scale reaches 2 within the frames that follow.
		t.ActiveBeforePlayIn();
		World.Frames(10);
		Assert.True(panel.activeSelf);
		Assert.Equal(2f, panel.transform.localScale.x, 3);
	}

	[Fact]
	public void AOneTimeButtonWithALockButNoActiveChildLocksOnItsClick()
	{
		World.Start();
		World.Frames(1);
		GameObject obj = new GameObject("one_time");
		GameObject locked = new GameObject("lock");
		locked.transform.SetParent(obj.transform, false);
		new GameObject("normal").transform.SetParent(obj.transform, false);
		UIObjectButton button = obj.AddComponent<UIObjectButton>();
		int clicks = 0;
		button.SetCallBack(args => clicks++);
		// The button has a "lock" child and a "normal" child, and neither is set active. After the
		// first click the lock child is shown and later clicks are ignored, so clicks stays at 1.
		button.SetOneTimeActive(true);
		World.Frames(1);
		Host.Tap("one_time");
		Host.Tap("one_time");
		Assert.Equal(1, clicks);
		Assert.True(locked.activeSelf);
	}

	[Fact]
	public void ATransitionTurnedBackMidwayStopsAtItsStart()
	{
		World.Start();
		World.Frames(1);
		UITransition move = new GameObject("slide").AddComponent<UITransition>();
		move._End = new Vector3(10f, 0f, 0f);
		move.updateSpeedX = 10f;
		World.Frames(15);
		// After 15 frames the test expects the panel halfway along its 10-unit run.
		Assert.Equal(5f, move.transform.localPosition.x, 3);
		move.updateSpeedX = -10f;
		World.Frames(30);
		Assert.True(move.isToStart);
		// After the speed is reversed, the move stops at the start position of 0 instead of going
		// past it, and isToStart becomes true.
		Assert.Equal(0f, move.transform.localPosition.x, 3);
	}
}
