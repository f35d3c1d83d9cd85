namespace Game
{
	/// <summary>
	/// Capture area of ScreenCaputureCamera2 in the tutorial (0 = the whole body).
	/// </summary>
	public enum TutorialFilterTargetType
	{
		Player = 0,
	}
}
