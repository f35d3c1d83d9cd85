namespace Game.Menu
{
	/// <summary>
	/// プロフィールのメニューから開くページ (名前はシーン名).
	/// </summary>
	public enum MenuCategory
	{
		BBS,
		RelayVisit,
		ItemList,
		Favorite,
		Post,
	}
}
