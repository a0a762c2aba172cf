/*
 * Keeps chat history per channel in static lists and shows it on a fixed set of TextMeshPro rows.
 * AddChat stores a message, with SYSTEM messages going into every channel. Unless the chat window
 * is scaled to zero, it then calls CombineChatText, which splits the current channel's messages,
 * newest first, into one-line pieces and caches each text message's pieces. DrawChatText then
 * copies up to _ROW pieces, starting at the scroll bar's index, onto the rows. Init must run
 * first, since it builds the rows and links the scroll bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class ChatText : MonoBehaviour
{
	/// <summary>
	/// One list per channel, indexed by the channel's int value; AddChat creates the array with
	/// ChatChannel.MAX (3) slots the first time it runs.
	/// </summary>
	public static List<Message>[] _ChatMessage;
	private static TextMeshPro[] _TextMesh;
	/// <summary>
	/// Indexed by a message's channel value: GLOBAL blue, ROOM black, SYSTEM red.
	/// </summary>
	private static Color[] _ChatColor = new Color[]{Color.blue, Color.black, Color.red};
	public class Message 
	{
		public GameObject _Sticker;
		public string _Message;
		public ChatInput.ChatChannel _Channel;
	}
	private ScrollBar _ScrollBar;

	// Cache String:Piece
	private static Dictionary<Message, List<DrawMessage>> _Cache = new Dictionary<Message, List<DrawMessage>>();

	public static Color[] chatColor 
	{
		get 
		{
			return _ChatColor;
		}
	}

	private ChatInput.ChatChannel _CurrentChannel = ChatInput.ChatChannel.GLOBAL;
	public ChatInput.ChatChannel currentChannel 
	{
		get
		{
			return _CurrentChannel;
		}
		set 
		{
			_CurrentChannel = value;
		}
	}

	private int _ROW = 28;
	/// <summary>
	/// Each row is a clone of the Chat/chat_text prefab, placed 0.19 higher per index than the
	/// prefab's own position, so row 27 sits 5.13 above row 0. The scroll bar gets a page size of
	/// _ROW and DrawChatText as its callback.
	/// </summary>
	public void Init()
	{
		_TextMesh = new TextMeshPro[_ROW];

		GameObject mesh = (GameObject)Resources.Load("Chat/chat_text");
		for(int i=0; i<_ROW; ++i) // row
		{
			GameObject row = Instantiate(mesh);
			_TextMesh[i] = row.GetComponent<TextMeshPro>();
			row.name = i.ToString();
			row.transform.parent = this.transform;
			row.transform.localPosition = new Vector3(mesh.transform.localPosition.x, mesh.transform.localPosition.y + i*0.19f, mesh.transform.localPosition.z);
		}

		ClearTextMesh();

		// ScrollBar Init
		_ScrollBar = transform.parent.Find("scrollbar/value").GetComponent<ScrollBar>();
		_ScrollBar.SetUp(_ROW, DrawChatText);
	}
	
	public void AddChat(string name, string text, ChatInput.ChatChannel channel)
	{
		Message m = new Message();
		if(channel == ChatInput.ChatChannel.SYSTEM)
		{
			m._Message = "ระบบ: " + text;
		}
		else 
		{
			m._Message = name + ": " + text;
		}
		m._Channel = channel;

		// Add Chat Data
		if(_ChatMessage == null)
		{
			_ChatMessage = new List<Message>[(int)ChatInput.ChatChannel.MAX];
		}
		
		// A SYSTEM message is one shared object added to every list, so a single cache entry
		// serves all channels.
		if(channel != ChatInput.ChatChannel.SYSTEM)
		{
			AddChatData(ref _ChatMessage[(int)channel], m);
		}
		else 
		{
			for(int i=0; i<_ChatMessage.Length; ++i) // ใส่ให้อยู่ในช่องไหนบ้าง
			{
				AddChatData(ref _ChatMessage[i], m);
			}
		}

		// While the window is scaled to zero, the message is only stored; the rows are rebuilt the
		// next time CombineChatText runs.
		if(GameObject.Find("chat/window").transform.localScale.x <= 0.0f)
		{
			return;
		}

		CombineChatText();
	}

	/// <summary>
	/// The ref parameter lets this method create a missing list inside the array. Each list holds
	/// at most 84 messages. For example, at 86 the two oldest are dropped, together with their
	/// cached pieces.
	/// </summary>
	private void AddChatData(ref List<Message> chat, Message msg)
	{
		if(chat == null)
		{
			chat = new List<Message>();
		}

		chat.Add(msg);

		int max = _ROW * 3;
		if(chat.Count > max) // max
		{
			int diff = chat.Count - max;
			for(int i=0; i<diff; ++i)
			{
				_Cache.Remove(chat[i]);
			}
			
			chat.RemoveRange(0, diff);
		}
	}

	/// <summary>
	/// An unknown sticker id adds nothing. Otherwise a text line names the sticker, and the preview
	/// appears only outside the "Play" scene.
	/// </summary>
	public void AddSticker(string name, int sticker_id, ChatInput.ChatChannel channel)
	{
		StickerEntry sticker = StickerDB.GetSticker(sticker_id);
		if(sticker == null)
		{
			return;
		}

		AddChat(name, "ส่งสติ๊กเกอร์ " + sticker.name, channel);
		if(!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Play"))
		{
			ShowSticker(sticker.id);
		}
	}

	private void ShowSticker(int id)
	{
		GameObject root = GameObject.Find("bottom_menu/left/root/chat/sticker_box");
		if(root == null)
		{
			return;
		}
		
		foreach(Transform child in root.transform)
		{
			DestroyImmediate(child.gameObject);
		}

		GameObject preview = new GameObject("sticker");
		preview.transform.parent = root.transform;
		preview.transform.localPosition = Vector3.zero;
		preview.transform.localRotation = Quaternion.identity;

		// The callback checks preview because Destroy removes it three seconds later, and the
		// callback may come after that.
		StickerDB.GetObject(id, (v)=> {
			if(preview != null)
			{
				Transform old = preview.transform.Find("data");
				if(old != null)
				{
					DestroyImmediate(old.gameObject);
				}

				GameObject obj = Instantiate(v);
				obj.name = "data";
				obj.transform.parent = preview.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
			}
		});

		
		Destroy(preview, 3.0f);
	}

	private void ClearTextMesh()
	{
		for(int i=0; i<_TextMesh.Length; ++i)
		{
			_TextMesh[i].text = string.Empty;

			// Each row prefab needs a "sticker" child; any sticker copies placed under it are
			// destroyed here.
			foreach(Transform child in _TextMesh[i].transform.Find("sticker"))
			{
				if(child != null)
				{
					Destroy(child.gameObject);
				}
			}
		}
	}



	public static List<DrawMessage> _DrawMessage = new List<DrawMessage>();
	public void CombineChatText()
	{
		// A channel with no messages yet still clears the box below, so no other channel's lines stay.
		if(_TextMesh == null || _TextMesh[0] == null || _ChatMessage == null)
		{
			return;
		}

		_DrawMessage.Clear();
		_TextMesh[0].text = string.Empty;
		
		int max = _ROW * 3;
		int i = _ChatMessage[(int)_CurrentChannel] == null ? 0 : _ChatMessage[(int)_CurrentChannel].Count;
		while(--i >= 0)
		{
			// The check runs only before each message, so a long message can push the count past
			// 84.
			if(_DrawMessage.Count >= max)
			{
				break;
			}
			
			Message msg = _ChatMessage[(int)_CurrentChannel][i];
			List<DrawMessage> list;
			if(!_Cache.TryGetValue(msg, out list))
			{
				list = new List<DrawMessage>();

				Color col = _ChatColor[(int)msg._Channel];
				// A sticker message takes seven pieces: its text, two blanks, the sticker row and
				// three blanks. These pieces are not cached, so they are rebuilt on every call.
				if(msg._Sticker != null)
				{
					_DrawMessage.Add(new DrawMessage() {
						_Message = msg._Message,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Sticker = msg._Sticker,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Color = col,
					});
					_DrawMessage.Add(new DrawMessage() {
						_Message = string.Empty,
						_Color = col,
					});
				}
				else 
				{
					// Cutting
					_TextMesh[0].text = string.Empty;
					string combine_msg = msg._Message;
					int index = _DrawMessage.Count;
					// Row 0 is used as a ruler. Characters are added one at a time, and once the
					// width passes 3.9, the text so far, including the character that crossed the
					// limit, becomes a piece. Each piece is inserted at the same index, so the
					// message's last line ends up first, matching how the cache list is ordered.
					for(int k=0; k<combine_msg.Length; ++k)
					{
						_TextMesh[0].text += combine_msg[k];
						_TextMesh[0].ForceMeshUpdate();
						if(_TextMesh[0].GetComponent<Renderer>().bounds.size.x > 3.9f) // จำเป็นต้อง Cut
						{
							_DrawMessage.Insert(index, new DrawMessage() {
							    _Message = _TextMesh[0].text,
								_Color = col,
							});

							// เอาเก็บ Cache เอาไว้
							list.Insert(0, _DrawMessage[index]);

							_TextMesh[0].text = string.Empty;
						}
					}

					// The remainder, shorter than the limit, becomes the message's final line.
					if(_TextMesh[0].text != string.Empty) // Last One
					{
						_DrawMessage.Insert(index, new DrawMessage() {
						   _Message = _TextMesh[0].text,
						   _Color = col,
						});

						// เอาเก็บ Cache เอาไว้
						list.Insert(0, _DrawMessage[index]);
					}

					_Cache.Add(msg, list);
				}
			}
			else 
			{
				for(int k=0; k<list.Count; ++k)
				{
					_DrawMessage.Add(list[k]);
				}
			}
		}

		// The measuring text is cleared so it doesn't show in row 0.
		_TextMesh[0].text = string.Empty;

		_ScrollBar.SetMaxRow(_DrawMessage.Count);

		DrawChatText();
	}
	
	public void DrawChatText()
	{
		ClearTextMesh();
		
		int j=0;
		// Row j takes piece index+j. With scroll index 0, row 0 gets the newest message's last
		// line.
		for(int i=(int)_ScrollBar.getIndex; i<_DrawMessage.Count; ++i)
		{
			_TextMesh[j].text += _DrawMessage[i]._Message;
			_TextMesh[j].color = _DrawMessage[i]._Color;
			if(_DrawMessage[i]._Sticker != null)
			{
				GameObject parent = _TextMesh[j].transform.Find("sticker").gameObject;

				GameObject obj = Instantiate(_DrawMessage[i]._Sticker);
				obj.transform.parent = parent.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			}
			
			++j;
			if(j >= _ROW)
			{
				break;
			}
		}
	}

	public class DrawMessage
	{
		public string _Message;
		public GameObject _Sticker;
		public Color _Color;
	}

	/// <summary>
	/// Empties each channel list but keeps the array. The rows stay as drawn until the next
	/// CombineChatText or DrawChatText.
	/// </summary>
	public static void Clear()
	{
		if(_ChatMessage != null)
		{
			for(int i=0; i<_ChatMessage.Length; ++i) // ใส่ให้อยู่ในช่องไหนบ้าง
			{
				List<Message> chat = _ChatMessage[i];
				if(chat != null)
				{
					chat.Clear();
				}
			}
		}

		_DrawMessage.Clear();
		_Cache.Clear();
	}

	void OnMouseDown()
	{
	}

	public void OnMouseUpAsButton()
	{
	}

	void OnGUI()
	{
	}
}
