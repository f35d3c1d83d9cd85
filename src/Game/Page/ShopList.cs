/*
 * The shop's top page: each button stores in DontDestroyClass which shop or coin kind to use, then
 * moves on with GotoNext. When this page hides after being opened from a RelayShop page, it sends
 * that relay page back as well, so the user ends up where they were before the relay.
 */
namespace Game.Page
{
	using GameSystem;

	/// <summary>
	/// 「ショップ」の先頭ページ.
	/// </summary>
	public class ShopList : PageBehaviour
	{
		/// <summary>
		/// きせかえ・おへやから呼ばれた (ショップが見る).
		/// </summary>
		public static string KEY_COORDEROOMCALL = "CoordeRoomCall";

		private void Awake()
		{
			base.Awake();
			GameManager.Instance.TouchMask(false);
		}

		/// <summary>
		/// 中継ページ (RelayShop) から開いたときは、中継ページを開いたページまで戻る.
		/// </summary>
		protected override void HideComplete()
		{
			base.HideComplete();
			// Looks at the page this one was opened from; only when that page is a RelayShop is it
			// sent back too.
			if (scene.oldScene.sceneBehaviour is RelayShop)
			{
				scene.oldScene.sceneBehaviour.GotoBack();
			}
		}

		// ガチャボタン
		public void OnClickGachaButton()
		{
			GotoNext("Gacha");
		}

		// きせかえショップボタン
		public void OnClickAvatarShopButton()
		{
			DontDestroyClass.ParamTable(this, ShopItemSelectionViewModel.KEY_SHOP_TYPE, ShopItemSelectionViewModel.Type.Avatar);
			GotoNext("AvatarAndFurnitureShop");
		}

		// かぐショップボタン
		public void OnClickFurnitureShopButton()
		{
			DontDestroyClass.ParamTable(this, ShopItemSelectionViewModel.KEY_SHOP_TYPE, ShopItemSelectionViewModel.Type.Furniture);
			GotoNext("AvatarAndFurnitureShop");
		}

		// アポロコイン購入ボタン
		public void OnClickCoinButton()
		{
			DontDestroyClass.ParamTable(this, ShopCoin.SHOP_COIN_TYPE, ShopCoin.eShopCoinType.eShopCoinApplo);
			GotoNext("ShopCoin");
		}

		// ガチャチケット購入ボタン
		public void OnClickGachaTicketButton()
		{
			DontDestroyClass.ParamTable(this, ShopCoin.SHOP_COIN_TYPE, ShopCoin.eShopCoinType.eShopGachaTicket);
			GotoNext("ShopCoin");
		}
	}
}
