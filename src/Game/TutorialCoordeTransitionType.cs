namespace Game
{
	/// <summary>
	/// Link index the outfit choice step of the tutorial goes on or back by.
	/// </summary>
	public enum TutorialCoordeTransitionType
	{
		GoNext = 0,
		GoPrev = 1,
	}
}
