namespace Master.Talk
{
	/// <summary>
	/// Use of a talk main category (talk/getmaincategory.json talk_type).
	/// </summary>
	public enum Type
	{
		Normal	= 1,
		Cheer	= 2,
	}
}
