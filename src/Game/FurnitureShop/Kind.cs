namespace Game.FurnitureShop
{
	/// <summary>
	/// 家具の種類 (サブカテゴリの unity_category_id). 値はアセットのフォルダの番号 (1_room, 3_house ...).
	/// </summary>
	public enum Kind
	{
		Room	= 1,
		Wall	= 2,
		House	= 3,
		Deco	= 4,
		Frame	= 5,
		Pet		= 6,
	}
}
