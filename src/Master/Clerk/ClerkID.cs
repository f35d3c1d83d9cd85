namespace Master.Clerk
{
	/// <summary>
	/// 店員のID (clerk/list.json の clerk_id). GMと宇宙人はチュートリアルの話し手.
	/// </summary>
	public enum ClerkID
	{
		Unknown	= 0,
		ミュウ	= 1,
		GM		= 2,
		宇宙人	= 3,
	}
}
