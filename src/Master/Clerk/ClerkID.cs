namespace Master.Clerk
{
	/// <summary>
	/// Id of a clerk (clerk/list.json clerk_id); GM and 宇宙人 are the tutorial's speakers.
	/// </summary>
	public enum ClerkID
	{
		Unknown	= 0,
		ミュウ	= 1,
		GM		= 2,
		宇宙人	= 3,
	}
}
