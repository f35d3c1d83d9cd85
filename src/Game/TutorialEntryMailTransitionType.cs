namespace Game
{
	/// <summary>
	/// チュートリアルのメール登録の遷移先.
	/// </summary>
	public enum TutorialEntryMailTransitionType
	{
		GoNext = 0,
	}
}
