namespace GameSystem
{
	/// <summary>
	/// アプリのビルド (サーバーの切り替え). それ以外は開発版.
	/// </summary>
	public enum eReleaseMode
	{
		RELEASE_VERSION	= 0,
		BETA_VERSION	= 1,
	}
}
