/// <summary>
/// Kind of a thing the server hands out (item_type): its value is sent as the form field "item_type".
/// </summary>
public enum ItemType
{
	Avatar	= 1,
	Room	= 2,
	Consume	= 3,
	Coin	= 4,
	Exp		= 5,
}
