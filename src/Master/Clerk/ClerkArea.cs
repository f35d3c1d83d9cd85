namespace Master.Clerk
{
	/// <summary>
	/// Place a clerk stands in (clerk/list.json clerk_area_id).
	/// </summary>
	public enum ClerkArea
	{
		Town			= 1,
		Mixer			= 2,
		Quest_Friend	= 3,
	}
}
