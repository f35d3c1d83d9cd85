namespace GameSystem
{
	/// <summary>
	/// Values shared with the server.
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// Result status of an API call.
		/// </summary>
		public enum ReturnValue
		{
			SUCCESS = 0,
		}
	}
}
