namespace GameSystem
{
	/// <summary>
	/// Build the app is made for; picks the server hosts. Other values are the development build.
	/// </summary>
	public enum eReleaseMode
	{
		RELEASE_VERSION	= 0,
		BETA_VERSION	= 1,
	}
}
