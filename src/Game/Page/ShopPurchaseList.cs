namespace Game.Page
{
	/// <summary>
	/// ショップの購入確認.
	/// The purchase list's keys: whether the shop sells avatar parts, the ids chosen, and the shop page they come from.
	/// </summary>
	public class ShopPurchaseList
	{
		public static string KEY_SHOP_TYPE = "ShopType";
		public static string KEY_SELECT_LIST = "SelectList";
		public static string KEY_SELECT_LIST_DATA = "SelectListData";
	}
}
