/*
 * Numbered tutorial progress steps, 1 through 7, with 999 marking the end of the my-page message.
 */
namespace Game
{
	/// <summary>
	/// チュートリアルの進行 (ユーザーフラグ100).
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
