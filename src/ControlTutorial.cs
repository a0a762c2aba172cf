using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a static tutorial finger hint, keeping at most one "Tutorial/finger" instance in _Object
/// at depth -900. The finger sits either at the fixed spot for a State or at a given card position.
/// The _Allow flag is loaded by init from the "tutorial" preference, where 0 means on, and it gates
/// every call. helpSuggest picks the target from the suggested play and hands it to show, which
/// keeps the existing finger when its state and position have not changed.
/// </summary>
public class ControlTutorial
{
	public enum State
	{
		SELECT_CARD,
		CLICK_PASS,
		CLICK_PLAY,
		CLICK_SUGGEST,
		MAX
	}
	
	/// <summary>
	/// Indexed by (int)State, with one entry for each state below MAX.
	/// </summary>
	private static Vector2[] _Possition =
	{
		new Vector2(-3.25f, -2.95f),
		new Vector2(-1f, -1.6f),
		new Vector2(1f, -1.6f),
		new Vector2(0.3f, -1.6f)
	};
	
	private static float _Depth = -900f;
	private static string _Path = "Tutorial/finger";
	private static bool _Allow = false;
	
	private static GameObject _Object = null;
	
	public static void init()
	{
		_Allow = GetEnabled();
	}
	
	public static bool GetEnabled()
	{
		return PlayerPrefs.GetInt("tutorial", 0) == 0;
	}
	
	public static void SetEnabled(bool set)
	{
		// clear runs before _Allow turns false, because clear does nothing once _Allow is false.
		if (!set) clear();
		
		_Allow = set;
		if (set)
		{
			UIPlay ui = Camera.main.GetComponent<UIPlay>();
			if (ui != null)
			{
				ui.UpdateConsoleState();
			}
		}
		
		PlayerPrefs.SetInt("tutorial", set == false ? 1 : 0);
	}
	
	public static void clear()
	{
		if (!_Allow) return;
		
		if (_Object != null)
		{
			GameObject.DestroyImmediate(_Object);
		}
	}
	
	public static void end()
	{
		if (!_Allow) return;
		
		// Only a "release" build disables the tutorial here, and only on the first end, tracked by
		// the "first_tutorial" preference.
		if (LoginController._Version != null && LoginController._Version == "release")
		{
			if (PlayerPrefs.GetInt("first_tutorial", 0) == 0)
			{
				PlayerPrefs.SetInt("first_tutorial", 1);
				SetEnabled(false);
			}
		}
	}
	
	public static void helpSuggest(Dictionary<int, CardObjectBehaviour> hand, List<int> table, List<CardObjectBehaviour> select)
	{
		if (!_Allow) return;
		if (hand == null) return;
		
		List<CardObjectBehaviour> cards = Card.GetSuggestCard(hand, table);
		// With no suggested cards, the finger points at the pass button, centered horizontally.
		if (cards == null || cards.Count <= 0)
		{
			show(ControlTutorial.State.CLICK_PASS, new Vector2(0f, _Possition[(int)ControlTutorial.State.CLICK_PASS].y));
			return;
		}
		
		CardObjectBehaviour card = null;
		// With a selection, the finger points at the first suggested card not yet selected. If
		// every suggested card is already selected, it points at the first selected card that is
		// not suggested. If the two sets match, card stays null and no hint is shown.
		if (select != null && select.Count > 0)
		{
			// Sorting a copy leaves the caller's select list in its original order.
			List<CardObjectBehaviour> hselect = new List<CardObjectBehaviour>(select);
			Card.sort(ref hselect);
			
			for (int i = 0; i < cards.Count; i++)
			{
				card = cards[i];
				
				for (int j = 0; j < hselect.Count; j++)
				{
					if (card.card_id == hselect[j].card_id)
					{
						card = null;
						break;
					}
				}
				
				if (card != null) break;
			}
			
			if (card == null)
			{
				for (int j = 0; j < hselect.Count; j++)
				{
					card = hselect[j];
					
					for (int i = 0; i < cards.Count; i++)
					{
						if (card.card_id == cards[i].card_id)
						{
							card = null;
							break;
						}
					}
					
					if (card != null) break;
				}
			}
		}
		else
		{
			card = cards[0];
		}
		
		if (card != null)
		{
			Vector3 pos = card.gameObject.transform.localPosition;
			
			// A moving card uses its destination, so the finger lands where the card will settle.
			if (card.moving)
			{
				pos = card.moveEndPosition;
			}
			
			show(ControlTutorial.State.SELECT_CARD, new Vector3(pos.x - 0.25f, pos.y));
		}
	}
	
	public static void show(ControlTutorial.State state)
	{
		show(state, Vector3.zero);
	}
	
	private static void show(ControlTutorial.State state, Vector3 obj_pos)
	{
		if (!_Allow) return;
		if (state < ControlTutorial.State.SELECT_CARD || state >= ControlTutorial.State.MAX) return;
		
		Vector2 pos =  _Possition[(int)state];
		// A zero vector means "use the default spot", so a target exactly at the origin also falls
		// back to _Possition.
		if (obj_pos != Vector3.zero)
		{
			pos = obj_pos;
		}
		
		// For pass and play, x is moved to 0 when the other of the two buttons is inactive.
		if (state == ControlTutorial.State.CLICK_PASS ||
			state == ControlTutorial.State.CLICK_PLAY)
		{
			UIPlay ui = Camera.main.GetComponent<UIPlay>();
			if (ui != null)
			{
				if (state == ControlTutorial.State.CLICK_PASS)
				{
					UIObjectButton bp = ui.GetButtonPlay();
					if (!bp.gameObject.activeSelf)
					{
						pos = new Vector2(0f, pos.y);
					}
				}
				else if (state == ControlTutorial.State.CLICK_PLAY)
				{
					UIObjectButton bp = ui.GetButtonPass();
					if (!bp.gameObject.activeSelf)
					{
						pos = new Vector2(0f, pos.y);
					}
				}
			}
		}
		
		// The same state name and the same x and y mean the finger is already in place, so it is
		// kept. Any change destroys the finger and creates a new one.
		if (_Object != null)
		{
			if (_Object.name == ("tutorial_obj_" + state))
			{
				if (pos.x == _Object.transform.localPosition.x)
				{
					if (pos.y == _Object.transform.localPosition.y)
					{
						return;
					}
				}
			}
			
			GameObject.Destroy(_Object);
		}
		
		_Object = GameObject.Instantiate(Resources.Load(_Path), new Vector3(pos.x, pos.y, _Depth), Quaternion.identity) as GameObject;
		_Object.name = "tutorial_obj_" + state;
	}
}
