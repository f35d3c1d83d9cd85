namespace GameSystem
{
	/// <summary>
	/// Build value of GameSystemStatic.m_EditVersion that keeps the debug window's button: the development build, neither release nor beta.
	/// </summary>
	public enum eSettingEditVersion
	{
		UserDebug = 2,
	}
}
