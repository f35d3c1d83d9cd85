using System;

using GameSystem.Pattern;
using Game.Room;
using Master.Items;

namespace Proto.AvatarShop
{
	/// <summary>
	/// アバターの購入要求のデータ取得用Apiオブジェクト
	/// </summary>
	[Serializable]
	public class AvatarShopBuyData : ErrorCode
	{
		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;

		/// <summary>
		/// AvatarShopBuyAPIで返却されるデータオブジェクト
		/// </summary>
		[Serializable]
		public struct Data
		{
			/// <summary>
			/// 自身が持つ所持Coin
			/// </summary>
			public int coin;
			/// <summary>
			/// 購入して返ってきたIDとアバターのID
			/// </summary>
			public CommonData.BuyIDs[] idlist;
		}
	}
}
