namespace Game
{
	/// <summary>
	/// Link index the e-mail registration step of the tutorial goes on by.
	/// </summary>
	public enum TutorialEntryMailTransitionType
	{
		GoNext = 0,
	}
}
