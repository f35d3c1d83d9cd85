using GameSystem.UI;

namespace Game.Page
{
	/// <summary>
	/// 足跡リストのコンテンツフィラー.
	/// </summary>
	public class VisitersListContentFiller : ListContentFiller<VisitersListItem, FootstampData.Footstamp>
	{
	}
}
