/*
 * Defines the shop's nested data and view types, with no behaviour of its own. ShopData holds an
 * item's stock, timing, prices in gold, cookie and bath, flags and limits. ShopInfo holds
 * display-ready values such as price and sale strings, sprites, tab position, purchase limits and
 * first-purchase state. ShopObject and DetailObject hold references to the TextMeshPro,
 * SpriteRenderer and StrikeControl components that show a shop entry and its detail view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Shop
{
	/// <summary>
	/// COOKIE is set to 0 and the rest follow, so GOLD is 1, BATH is 2 and MAX is 3, the count of
	/// real sell types.
	/// </summary>
	public enum SellType
	{
		COOKIE = 0,
		GOLD,
		BATH,
		MAX
	}
	
	public class ShopData {
		public int _ItemID;
		public int _Quantity;
		public int _Time;
		public int _Gold;
		public int _Cookie;
		public int _Bath;
		public int _Fake;
		public bool _Lock;
		public bool _Recommend;
		public bool _New;
		public int _Limit;
		public int _LvReq;

		/// <summary>
		/// Starts null, so any code reading it must handle an entry that was never assigned.
		/// </summary>
		public ItemEntry _ItemEntry = null;
	}
	
	public class ShopInfo {
		public int _ID;
		public string _Name;
		public Sprite _SellType;
		public int _Price;
		public string _PriceStr;
		public int _Quantity;
		public float _Time;
		public string _Desc;
		public int _Tab;
		public int _Index;
		public bool _IsShopGold;
		public int _Sale;
		public string _SaleStr;
		public Sprite _Lock;
		public int _LvReq;
		public bool _IsNew;
		public bool _IsRecommend;
		public bool _AlreadyBuy;
		public int _LimitMax;
		public int _LimitRemain;
		public string _TypeString;
		public int _SellTypeInt;
		public bool _Firstx2;

		/// <summary>
		/// Also starts null, as _ItemEntry does in ShopData.
		/// </summary>
		public ItemEntry _En = null;
	}

    public class ShopObject {
        public TextMeshPro _Name;
        public SpriteRenderer _Image;
        public SpriteRenderer _Lock;
        public SpriteRenderer _SellType;
        public TextMeshPro _Price;
        public TextMeshPro _Sale;
		public StrikeControl _Strike;
    }

    public class DetailObject {
        public TextMeshPro _Name;
        public SpriteRenderer _SellType;
        public TextMeshPro _Price;
        public TextMeshPro _Sale;
		public StrikeControl _Strike;
        public TextMeshPro _Desc;
        public TextMeshPro _LvReq;
    }
}
