using UnityEngine;

namespace Game
{
	/// <summary>
	/// ジェムの店だけガシャ画面の表示に入ってしまう為
	/// 処理をする中継ページを入れる.
	/// </summary>
	public class RelayShop : Game.Page.PageBehaviour
	{
		void Awake()
		{
			base.Awake();
			// The touch mask is released before the jump to ShopList.
			global::GameSystem.GameManager.Instance.TouchMask(false);
		}

		// Use this for initialization.
		void Start ()
		{
			GotoNext("ShopList");
		}
	}
}
