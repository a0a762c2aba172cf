using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Sets this object's icon from the user's equipment list, choosing the slot by object name: "top"
/// uses index 0, "down" index 1 and "frame" index 5. A SpriteRenderer is used when present,
/// otherwise a UI Image. Any other name leaves the sprite unchanged.
/// </summary>
public class EquipIcon : MonoBehaviour 
{
	public EquipIcon() {}

	protected void UpdateIconEquip()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote == null)
		{
			return;
		}
		Game game = Game.GetInstance();
		User user = game.GetUser();
		if (user == null)
		{
			return;
		}
		
		// The list must hold at least six entries for "frame", or the index throws.
		List<ItemData> equipment = user.Equipment;
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer != null)
		{
			if (name.Equals("top"))
			{
				renderer.sprite = ItemsDB.GetIcon(equipment[0].item_id, renderer);
			}
			else if (name.Equals("down"))
			{
				renderer.sprite = ItemsDB.GetIcon(equipment[1].item_id, renderer);
			}
			else if (name.Equals("frame"))
			{
				renderer.sprite = ItemsDB.GetIcon(equipment[5].item_id, renderer);
			}
		}
		else
		{
			Image image = GetComponent<Image>();
			if (name.Equals("top"))
			{
				image.sprite = ItemsDB.GetIcon(equipment[0].item_id, image);
			}
			else if (name.Equals("down"))
			{
				image.sprite = ItemsDB.GetIcon(equipment[1].item_id, image);
			}
			else if (name.Equals("frame"))
			{
				image.sprite = ItemsDB.GetIcon(equipment[5].item_id, image);
			}
			
			// The Image is hidden when no icon sprite results, and shown otherwise.
			if (image.sprite != null)
			{
				image.enabled = true;
			}
			else
			{
				image.enabled = false;
			}
		}
	}
}
