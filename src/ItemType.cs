/// <summary>
/// 配布物の種類 (フォームの item_type).
/// </summary>
public enum ItemType
{
	Avatar	= 1,
	Room	= 2,
	Consume	= 3,
	Coin	= 4,
	Exp		= 5,
}
