using System;
using GameSystem.NetWork;

namespace Proto.User
{
	/// <summary>
	/// Coorde着せ替え状態から脱したらAPIにリクエストする
	/// </summary>
	[Serializable]
	public class RemveAvatorSlot : ErrorCode
	{
		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;

		/// <summary>
		/// The response carries only a status value under data.
		/// </summary>
		[Serializable]
		public struct Data
		{
			/// <summary>
			/// ユーザーの情報
			/// </summary>
			public int status;
		}
	}
}
