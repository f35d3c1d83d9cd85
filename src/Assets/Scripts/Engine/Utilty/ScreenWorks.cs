/*
 * Fixed reference values: a 640 by 1136 base screen and a UI unit of 100.
 */
namespace CaldeLin
{
	public static class ScreenWorks
	{
		// 基準画面の縦サイズ
		static public float ScreenY
		{
			get { return 1136; }
		}
		// 基準画面の横サイズ
		static public float ScreenX
		{
			get { return 640; }
		}
		// UI用基準値、サイズ
		static public float SpriteUnit
		{
			get { return 100; }
		}
	}
}
