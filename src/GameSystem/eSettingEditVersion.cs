namespace GameSystem
{
	/// <summary>
	/// デバッグボタンを残す m_EditVersion の値 (開発版).
	/// </summary>
	public enum eSettingEditVersion
	{
		UserDebug = 2,
	}
}
