/// <summary>
/// 消費アイテムのカテゴリ (item/getmast.json の category).
/// </summary>
public enum ItemCategory
{
	None	= 0,
	Word	= 1,
	Gacha	= 2,
	Stamina	= 3,
	Pet		= 4,
}
