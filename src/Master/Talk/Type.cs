namespace Master.Talk
{
	/// <summary>
	/// トークのメインカテゴリの用途 (talk/getmaincategory.json の talk_type).
	/// </summary>
	public enum Type
	{
		Normal	= 1,
		Cheer	= 2,
	}
}
