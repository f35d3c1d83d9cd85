/*
 * Entry page of the item section. It plays the looping UserEdit music when it begins, and its
 * buttons open the ItemList, Coorde, Room and ConsumptionItemList pages. On Hide it goes back only
 * while m_Lock is false.
 */
namespace Game.Page
{
	using GameSystem;
	using GameSystem.UI;

	/// <summary>
	/// 「道具」の先頭ページ
	/// </summary>
	public class ItemTop : PageBehaviour
	{
		private void Awake()
		{
			base.Awake();
			GameManager.Instance.TouchMask(false);
		}

		public override void OnStateBegin()
		{
			base.OnStateBegin();

			Audios.PlayBgm(Audios.Bgm.UserEdit, loop:true);
		}

		protected override void Hide()
		{
			if (!m_Lock)
			{
				GotoBack();
			}
		}

		// 一覧に行くボタン
		public void OnClickTopButton()
		{
			GotoNext("ItemList");
		}

		// 着せ替え設定ボタン
		public void OnClickCoordeButton()
		{
			GotoNext("Coorde");
		}

		// 部屋設定ボタン
		public void OnClickRoomButton()
		{
			GotoNext("Room");
		}

		// アイテム使用セレクトボタン
		public void OnClickItemButton()
		{
			GotoNext("ConsumptionItemList");
		}
	}
}
