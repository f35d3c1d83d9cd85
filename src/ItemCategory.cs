/// <summary>
/// Category of a consumable item in the item master (item/getmast.json category).
/// </summary>
public enum ItemCategory
{
	None	= 0,
	Word	= 1,
	Gacha	= 2,
	Stamina	= 3,
	Pet		= 4,
}
