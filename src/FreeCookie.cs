/*
 * Runs a chain of two-button dialogs that offer the player ways to get more chips. CallFreeCookie
 * stores four flags and sets _state to NEXT, then starts at ShowShop when end_game is 0. Each step
 * shows its dialog only when its flag is 1; otherwise it falls through to the next step, in the
 * order ShowShop, ShowFriend, ShowVideo, then SuggestEnterRoom when bankrupt is not 1. Declining a
 * dialog also moves on, while accepting calls Clear, which sets _state to NONE and so stops every
 * later step from showing anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeCookie
{
	private int shop;
	private int friend;
	private int bankrupt;
	/// <summary>
	/// When this is nonzero, CallFreeCookie stores the flags without showing a dialog, so the
	/// caller has to start the chain itself.
	/// </summary>
	public int end_game;

	/// <summary>
	/// NONE blocks every dialog step; only CallFreeCookie sets NEXT, and Clear resets it.
	/// </summary>
	public FreeCookieState _state = FreeCookieState.NONE;
	
	/// <summary>
	/// Each flag is compared with 1 by its step; any other value skips that step.
	/// </summary>
	public void CallFreeCookie(int s,int f,int b, int e)
	{
		shop = s;
		friend = f;
		bankrupt = b;
		end_game = e;
		_state = FreeCookieState.NEXT;

		if(end_game == 0)
			ShowShop();
	}
	
	public void ShowVideo()
	{
		if(bankrupt == 1)
		{
			if(_state != FreeCookieState.NONE)
			{
				Game.GetInstance().DoDialogMessage("คุณไม่สามารถเล่นได้แล้ว ดูวีดีโอเพื่อรับคุกกี้เพิ่ม?",new string[]{"ดู","ไม่ดู"},
				                               delegate (UIMessageBox box, int button) {
													// Either button ends the chain here; only button 0
													// looks up the ads object and shows an interstitial.
													Clear();
													box.Clear();
												
													if(button == 0)
													{
														GameObject ads = GameObject.Find("PRITAZA_ADS");
														ads.GetComponent<InterstitialController>().ShowInterstitialAds();
													}
				});
			}
		}
		else
		{
			SuggestEnterRoom ();
		}
	}

	void SuggestEnterRoom()
	{
		if(_state != FreeCookieState.NONE)
		{
			List<int> gameCost = Game.Instance.gameCost;
			if(gameCost != null  && gameCost.Count > 0)
			{
				User user = Game.Instance.GetUser ();
				// The offer needs at least four times the first game cost; for example, a cost of
				// 100 needs 400 chips. Otherwise nothing is shown and _state stays NEXT.
				if(user != null && user.Data.chip >= gameCost[0]*4)
				{
					Game.GetInstance().DoDialogMessage("คุณไม่สามารถเล่นในระดับปัจจุบันได้\nระบบจะหาห้องที่สามารถเล่นได้?",new string[]{"ต้องการ","ไม่ต้องการ"},
				                               delegate (UIMessageBox box, int button) {
						Clear();
						box.Clear();
						
						if(button == 0)
						{
							Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
							packet.SendRoomQuickJoin();
						}
					});
				}
			}
		}
	}

	public void ShowFriend()
	{
		if(friend == 1)
		{
			if(_state != FreeCookieState.NONE)
			{
				Game.GetInstance().DoDialogMessage("ต้องการชวนเพื่อนเพื่อรับคุกกี้ฟรี?",new string[]{"ตกลง","ยกเลิก"},
				                               delegate (UIMessageBox box, int button) {
													// Clear runs only on accept, so after a decline
													// _state is still NEXT and ShowVideo can show its
													// own dialog.
													box.Clear();
																
													if(button == 0)
													{
														Clear();
														ResManage.CloseAllUI();
														ResManage.ui_friend.Open();
													}
													else
													{
														ShowVideo();
													}
				});
			}
		}
		else
		{
			ShowVideo();
		}
	}

	public void ShowShop()
	{
		if(shop == 1)
		{
			if(_state != FreeCookieState.NONE)
			{
				Game.GetInstance().DoDialogMessage("เงินไม่พอ ต้องการเติมเงิน?",new string[]{"ตกลง","ยกเลิก"},
				                               delegate (UIMessageBox box, int button) {
						// The box is cleared on both buttons; on decline the state is kept so
						// ShowFriend can continue the chain.
						box.Clear();
						
						if(button == 0)
						{
							Clear();
							ResManage.CloseAllUI();
							Camera.main.GetComponent<UIInfo>().OnChips(null);
						}
						else
						{
							ShowFriend();
						}
				});
			}
		}else
		{
			ShowFriend();
		}
	}
	
	public void Clear()
	{
		_state = FreeCookieState.NONE;
		shop = 0;
		friend = 0;
		bankrupt = 0;
		end_game = 0;
	}
	
	public enum FreeCookieState
	{
		NONE,
		NEXT,
	}
}
