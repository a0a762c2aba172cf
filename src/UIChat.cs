/*
 * Runs the chat panel: Awake finds the chat root by an absolute path, and Start, which depends on
 * that, looks up its children, wires button callbacks, hides the sticker panel and input row, and
 * picks a channel from the scene name. Opening and closing the panel rebuild tween components on
 * the input row and the window, reset their start positions and send PlayIn or PlayOut;
 * _ChatMoveState records the last direction. Incoming messages appear as a text box under
 * auto_node that slides in from the left and slides back after 3 seconds unless a newer message
 * has replaced it. The sticker panel opens or closes either by a scale tween or instantly, with
 * _ChatStickerState holding the requested state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIChat : MonoBehaviour
{
	private UIObjectButton _ButtonSticker;
	private UIObjectButton _ButtonSend;
	private UIObjectButton _ButtonMinimize;
	private UIObjectButton _ButtonMaximize;
	private UIObjectButton _ButtonLike;
	private UIObjectButton _OpenSticker;
	private ChatInput _ChatInput;
	private ChatText _ChatText;
	private GameObject _Sticker;
	private GameObject _Chat;
	private GameObject _ChatWindow;
	private GameObject _ChatAuto;
	private GameObject _ChatInputObject;
	private bool _LikeBlock = false;

	/// <summary>
	/// Reads the channel from ChatText; doChannelWorld and doChannelRoom keep ChatText and
	/// ChatInput on the same channel.
	/// </summary>
	public ChatInput.ChatChannel current_channel
	{
		get { return _ChatText.currentChannel; }
	}

	void Awake ()
	{
		_Chat = GameObject.Find ("bottom_menu/left/root/chat");

	}
	
	void Start ()
	{
		_ChatWindow = _Chat.transform.Find ("window").gameObject;
		_ChatAuto = _Chat.transform.Find ("auto_node").gameObject;

		_ChatText = _Chat.transform.Find ("window/chat_box").GetComponent<ChatText> ();
		_ChatInputObject = _Chat.transform.Find ("chat_input").gameObject;
		_ChatInput = _Chat.transform.Find ("chat_input/input").GetComponent<ChatInput> ();
		// ChatText is initialised before the channel is chosen below, because that choice calls
		// CombineChatText on it.
		_ChatText.Init ();

		GameObject temp = _Chat.transform.Find ("chat_input/sticker_button").gameObject;
		_ButtonSticker = temp.GetComponent<UIObjectButton> ();
		_ButtonSticker.SetCallBack (doOpenSticker);

		temp = _Chat.transform.Find ("chat_input/send_button").gameObject;
		_ButtonSend = temp.GetComponent<UIObjectButton> ();
		_ButtonSend.SetCallBack (doSendChat);

		temp = _Chat.transform.Find ("chat_input/like_button").gameObject;
		_ButtonLike = temp.GetComponent<UIObjectButton> ();
		_ButtonLike.SetCallBack (doSendLike);

		temp = _Chat.transform.Find ("minimize").gameObject;
		_ButtonMinimize = temp.GetComponent<UIObjectButton> ();
		_ButtonMinimize.SetCallBack (doMinimize);

		temp = _Chat.transform.Find ("maximize").gameObject;
		_ButtonMaximize = temp.GetComponent<UIObjectButton> ();
		_ButtonMaximize.SetCallBack (doMaximize);

		_Sticker = _Chat.transform.Find ("sticker_node").gameObject;
		_Sticker.SetActive (false);

		temp = _Chat.transform.Find ("window/open_sticker").gameObject;
		_OpenSticker = temp.GetComponent<UIObjectButton> ();
		_OpenSticker.SetCallBack (doOpenSticker);
		_OpenSticker.SetDragEvent (doOpenStickerDrag);
		_OpenSticker.Hide (false);
		// The tab starts at its lowered y (6.02), which matches the closed sticker panel.
		TranslateTabSticker (false);

		_ButtonMaximize.Hide (false);
		// The input row stays inactive until the first doTranslate activates it.
		_ChatInputObject.SetActive (false);

		// A Lobby scene uses GLOBAL and a Play scene uses ROOM; any other scene keeps whatever
		// channel ChatText already holds.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "Lobby") {
			doChannelWorld (null);
		} else {
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "Play") {
				doChannelRoom (null);
			}
		}
		ShowLikeButton (true);
	}

	/// <summary>
	/// Only the local y changes: 3.185 when show is true, 6.02 otherwise, with x and z kept.
	/// </summary>
	private void TranslateTabSticker (bool show)
	{
		float v = 0f;
		if (show) {
			v = 3.185f;
		} else {
			v = 6.02f;
		}
		_OpenSticker.transform.localPosition = new Vector3 (_OpenSticker.transform.localPosition.x, v, _OpenSticker.transform.localPosition.z);
	}

	void Update ()
	{
		// These debug keys inject a sample sticker message (Z) or a sample text message (X) on
		// GLOBAL without any network traffic.
		if (Game.debug) {
			if (Input.GetKeyDown (KeyCode.Z)) {
				doAutoChatSticker ("TestPlayer", 1, ChatInput.ChatChannel.GLOBAL);
			} else {
				if (Input.GetKeyDown (KeyCode.X)) {
					doAutoChat ("TestPlayer: สวัสดีชาวโลก !!", ChatInput.ChatChannel.GLOBAL);
				}
			}
		}
	}

	/// <summary>
	/// The like and send buttons always get opposite Hide arguments, so they are switched as a
	/// pair.
	/// </summary>
	public void ShowLikeButton (bool show)
	{
		_ButtonLike.Hide (show);
		_ButtonSend.Hide (!show);
	}

	public bool IsLikeButtonShow ()
	{
		return _ButtonLike.gameObject.activeSelf;
	}

	private void doChannelWorld (object[] args)
	{
		_ChatText.currentChannel = ChatInput.ChatChannel.GLOBAL;
		_ChatText.CombineChatText ();
		_ChatInput.channel = ChatInput.ChatChannel.GLOBAL;
	}

	private void doChannelRoom (object[] args)
	{
		_ChatText.currentChannel = ChatInput.ChatChannel.ROOM;
		_ChatText.CombineChatText ();
		_ChatInput.channel = ChatInput.ChatChannel.ROOM;
	}

	private void doOpenSticker (object[] args)
	{
		// A click toggles against the recorded sticker state and always animates (ignore is
		// false).
		doSticker (!_ChatStickerState, false);
	}

	/// <summary>
	/// An upward drag (positive y) opens the panel, a downward one closes it, and zero movement
	/// does nothing.
	/// </summary>
	private void doOpenStickerDrag (Vector3 diff)
	{
		if (diff.y > 0) {
			doSticker (true, false);
		} else {
			if (diff.y < 0) {
				doSticker (false, false);
			}
		}
	}

	private void doSendChat (object[] args)
	{
		_ChatInput.doEnter ();
	}

	public bool likeBlock {
		get { return _LikeBlock; }
		set { _LikeBlock = value; }
	}

	/// <summary>
	/// Works only while a Remote exists; sends sticker id 100 on the channel of a ChatText found at
	/// "chat/window/chat_box", then sets _LikeBlock and swaps in the send button. In this file
	/// _LikeBlock goes back to false only through the likeBlock setter.
	/// </summary>
	private void doSendLike (object[] args)
	{
		Remote remote = GameNetwork.GetInstance ().GetRemote ();
		if (remote != null) {
			ChatText chatText = GameObject.Find ("chat/window/chat_box").GetComponent<ChatText> ();
			remote.GetPacket ().SendSticker ((int)chatText.currentChannel, 100);
			_LikeBlock = true;
			ShowLikeButton (false);
		}
	}

	/// <summary>
	/// 0 before any move, 1 after doTranslate(1), -1 after doTranslate(-1); isChatOpen is true only
	/// for 1.
	/// </summary>
	private int _ChatMoveState = 0;
	/// <summary>
	/// Direction of the latest auto-chat slide; a running slide loop stops when this changes.
	/// </summary>
	private bool _ChatAutoMoveState = false;
	/// <summary>
	/// Set when a sticker transition starts, so it reflects the target state, not the finished
	/// animation.
	/// </summary>
	private bool _ChatStickerState = false;

	private void doMinimize (object[] args)
	{
		// Runs doTranslate(1) only when the state is not already 1.
		if (isChatOpen) {
			return;
		}

		StartCoroutine (doTranslate (1));
	}

	private void doMaximize (object[] args)
	{
		if (!isChatOpen) {
			return;
		}

		// An open sticker panel is closed instantly (ignore is true) before the slide, so no scale
		// tween overlaps it.
		if (_ChatStickerState) {
			doSticker (false, true);
		}
		StartCoroutine (doTranslate (-1));
	}

	public bool isChatOpen {
		get { return _ChatMoveState == 1; }
	}

	/// <summary>
	/// Left edge of the current message box, stored when it is placed; the slide-out stops 0.6 to
	/// the left of it.
	/// </summary>
	private float _AutoChatWidth = 0f;
	private GameObject _AutoChatOld = null;

	/// <summary>
	/// _AutoX is the resting x and _AutoY the fixed y of auto_node while a message is shown.
	/// </summary>
	private const float _AutoY = -3.2f;
	private const float _AutoX = -3.65f;

	/// <summary>
	/// Only one message box exists at a time: the previous one is destroyed and replaced. The text
	/// colour is taken from ChatText.chatColor using the channel's integer value.
	/// </summary>
	public void doAutoChat (string text, ChatInput.ChatChannel channel)
	{
		if (_AutoChatOld != null) {
			Destroy (_AutoChatOld);
		}

		ObjectTextBox obj = new ObjectTextBox (text, 3f, true);
		obj.SetTextColor (ChatText.chatColor [(int)channel]);

		// auto_node starts one box width left of its resting x. For example, a box 2 wide puts it
		// at -3.65 - 2 = -5.65, and doTranslateAutoChat slides it right to -3.65.
		_ChatAuto.transform.localPosition = new Vector3 (_AutoX - obj.objectSize.x, _AutoY, 0f);
		_AutoChatWidth = _ChatAuto.transform.localPosition.x;

		_AutoChatOld = obj.objectChat;
		obj.SetBGColor (new Color (1f, 1f, 1f, 0.7f));
		obj.SetPosition (_ChatAuto.transform, Vector3.zero);
		// z is set to -0.1 in local space, keeping the text box slightly in front of auto_node.
		obj.objectChat.transform.localPosition = new Vector3 (obj.objectChat.transform.localPosition.x,
		                                                     obj.objectChat.transform.localPosition.y
		                                                     , -0.1f);
		obj.Show (10f);

		StartCoroutine (doTranslateAutoChat (true));
		// The timer is keyed to this box's instance ID. When a newer message replaces
		// _AutoChatOld, the older timer finds a different ID and does not slide the new box out.
		StartCoroutine (doCountAutoChatTime (_AutoChatOld.GetInstanceID ()));
	}

	public void doAutoChatSticker (string displayname, int sticker_id, ChatInput.ChatChannel channel)
	{
		// An unknown sticker id shows nothing; a known one becomes a text line built from the
		// display name and the sticker name.
		StickerEntry sticker = StickerDB.GetSticker (sticker_id);
		if (sticker == null) {
			return;
		}
		doAutoChat (displayname + ": ส่งสติ๊กเกอร์ " + sticker.name, channel);
	}

	private IEnumerator doCountAutoChatTime (int id)
	{
		yield return new WaitForSeconds (3f);

		if (_AutoChatOld != null && _AutoChatOld.GetInstanceID () == id) {
			StartCoroutine (doTranslateAutoChat (false));
		}
	}

	/// <summary>
	/// Does nothing when the requested state equals the recorded one, so repeated clicks or drags
	/// do not restart the tween.
	/// </summary>
	private void doSticker (bool open, bool ignore)
	{
		if (_ChatStickerState == open) {
			return;
		}

		StartCoroutine (doTranslateSticker (open, ignore));
	}

	/// <summary>
	/// Any existing tween on the input row or window is destroyed immediately and replaced, so each
	/// move runs with fresh targets. The x targets are offsets from the world x of the input row's
	/// grandparent: input in at -4.5, out at -9; window y in at -3.54, out at -9.92.
	/// </summary>
	private IEnumerator doTranslate (int move)
	{
		if (_ChatMoveState == move) {
			yield return 0;
		}

		_ChatMoveState = move;
		_ChatInputObject.SetActive (true);

		float parent_x = _ChatInputObject.transform.parent.parent.transform.position.x;


		tween obj = _ChatInputObject.GetComponent<tween> ();
		if (obj != null) {
			DestroyImmediate (obj);
		}
		obj = _ChatInputObject.AddComponent<tween> ();
		obj.start = new List<string> ();
		obj.start_param = new List<string> ();
		obj.start_obj = new List<GameObject> ();
		obj.mouse_param = new List<string> ();
		obj.in_ = new List<string> () {
			"MoveToEase"
		};
		obj.in_param = new List<string> () {
			"{\"x\":\"" + (-4.5f + parent_x) + "\",\"y\":\"" + -3.595 + "\",\"z\":\"" + -510 + "\",\"time2\":\"0.25\",\"ease\":\"easeOutBack\"}"
		};
		obj.in_obj = new List<GameObject> () {
			_ChatInputObject
		};
		obj.out_ = new List<string> () {
			"MoveToEase"
		};
		obj.out_param = new List<string> () {
			"{\"x\":\"" + (-9f + parent_x) + "\",\"y\":\"" + -3.595 + "\",\"z\":\"" + -510 + "\",\"time\":\"0.25\",\"time2\":\"0.25\",\"ease\":\"easeInBack\"}"
		};
		obj.out_obj = new List<GameObject> () {
			_ChatInputObject
		};
		obj.init ();

		obj = _ChatWindow.GetComponent<tween> ();
		if (obj != null) {
			DestroyImmediate (obj);
		}
		obj = _ChatWindow.AddComponent<tween> ();
		obj.start = new List<string> ();
		obj.start_param = new List<string> ();
		obj.start_obj = new List<GameObject> ();
		obj.mouse_param = new List<string> ();
		obj.in_ = new List<string> () {
			"MoveToEase"
		};
		obj.in_param = new List<string> () {
			"{\"x\":\"" + (-4.5275f + parent_x) + "\",\"y\":\"" + -3.54 + "\",\"z\":\"" + -500 + "\",\"time\":\"0.25\",\"time2\":\"0.25\",\"ease\":\"easeOutCirc\"}"
		};
		obj.in_obj = new List<GameObject> () {
			_ChatWindow
		};
		obj.out_ = new List<string> () {
			"MoveToEase"
		};
		obj.out_param = new List<string> () {
			"{\"x\":\"" + (-4.5275f + parent_x) + "\",\"y\":\"" + -9.92 + "\",\"z\":\"" + -500 + "\",\"time2\":\"0.25\",\"ease\":\"easeInCirc\"}"
		};
		obj.out_obj = new List<GameObject> () {
			_ChatWindow
		};
		obj.init ();

		// Both objects are placed at the start of their motion before playing. Opening starts the
		// input at x -9 and the window at y -9.7, while closing starts them from their open
		// positions.
		if (move == 1) {
			_ChatInputObject.transform.localPosition = new Vector3 (-9f, -3.375f, -10f);
			_ChatWindow.transform.localPosition = new Vector3 (-4.5275f, -9.7f, 0f);
			_ChatInputObject.SendMessage ("PlayIn");
			_ChatWindow.SendMessage ("PlayIn");
		} else {
			_ChatInputObject.transform.localPosition = new Vector3 (-4.5f, -3.375f, -10f);
			_ChatWindow.transform.localPosition = new Vector3 (-4.5275f, -3.32f, 0f);
			_ChatInputObject.SendMessage ("PlayOut");
			_ChatWindow.SendMessage ("PlayOut");
		}

		// Opening waits 0.5 s before changing the sticker tab and lowering it; closing waits 0.25
		// s. The maximize and minimize buttons then get opposite Hide arguments.
		if (move == 1) {
			yield return new WaitForSeconds (0.5f);

			_OpenSticker.Hide (true);
			TranslateTabSticker (false);
		} else {
			yield return new WaitForSeconds (0.25f);
			_OpenSticker.Hide (false);
		}
		_ButtonMaximize.Hide (move == 1);
		_ButtonMinimize.Hide (!(move == 1));
	}

	/// <summary>
	/// Moves auto_node 16 units per second along x, using diff = deltaTime * 16 (at 60 fps about
	/// 0.27 per frame). Opening clamps at _AutoX and closing clamps at _AutoChatWidth - 0.6. A loop
	/// exits early as soon as a later call flips _ChatAutoMoveState.
	/// </summary>
	private IEnumerator doTranslateAutoChat (bool open)
	{
		if (_ChatAutoMoveState == open) {
			yield return 0;
		}
		_ChatAutoMoveState = open;
		while (true) {
			if (_ChatAutoMoveState != open) {
				yield break;
			}

			float diff = Time.deltaTime * 16f;
			if (open) {
				_ChatAuto.transform.localPosition += new Vector3 (diff, 0f, 0f);
				if (_ChatAuto.transform.localPosition.x > _AutoX) {
					_ChatAuto.transform.localPosition = new Vector3 (_AutoX, _AutoY, 0f);
					break;
				}
			} else {
				_ChatAuto.transform.localPosition -= new Vector3 (diff, 0f, 0f);
				if (_ChatAuto.transform.localPosition.x < _AutoChatWidth - 0.6f) {
					_ChatAuto.transform.localPosition = new Vector3 (_AutoChatWidth - 0.6f, _AutoY, 0f);
					break;
				}
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// The state is recorded before waiting one frame. With ignore set, the panel is switched on or
	/// off at once and the tab is repositioned. Otherwise the scale tween is built only the first
	/// time and then reused: opening scales y from 0 to 1, closing from 1 to 0. The panel object
	/// stays active after the close tween.
	/// </summary>
	private IEnumerator doTranslateSticker (bool open, bool ignore)
	{
		if (_ChatStickerState != open) {
			_ChatStickerState = open;
			yield return new WaitForEndOfFrame ();

			if (ignore) {
				if (open) {
					_Sticker.SetActive (true);
					TranslateTabSticker (true);

					if (UISticker._Sticker != null) {
						UISticker._Sticker.UpdateStickerObjects ();
					}
				} else {
					_Sticker.SetActive (false);
					_OpenSticker.Hide (false);
					TranslateTabSticker (false);
				}
			} else {
				_Sticker.SetActive (true);
				_OpenSticker.Hide (false);

				tween obj = _Sticker.GetComponent<tween> ();
				if (obj == null) {
					obj = _Sticker.AddComponent<tween> ();
					obj.start = new List<string> ();
					obj.start_param = new List<string> ();
					obj.start_obj = new List<GameObject> ();
					obj.mouse_param = new List<string> ();
					obj.in_ = new List<string> () {
						"ScaleToEase"
					};
					obj.in_param = new List<string> () {
						"{\"x\":\"1\",\"y\":\"1\",\"z\":\"1\",\"time\":\"0.25\",\"fin\":\"OpenCallBack\",\"ease\":\"easeOutBack\"}"
					};
					obj.in_obj = new List<GameObject> () {
						_Sticker
					};
					obj.out_ = new List<string> () {
						"ScaleToEase"
					};
					obj.out_param = new List<string> () {
						"{\"x\":\"1\",\"y\":\"0\",\"z\":\"1\",\"time\":\"0.25\",\"fin\":\"OpenCallBack\",\"ease\":\"easeInBack\"}"
					};
					obj.out_obj = new List<GameObject> () {
						_Sticker
					};
					obj.init ();
				}

				if (open) {
					_Sticker.transform.localScale = new Vector3 (1f, 0f, 1f);
					_Sticker.SendMessage ("PlayIn");

					// The sticker list is refreshed on every open, but only if a UISticker
					// instance is registered.
					if (UISticker._Sticker != null) {
						UISticker._Sticker.UpdateStickerObjects ();
					}
				} else {
					_Sticker.transform.localScale = Vector3.one;
					_Sticker.SendMessage ("PlayOut");
				}
			}
		}
	}

	/// <summary>
	/// The tab is raised only when the panel's y scale is exactly 1; any other value, including a
	/// closed panel at 0, lowers it.
	/// </summary>
	public void StickerCallBack ()
	{
		_OpenSticker.Hide (true);
		if (_Sticker.transform.localScale.y == 1f) {
			TranslateTabSticker (true);
		} else {
			TranslateTabSticker (false);
		}
	}
}
