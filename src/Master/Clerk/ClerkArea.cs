namespace Master.Clerk
{
	/// <summary>
	/// 店員のいる場所 (clerk/list.json の clerk_area_id).
	/// </summary>
	public enum ClerkArea
	{
		Town			= 1,
		Mixer			= 2,
		Quest_Friend	= 3,
	}
}
