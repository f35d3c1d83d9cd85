namespace Game.Menu
{
	/// <summary>
	/// Page opened from a profile's menu; the name is the scene name.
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
