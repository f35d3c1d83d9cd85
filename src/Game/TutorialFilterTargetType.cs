namespace Game
{
	/// <summary>
	/// チュートリアルの撮影範囲 (0: 全身).
	/// </summary>
	public enum TutorialFilterTargetType
	{
		Player = 0,
	}
}
