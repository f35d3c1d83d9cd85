/*
 * String helpers: counting one character, and testing whether a string is null, empty, or only
 * half-width spaces, full-width spaces and null characters.
 */
using System;

public static class StringExtensions
{
	/// <summary>
	/// 入力された文字の数を数える
	/// </summary>
	public static int CountChar(this string s, char c)
	{
		// Counts by removing every c and comparing lengths: "a,b,c" with ',' gives 5 - 3 = 2.
		return s.Length - s.Replace(c.ToString(), string.Empty).Length;
	}

	/// <summary>
	/// 渡された文字列がnullか空白文字な場合Trueを返す。
	/// 汎用性はなく、半角と全角とnullしか判定できない。
	/// </summary>
	public static bool IsNullorSpace(this string instr)
	{
		bool ret = string.IsNullOrEmpty(instr);
		if (!ret)
		{
			var info = new System.Globalization.StringInfo(instr);
			// Counts text elements, so a surrogate pair or combining sequence counts once here and
			// can never match the per-character space counts.
			int worldCount = info.LengthInTextElements;
			int spaceCount = instr.CountChar(' ');
			int zenspaceCount = instr.CountChar('　');
			int nullCount = instr.CountChar('\0');
			if(worldCount == spaceCount + zenspaceCount + nullCount)
			{
				ret = true;
			}
		}
		return ret;
	}
}
