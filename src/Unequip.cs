/*
 * Turns a click on an equipment slot into an unequip action chosen by the clicked object's name:
 * top 0, down 1, left 2, right 3, frame 5. In normal mode it sends an unequip request for that
 * slot; with _IsFake it blanks the local player's fake equipment entry and broadcasts UpdateGear
 * to "info_data". All does the same across slots.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Unequip : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Preview mode: the change stays in FakeEquipment and no request is sent.
	/// </summary>
	public bool _IsFake;

	public void OnPointerClick(PointerEventData eventData) //required for IPointerClickHandler
	{
		OnMouseDown();
	}

	protected void OnMouseDown()
	{
		Game game = Game.GetInstance();

		// Without a remote nothing happens, even in fake mode, which sends nothing.
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote == null)
		{
			return;
		}

		if (!_IsFake)
		{
			if (gameObject.name.Equals("top"))
			{
				remote.GetPacket().SendUnequipItem(0);
			}
			else if (gameObject.name.Equals("down"))
			{
				remote.GetPacket().SendUnequipItem(1);
			}
			else if (gameObject.name.Equals("frame"))
			{
				remote.GetPacket().SendUnequipItem(5);
			}
			else if (gameObject.name.Equals("left"))
			{
				remote.GetPacket().SendUnequipItem(2);
			}
			else if (gameObject.name.Equals("right"))
			{
				remote.GetPacket().SendUnequipItem(3);
			}
		}
		else
		{
			if (gameObject.name.Equals("top"))
			{
				RemoveFake(0);
			}
			else if (gameObject.name.Equals("down"))
			{
				RemoveFake(1);
			}
			else if (gameObject.name.Equals("frame"))
			{
				RemoveFake(5);
			}
			else if (gameObject.name.Equals("left"))
			{
				RemoveFake(2);
			}
			else if (gameObject.name.Equals("right"))
			{
				RemoveFake(3);
			}

			// This broadcast runs even when the name matched no slot; receivers are optional, and
			// it is skipped when "info_data" or the local user is missing.
			GameObject go = GameObject.Find("info_data");
			if (go != null)
			{
				User user = Game.Instance.GetUser();
				if (user != null)
				{
					go.BroadcastMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public static void All(bool fake)
	{
		Game game = Game.GetInstance();

		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote == null)
		{
			return;
		}

		// Real mode sends one request for each slot that OnMouseDown unequips (top 0, down 1,
		// left 2, right 3, frame 5); fake mode clears preview slots 0 to 6.
		for (int i = 0; i < 7; i++)
		{
			if (!fake)
			{
				if (i <= 3 || i == 5)
				{
					remote.GetPacket().SendUnequipItem(i);
				}
			}
			else
			{
				RemoveFake(i);
			}
		}

		if (fake)
		{
			GameObject go = GameObject.Find("info_data");
			if (go != null)
			{
				User user = Game.Instance.GetUser();
				if (user != null)
				{
					go.BroadcastMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	private static void RemoveFake(int index)
	{
		User user = Game.Instance.GetUser();
		if (user == null)
		{
			return;
		}

		// A fresh ItemData replaces the entry rather than null; index must lie within
		// FakeEquipment, and All passes 0 to 6.
		user.FakeEquipment[index] = new ItemData();
	}
}
