/*
 * Drives the top information bar. Start finds fixed objects under "info", hooks button callbacks
 * and caches value texts and animators, then writes the user's chip, gold and bonus values. Each
 * value can be set as formatted text at once or handed as raw digits to a TextMeshTrans2, and a
 * separate call sets its animator state. Update counts down the treasure bonus timer only during
 * play. The shop buttons request shop data if none is loaded and open the shop on a given tab and
 * type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIInfo : MonoBehaviour
{
	TMPro.TextMeshPro _Chips;
	TMPro.TextMeshPro _Gold ;
	TMPro.TextMeshPro _Energy;
	TMPro.TextMeshPro _Treasure;
	
	UIObjectButton _TreasureEffect;
	UIObjectButton _ObjectChips;
	UIObjectButton _ObjectGold;
	UIObjectButton _ObjectEnergy;
	UIObjectButton _ShopButton;
	
	Animator _ChipsAnim;
	Animator _GoldAnim;
	Animator _EnergyAnim;
	
	Texture _Logo;

	// Values of the animators' "play" integer.
	public enum ANIM_CHIP { IDLE, INCREASE, DECREASE }
	public enum ANIM_GOLD { IDLE, INCREASE, DECREASE }
	public enum ANIM_BONUS { IDLE, INCREASE, DECREASE }
	
	/// <summary>
	/// Loads the image shown in the reward message box; Awake runs before Start.
	/// </summary>
	void Awake()
	{
		_Logo = Resources.Load("chip", typeof(Texture)) as Texture;
	}
	
	/// <summary>
	/// GameObject.Find returns no inactive objects, so every path here must exist and be active
	/// when Start runs.
	/// </summary>
	void Start ()
	{
		GameObject infoObject;
		UIObjectButton button;
		
		infoObject = GameObject.Find("info/right/stock");
		button = infoObject.GetComponent<UIObjectButton>();
		button.SetCallBack(OnInventory);

		infoObject = GameObject.Find("info/right/shop");
		_ShopButton = infoObject.GetComponent<UIObjectButton>();
		_ShopButton.SetCallBack(OnShop);
		
		infoObject = GameObject.Find("info/right/setting");
		button = infoObject.GetComponent<UIObjectButton>();
		button.SetCallBack(OnSetting);
		
		infoObject = GameObject.Find("info/right/help");
		button = infoObject.GetComponent<UIObjectButton>();
		button.SetCallBack(OnHelp);
		
		infoObject = GameObject.Find("info/left/chips");
		_ChipsAnim = infoObject.GetComponent<Animator>();
		_ObjectChips = infoObject.GetComponent<UIObjectButton>();
		_ObjectChips.SetCallBack(OnChips);
		
		infoObject = GameObject.Find("info/left/energy");
		_EnergyAnim = infoObject.GetComponent<Animator>();
		_ObjectEnergy = infoObject.GetComponent<UIObjectButton>();
		_ObjectEnergy.SetCallBack(OnEnergy);
		
		infoObject = GameObject.Find("info/left/gold");
		_GoldAnim = infoObject.GetComponent<Animator>();
		_ObjectGold = infoObject.GetComponent<UIObjectButton>();
		_ObjectGold.SetCallBack(OnGold);

		infoObject = GameObject.Find("info/left/chips/chips_bar/text");
		_Chips = infoObject.GetComponent<TMPro.TextMeshPro>();
		
		infoObject = GameObject.Find("info/left/gold/gold_bar/text");
		_Gold = infoObject.GetComponent<TMPro.TextMeshPro>();
		
		infoObject = GameObject.Find("info/left/energy/energy_bar/text");
		_Energy = infoObject.GetComponent<TMPro.TextMeshPro>();

		UpdateInfoValue();
	}
	
	public void HideShopButton()
	{
		_ShopButton.Hide(false);
	}

	public void HideHeartButton()
	{
		_ObjectEnergy.Hide(false);
	}

	/// <summary>
	/// Sets the global flag as well as the visual. _TreasureEffect is never assigned in this class,
	/// so without it only the flag is set.
	/// </summary>
	public void TreasureReady(bool set)
	{
		Game.GetInstance().treasureEnabled = set;
		if (_TreasureEffect == null)
			return;
	
		if (set)
			_TreasureEffect.DoReset();
		else
			_TreasureEffect.DoVisualSelect();
	}

	/// <summary>
	/// Shows the reward in a message box and plays the bonus sound at the main camera.
	/// </summary>
	public void DoTreasureBonusReward(int reward)
	{
		Game.GetInstance().ShowUIMessageBox(OnMessageBoxCallback,
			string.Format("คุณได้รับรางวัล {0} คุกกี้", reward), _Logo, new string[] { "โอเค", null } ); 

		SoundManager.PlayAudioClip(SoundManager.SFXType.GET_BONUS, Camera.main.transform.position, 1.0f);
	}
	
	public void OnMessageBoxCallback(UIMessageBox box, int button)
	{
		box.Clear();		
	}
	
	public void UpdateInfoValue()
	{
		UpdateCookie(true);
		UpdateGold(true);
		UpdateBonus(true);
	}
	
	/// <summary>
	/// With no_visual the formatted number is written directly; otherwise the plain digits go to
	/// the TextMeshTrans2 on the same object. UpdateGold and UpdateBonus follow the same pattern,
	/// the energy text showing data.bonus.
	/// </summary>
	public void UpdateCookie(bool no_visual)
	{
		User user = Game.GetInstance().GetUser();
		if (user != null)
		{
			User.UserData data = Helper.GetUserData(user);
			
			if (_Chips != null)
			{
				if (no_visual)
				{
					_Chips.text = Helper.Number(data.chip);
				}
				else
				{
					
					TextMeshTrans2 textTrans = _Chips.GetComponent<TextMeshTrans2>();
					
					textTrans.text = data.chip.ToString();

				}
			}
		}
	}

	/// <summary>
	/// state is meant to be an ANIM_CHIP value cast to int.
	/// </summary>
	public void UpdateCookieAnim(int state)
	{
		if (_ChipsAnim != null)
		{
			_ChipsAnim.SetInteger("play", state);
			_ChipsAnim.Play(0);
		}
	}
	
	public void UpdateGold(bool no_visual)
	{
		User user = Game.GetInstance().GetUser();
		if (user != null)
		{
			User.UserData data = Helper.GetUserData(user);
			
			if (_Gold != null)
			{
				if (no_visual)
				{
					_Gold.text = Helper.Number(data.gold);
				}
				else
				{
					
					TextMeshTrans2 textTrans = _Gold.GetComponent<TextMeshTrans2>();
					
					textTrans.text = data.gold.ToString();
					
				}
			}
		}
	}

	public void UpdateGoldAnim(int state)
	{
		if (_GoldAnim != null)
		{
			_GoldAnim.SetInteger("play", state);
			_GoldAnim.Play(0);
		}
	}
	
	public void UpdateBonus(bool no_visual)
	{
		User user = Game.GetInstance().GetUser();
		if (user != null)
		{
			User.UserData data = Helper.GetUserData(user);
			
			if (_Energy != null)
			{
				if (no_visual)
				{
					_Energy.text = Helper.Number(data.bonus);
				}
				else
				{
					
					TextMeshTrans2 textTrans = _Energy.GetComponent<TextMeshTrans2>();
					
					textTrans.text = data.bonus.ToString();
					
				}
			}
		}
	}

	public void UpdateBonusAnim(int state)
	{
		if (_EnergyAnim != null)
		{
			_EnergyAnim.SetInteger("play", state);
			_EnergyAnim.Play(0);
		}
	}
	
	/// <summary>
	/// Counts down only in the "Play" scene with a room, a user in our seat and a PLAYING state.
	/// Example: 1.0 with 0.3 s frames goes 0.7, 0.4, 0.1, -0.2, then is set to 0.
	/// </summary>
	void Update()
	{
		if (SceneManager.GetActiveScene().name == "Play")
		{
			Room room = Game.GetInstance().GetRoom();

			if (room != null)
			{
				int seat = room.MySeat;
				User user = room.GetSeatUser(seat);
				ControlPlay ctrl = Camera.main.GetComponent<ControlPlay>();

				if (user != null && ctrl.gameState == ControlPlay.GameStateType.PLAYING)
				{
					if (Game.GetInstance().treasureBonusTime > 0.0f)
					{
						Game.GetInstance().treasureBonusTime -= Time.deltaTime;
					}
					else
					{
						Game.GetInstance().treasureBonusTime = 0.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// treasureEnabled is cleared whenever a remote exists, even if no packet is returned.
	/// </summary>
	private void OnTreasure(params object[] args)     // Treasure Button
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			Packet packet = remote.GetPacket();
			if (packet != null)
			{
				packet.SendTreasureBonusSelect();
			}
			
			Game.GetInstance().treasureEnabled = false;
		}
	}
	
	public void OnChips(params object[] args) // Add Chips Button
	{
		OpenShop(2, 2);
	}
	
	private void OnEnergy(params object[] args)     // Heart Button
	{
		OpenShop(-1,-1);
	}
	
	private void OnGold(params object[] args)      // Add Gold Button
	{
		OpenShop(2, 1);
	}
	
	private void OnInventory(params object[] args)  // Inventory Button
	{
		ResManage.ui_inventory.Open();
	}
	
	private void OnShop(params object[] args)       // Shop Button
	{
		OpenShop(-1, -1);
	}
	
	/// <summary>
	/// The shop opens at once without waiting for the data request; the type is set before the tab.
	/// </summary>
	private void OpenShop(int tab, int type)
	{
		if (Game.shopData == null)
		{
			if (GameNetwork.GetInstance().GetRemote() != null)			{	GameNetwork.GetInstance().GetRemote().GetPacket().SendShopOpen();			}
		}
		
		ResManage.ui_shop.ChangeSaveType(type);
		ResManage.ui_shop.ChangeSaveTab(tab);
		ResManage.ui_shop.Open();
	}
	
	private void OnSetting(params object[] args)    // Setting Button
	{		
		ResManage.ui_setting.Open();
	}
	
	private void OnHelp(params object[] args)       // Help Button
	{
		ResManage.ui_tutorial.Open();
	}
}
