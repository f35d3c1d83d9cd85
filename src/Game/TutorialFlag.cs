namespace Game
{
	/// <summary>
	/// Progress of the main tutorial, kept on the server as user flag 100; steps are compared in order.
	/// </summary>
	public enum TutorialFlag
	{
		Pet					= 1,
		PetBonus			= 2,
		PetBonusEnd			= 3,
		TalkStart			= 4,
		Talk				= 5,
		TalkRegist			= 6,
		Timeline			= 7,
		MyPageMessageEnd	= 999,
	}
}
