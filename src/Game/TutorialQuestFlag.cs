/*
 * One bit per finished tutorial quest, bits 0 to 13, combined with bitwise OR; None means none are
 * finished.
 */
namespace Game
{
	/// <summary>
	/// 終えたチュートリアルクエスト (ビット、ユーザーフラグ101).
	/// </summary>
	[System.Flags]
	public enum TutorialQuestFlag
	{
		None		= 0,
		Town		= 1 << 0,
		TownBox		= 1 << 1,
		GachaStart	= 1 << 2,
		GachaList	= 1 << 3,
		GachaInfo	= 1 << 4,
		Gacha		= 1 << 5,
		GachaResult	= 1 << 6,
		VisitStart	= 1 << 7,
		Visit		= 1 << 8,
		Pet			= 1 << 9,
		Diary		= 1 << 10,
		Friend		= 1 << 11,
		Rabbie		= 1 << 12,
		Fortune		= 1 << 13,
	}
}
