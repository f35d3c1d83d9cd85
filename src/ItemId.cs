/// <summary>
/// Id of a consumable item in the item master (item/getmast.json item_id).
/// </summary>
public enum ItemId
{
	WordTicket		= 1,
	GachaTicket		= 15,
	GachaTicket2	= 16,
}
