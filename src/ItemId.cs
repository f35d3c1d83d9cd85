/// <summary>
/// 消費アイテムのID (item/getmast.json の item_id).
/// </summary>
public enum ItemId
{
	WordTicket		= 1,
	GachaTicket		= 15,
	GachaTicket2	= 16,
}
