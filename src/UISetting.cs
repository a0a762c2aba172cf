/*
 * Drives a settings panel with sound, info and redeem tabs, using Toggles in _Tab and content
 * objects in _TabContent. On open, the redeem tab is locked while the login scene is active, and
 * then the remembered tab is shown. OnCodeOK reads two code inputs and either sends an event code
 * over the network remote or submits a redeem code to a RedeemController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetting : IUI 
{
	[SerializeField]
	private Setting _SettingObject;
	[SerializeField]
	private Info _InfoObject;
	
	[SerializeField]
	private GameObject[] _Tab;

	[SerializeField]
	private GameObject[] _TabContent;

	private GameObject _Setting;

	public Setting 	setting_object { get { return _SettingObject; } }
	public Info		info_object { get { return _InfoObject; } }

	public GameObject setting { get { return _Setting; } }

	[SerializeField]
	private Sprite _TabCodeNormal;
	[SerializeField]
	private Sprite _TabCodeLock;

	private UIObjectButton _BHome;

	private UIObjectButton _BCodeOK;
	private UIObjectButton _BBug;

	private string front;
	private string back;

	public enum TabIndex
	{
		SOUND,
		INFO,
		REDEEM,

		MAX
	};
	/// <summary>
	/// Kept across openings, so OnOpen reshows the last selected tab.
	/// </summary>
	private TabIndex _CurTabIndex = TabIndex.SOUND;

	private void OnClose(params object[] args)
	{
		Close();
	}

	public override bool OnCheckOpen()
	{
		return true;
	}

	/// <summary>
	/// Only the toggles and the stored index change here. This method does not call
	/// UpdateTabVisual, so the content objects change when OnOpen or OnSelectTab runs.
	/// </summary>
	public void ForceOnSelectTab(TabIndex index)
	{
		for(int i=0; i<_Tab.Length; i++)
		{
			if(i==(int)index)
				_Tab[i].GetComponent<Toggle>().isOn = true;
			else
				_Tab[i].GetComponent<Toggle>().isOn = false;
		}

		_CurTabIndex = index;
	}

	public override void OnOpen()
	{
		// The lock check runs first so a locked REDEEM index falls back to SOUND. Otherwise
		// OnSelectTab would return early and leave the content unchanged.
		DoUpdateTabVisabled();
		OnSelectTab((int)_CurTabIndex);
	}
	
	public override void OnClose()
	{
	}

	
	public UIObjectButton GetCodeButton { get{ return _BCodeOK; } }

	public void init() {
		_Setting = GameObject.Find("info_data/setting");
		_Setting.SetActive(false);
	}

	private void UpdateTabVisual(TabIndex index)
	{
		// The _TabContent order must match TabIndex.
		_TabContent[0].SetActive(index==TabIndex.SOUND);
		_TabContent[1].SetActive(index==TabIndex.INFO);

		_TabContent[2].SetActive(index==TabIndex.REDEEM);
	}

	private void DoUpdateTabVisabled()
	{
		var tog_redeem = _Tab[(int)(TabIndex.REDEEM)].GetComponent<Toggle>();

		tog_redeem.interactable = DoCheckTabVisabled(TabIndex.REDEEM);

		if(tog_redeem.interactable)
		{	
			tog_redeem.targetGraphic.GetComponent<Image>().sprite = _TabCodeNormal;
		}
		else
		{
			tog_redeem.targetGraphic.GetComponent<Image>().sprite = _TabCodeLock;

			if(_CurTabIndex==TabIndex.REDEEM)
			{
				_CurTabIndex = TabIndex.SOUND;
			}
		}
	}

	/// <summary>
	/// Only REDEEM has a condition: it is unavailable while the login scene is active.
	/// </summary>
	private bool DoCheckTabVisabled(TabIndex tab)
	{
		if(tab==TabIndex.REDEEM)
		{
			return !Game.Instance.IsSceneLogin();
		}

		return true;
	}

	public void OnSelectTab(int index)
	{
		// Choosing a locked tab is ignored, and the current tab stays shown.
		if(!DoCheckTabVisabled((TabIndex)index))
			return;

		_CurTabIndex = (TabIndex)index;

		UpdateTabVisual(_CurTabIndex);

		if(_CurTabIndex==TabIndex.INFO) {
			_InfoObject.OnOpen();
		}
	}

	private void OnCodeOK(params object[] args) {
		var redeemObject = GameObject.Find("PRITAZA_SLAVE_Redeem");
		if(redeemObject==null)
		{
			_BCodeOK.DoReset();
			return;
		}

		var redeem = redeemObject.GetComponent<RedeemController>();
		if(redeem==null)
		{
			_BCodeOK.DoReset();
			return;
		}

		// If either of the two inputs looked up by ID is missing, the button is reset and nothing
		// is sent.
		if(ChatInput.GetInputByID(6)!=null&&ChatInput.GetInputByID(7)!=null) {
			front = ChatInput.GetInputByID(6)._Input.text;
			back = ChatInput.GetInputByID(7)._Input.text;
		}
		else {
			_BCodeOK.DoReset();
			return;
		}
		
		// A first part of 5 or 6 characters with an empty second part, such as "ABCDE" and "", is
		// sent as an event code. Anything else, such as "ABCD" and "EFGH", turns on the waiting
		// state and is submitted as "ABCD-EFGH".
		if((front.Length==5 || front.Length==6) && back.Length==0)	{
			Remote remote = GameNetwork.GetInstance().GetRemote();
			if(remote!=null)
				remote.GetPacket().SendEventCode(front);
		}
		else {
			Game.EnabledWaitingState(true);
			redeem.SubmitRedeemCode(front+"-"+back);
		}
		
		// Both stored parts and both input fields are cleared on either path, even when the remote
		// was null and nothing was sent.
		front = string.Empty;
		back = string.Empty;
		ChatInput.GetInputByID(6)._Input.text = string.Empty;
		ChatInput.GetInputByID(7)._Input.text = string.Empty;
	}
}
