namespace GameSystem
{
	/// <summary>
	/// サーバーと共通の値.
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// APIの結果.
		/// </summary>
		public enum ReturnValue
		{
			SUCCESS = 0,
		}
	}
}
