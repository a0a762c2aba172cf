using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ChatInput : MonoBehaviour
{
	private const int MAX_CHAR = 80;
	private TextMeshPro _TextMesh; 
	private ChatText _ChatText;
	private ChatChannel _Channel;
	private int _TextCurIndex = 0;
	public bool _UseDefaultText = false;
	public bool _EnterAfterKey = false;
	private string _Text = string.Empty;
	public bool _NoEnter = false;
	public GameObject ChatTextObj = null;

	public class InputData {
		public int _ID;
		public ChatInput _Input;
	}

	private static int _CurrentInputID = -1;
	private static List<InputData> _InputData = new List<InputData>();
	private static GameObject _ObjectCursor = null;
	private static List<float> _SendCacheTime = new List<float>();
	private static List<float> _SendStickerCacheTime = new List<float>();
	private static float _CurTimeStickerDelay = -1.0f;
	private List<float> _TextData = new List<float>();
	private List<string> _Recent = new List<string>();

	private int _RecentIndex = 0;
	private TouchScreenKeyboard keyboard;
	private int _KeyboardOpenCount = 0;

	private const float _TimeDelay = 5.0f;
	private const float _TimeStickerDelay = 2.0f;

	public int _InputID = -1;
	public Color _TextColor = Color.black;

	public string text 
	{
		get
		{
			return _Text; 
		}
		set { 
			UpdateText(value, value.Length);
		}
	}
	
	public ChatChannel channel 
	{
		get 
		{ 
			return _Channel; 
		}
		set 
		{
			_Channel = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
		_TextMesh = GetComponent<TextMeshPro>();
		_TextMesh.color = _TextColor;

		if(!_UseDefaultText)
		{
			_TextMesh.text = string.Empty;
		}
		else 
		{
			_Text = _TextMesh.text;
			_TextCurIndex = _Text.Length;
			UpdateTextData(_Text, _Text.Length);
		}

		if(ChatTextObj != null)
		{
			_ChatText = ChatTextObj.GetComponent<ChatText>();
		}

		_InputData.Add(new InputData()	{
			_ID = _InputID,
			_Input = this,
		});
	}

	void OnMouseDown()
	{
		_KeyboardOpenCount++;

		print("mobile keyboard open");
		keyboard = TouchScreenKeyboard.Open(_Text, TouchScreenKeyboardType.Default, false, false,false,false,"พิมพ์เลย !!");

		FocusChat(this._InputID);
	}

	public static bool IsOnScreenKeyboardOn()
	{
		InputData data = GetInputByID(_CurrentInputID);

		if(data == null || data._Input == null)
		{
			return false;
		}

		return (data._Input.keyboard != null);
	}

	public void refresh()
	{
		UpdateTextMesh(_Text, _TextCurIndex);
	}

	public static void FocusChat(int id)
	{
		if(id != -1)
		{
			_CurrentInputID = id;
			InputData input = GetInputByID(id);
			
			if(_ObjectCursor == null)
			{
				_ObjectCursor = Instantiate(Resources.Load("Chat/cursor")) as GameObject;
			}
			else 
			{
				_ObjectCursor.SetActive(true);
			}

			_ObjectCursor.transform.parent = input._Input.transform;
			_ObjectCursor.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			_ObjectCursor.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			input._Input.refresh(); // แก้ปัญหาเคอเซอเลื่อนไม่ถูกที่

			Animator animator = _ObjectCursor.GetComponent<Animator>();
			animator.Play(0);
		}
		else 
		{
			if(_ObjectCursor != null)
			{
				Destroy(_ObjectCursor);
			}

			_CurrentInputID = -1;
		}
	}

	public static InputData GetInputByID(int id)
	{
		for(int i=0; i<_InputData.Count; ++i)
		{
			if(_InputData[i]._ID == id)
			{
				return _InputData[i];
			}
		}
		return null;
	}

	private static void UpdateCursor(ChatInput input, int index)
	{
		if(_ObjectCursor == null)
		{
			return;
		}
		Vector3 org = _ObjectCursor.transform.localPosition;
		_ObjectCursor.transform.localPosition = new Vector3(input.GetTextPositionByIndex(index), org.y, org.z);
	}
	
	public void OnMouseUpAsButton()
	{
	}

	public class InputEvent
	{
		public string _OldStr;
		public string _NewStr;
	}

	private void UpdateText(string text, int cur_index)
	{
		if(_Text != text)
		{
			InputEvent e = new InputEvent();
			e._NewStr = text;
			e._OldStr = _Text;
			gameObject.SendMessage("OnInputChange", e, SendMessageOptions.DontRequireReceiver);
		}

		_Text = text;
		UpdateTextMesh(_Text, cur_index);
	}

	private void UpdateTextStr(char c)
	{
		if(c == 8)
		{
			if(_Text.Length != 0
			   && _TextCurIndex > 0)
			{
				UpdateText(_Text.Remove(_TextCurIndex-1, 1), _TextCurIndex-1);
			}
			return;
		}
		else if(c == '\n' || c == '\r')
		{
			doEnter();
			return;
		}

		if(_Text.Length >= MAX_CHAR)
		{
			return;
		}

		UpdateText(_Text.Insert(_TextCurIndex, c.ToString()), _TextCurIndex + 1);
	}

	void Update()
	{
		if(_CurrentInputID == _InputID)
		{
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				if(_TextCurIndex > 0)
				{
					UpdateTextMesh(_Text, _TextCurIndex - 1);
				}
			}
			else if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				if(_TextCurIndex < _Text.Length)
				{
					UpdateTextMesh(_Text, _TextCurIndex + 1);
				}
			}
			else if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				if(_RecentIndex - 1 >= 0)
				{
					_RecentIndex -= 1;
					UpdateText(_Recent[_RecentIndex], _Recent[_RecentIndex].Length);
				}
			}
			else if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				if(_RecentIndex + 1 < _Recent.Count)
				{
					_RecentIndex += 1;
					UpdateText(_Recent[_RecentIndex], _Recent[_RecentIndex].Length);
				}
				else 
				{
					_RecentIndex = _Recent.Count;
					_Text = string.Empty;
					UpdateTextMesh(_Text, 0);
				}
			}
			else
			{
				char c;
				string input = Input.inputString;
				for(int i=0; i<input.Length; ++i)
				{
					c = input[i];
					UpdateTextStr(c);
				}
			}

			if(keyboard != null)
			{
				if(keyboard.done)
				{
					DoAfterMobileInput();
					if (keyboard.text != null)
					{
						// The on-screen keyboard's text is cut to the same length as typed text.
						if (keyboard.text.Length > MAX_CHAR)
							keyboard.text = keyboard.text.Substring(0, MAX_CHAR);
						UpdateText(keyboard.text, keyboard.text.Length);

						// หลังกด enter 
						if(_EnterAfterKey && keyboard.text.Length > 0)
						{
							doEnter();
						}
					}
					keyboard = null;
				}
			}
		}
	}	

	private void DoAfterMobileInput()
	{
		#if UNITY_ANDROID
		Pritaza.Native.setImmersiveMode();
		#endif
	}

	public static string ChatBlock(string text)
	{
		if(text != null)
		{
			if(_SendCacheTime.Count >= 3)
			{
				float time = Time.timeSinceLevelLoad - _SendCacheTime[0];
				if(time < _TimeDelay)
				{
					return "รอ " + Mathf.Ceil(_TimeDelay-time) + " วินาที คุณจะสามารถส่งได้อีกครั้ง";
				}
				else 
				{
					_SendCacheTime.RemoveAt(0);
				}
			}

			_SendCacheTime.Add(Time.timeSinceLevelLoad);

			if(text != null)
			{
				if(text.Equals("@b") || text.Equals("@r"))
				{
					User user = Game.Instance.GetUser();
					if(user != null 
					   && user.userPerm != null
					   && (user.userPerm["gm"] != null || user.userPerm["dev"] != null) || LoginController._Version != "release")
					{
						if(text.Equals("@b"))
						{
							text = "beta";
						}
						else if(text.Equals("@r"))
						{
							text = "release";
						}

						Game.Instance.SetForceServer(text);
						return "แก้ไข client เป็น " + text + "\nกรุณาออกเข้าเกมใหม่";
					}
				}
			}
		}
		else 
		{
			if(_CurTimeStickerDelay != -1.0f)
			{
				float time = Time.timeSinceLevelLoad - _CurTimeStickerDelay;
				if(time < _TimeStickerDelay)
				{
					return "รอ " + Mathf.Ceil(_TimeStickerDelay-time) + " วินาที คุณจะสามารถส่งได้อีกครั้ง";
				}
			}

			_CurTimeStickerDelay = Time.timeSinceLevelLoad;
		}
		
		return null;
	}

	public void doEnter()
	{
		if(_NoEnter)
		{
			return;
		}

		this.gameObject.SendMessage("OnInputEnter", _Text, SendMessageOptions.DontRequireReceiver);

		if(_Text.Length > 0)
		{
			string block_message = ChatBlock(_Text);
			if(block_message != null)
			{
				if(_ChatText != null)
				{
					_ChatText.AddChat(string.Empty, block_message, ChatChannel.SYSTEM);
				}
			}
			else 
			{
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if(remote != null) // มีการเชื่อมต่อ ส่ง packet
				{
					remote.GetPacket().SendChat((int)_Channel, _Text);
				}
				else // แสดงออกมาจอ
				{
					if(_ChatText != null)
					{
						_ChatText.AddChat("TomWizard", _Text, _Channel);
					}
				}
			}

			RecentAdd(_Text);
			UpdateText(string.Empty, 0);
		}
	}

	private void RecentAdd(string text)
	{
		_Recent.Add(text);
		if(_Recent.Count - 10 > 0)
		{
			_Recent.RemoveRange(0, _Recent.Count-10);
		}
		_RecentIndex = _Recent.Count;
	}

	// เอาไว้สร้างกว้าง-ยาว ของ text
	private void UpdateTextData(string text, int start_at)
	{
		_TextMesh.text = string.Empty;
		_TextData.Clear();

		float sum_width = 0.0f;
		List<float> data = new List<float>();
		for(int i=0; i<text.Length; ++i)
		{
			string c = text[i].ToString();
			if(c == " ")
			{
				c = "/";
			}
			_TextMesh.text += c;
			_TextMesh.ForceMeshUpdate();
			float size = _TextMesh.bounds.size.x / transform.localScale.x;
			
			data.Add(size - sum_width);
			sum_width = size;
		}

		_TextMesh.text = string.Empty;

		sum_width = 0.0f;
		int j = start_at;
		while(--j >= 0)
		{
			string old_text = _TextMesh.text;
			string new_text = text[j].ToString();
			_TextMesh.text = new_text;
			_TextMesh.ForceMeshUpdate();
			sum_width += data[j];
			_TextData.Insert(0, data[j]);
			_TextMesh.text += old_text;

			float width = GetComponent<Collider>().bounds.size.x - 0.2f;
			if(width < 0.0f)
			{
				width = 0.0f;
			}
			
			if(sum_width > width)
			{
				break;
			}
		}
	}

	private void UpdateTextMesh(string text, int cur_index)
	{
		UpdateTextData(text, text.Length);
		
		_TextCurIndex = cur_index;
		int diff = text.Length - _TextData.Count;
		if(diff > 0)
		{
			if(cur_index - diff > 0)
			{
				cur_index = cur_index - diff;
			}
			else 
			{
				if(cur_index - diff < 0)
				{
					UpdateTextData(text, text.Length + (cur_index - diff));
				}

				cur_index = 0;
			}
		}

		if(_CurrentInputID != _InputID)
		{
			return;
		}

		UpdateCursor(this, cur_index);
	}

	private float GetTextPositionByIndex(int index)
	{
		float ret = 0.0f;

		for(int i=0; i<_TextData.Count; ++i)
		{
			if(i == index)
			{
				break;
			}
			
			ret += _TextData[i];
		}

		return ret;
	}

	public void DoReset()
	{
		if(_TextMesh == null)
		{
			return;
		}

		text = string.Empty;
	}

	public static void Clear()
	{
		_SendCacheTime.Clear();
		_CurTimeStickerDelay = -1.0f;
		for(int i=_InputData.Count-1; i>=0; --i)
		{
			if(_InputData[i]._Input == null)
			{
				_InputData.RemoveAt(i);
			}
		}
	}

	public enum ChatChannel
	{
		GLOBAL = 0,
		ROOM = 1,
		SYSTEM = 2,
		MAX = 3,
	}
}
