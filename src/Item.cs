/*
 * Holds one inventory row's display fields, catalog entry and owned item data.
 */
using UnityEngine;

public class Item
{
	public class ItemInfo
	{
		public int _ID;
		public string _Name;
		public string _Desc;
		public int _Quantity;
		public string _TypeString;
		
		public ItemEntry _En;
		public ItemData _Item;
	}
}
