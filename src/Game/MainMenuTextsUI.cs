namespace Game
{
	/// <summary>
	/// メインメニューのテキストID (Texts.Category.MainMenu, Texts.Family.UI).
	/// </summary>
	public enum MainMenuTextsUI
	{
		GachaTicket_Today	= 0,
		GachaTicket_Normal	= 2,
		GachaTicket_Expired	= 3,
	}
}
