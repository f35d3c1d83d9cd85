namespace Game
{
	/// <summary>
	/// チュートリアルの着せ替えの遷移先.
	/// </summary>
	public enum TutorialCoordeTransitionType
	{
		GoNext = 0,
		GoPrev = 1,
	}
}
