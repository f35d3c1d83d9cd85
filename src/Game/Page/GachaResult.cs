/*
 * Shows what an executed gacha produced, using the draw data held in fields inherited from
 * GachaExecute. Start fills in the tickets and coins spent for the number of draws and sets the
 * discount and rare-up markers. It then builds either the single-result layout or one cloned row
 * per result, loading each icon and rarity overlay. Last, it sets the tutorial flag for having
 * seen a gacha result.
 */
using UnityEngine;
using UnityEngine.UI;

using Proto.Avatar;

using GameSystem.Pattern;
using Game.UI;
using Game.Asset;
using Game.Archive;
using Game.Command;
using Game.Characters;
using Game.Chara;

namespace Game.Page
{
	public class GachaResult : GachaExecute
	{
		// ガチャで使用するチケットの数
		[SerializeField]
		Text m_TicketNum = null;

		// ガチャで使用するコインの数
		[SerializeField]
		Text m_CoinNum = null;

		// 単発のときに表示するガチャで出たアイテム
		[SerializeField]
		GameObject m_Tan = null;

		// 単発へ出たアイテムのアイコン
		[SerializeField]
		RawImage m_TanItemIcon = null;

		// 単発へ出たアイテムの名前
		[SerializeField]
		Text m_TanItemName = null;

		// 連発のときに表示するものオブジェクト
		[SerializeField]
		GameObject m_Ren = null;

		// 連続で出たアイテムを表示させるための親オブジェクト
		[SerializeField]
		Transform m_RenContent = null;

		// 連続で出たアイテムのオブジェクト
		[SerializeField]
		GameObject m_RenItemObj = null;

		[SerializeField]
		GameObject m_Discount = null;

		[SerializeField]
		GameObject m_Rareup = null;

		// 演出用
		[SerializeField]
		Sprite[] m_RareIcons = null;



		void Start()
		{
			// The numeric value of m_Times is the multiplier; for example, 1 ticket with a value
			// of 5 shows "5".
			m_TicketNum.text = string.Format("{0}", m_Info.ticket_num * (byte)m_Times);
			m_CoinNum.text = string.Format("{0}", m_Info.latest_price((byte)m_Times));
			

			// The discount marker appears when the actual price differs from the undiscounted one;
			// for example, a price of 100 with a multiplier of 5 gives 500, so a latest_price of
			// 450 shows it.
			if (m_Info.latest_price((byte)m_Times) != m_Info.price * (byte)m_Times)
				m_Discount.SetActive(true);
			else
				m_Discount.SetActive(false);

			// The rare-up marker is shown for every draw mode except a single draw.
			if (m_Times != Gacha.Times.Tanpatsu)
				m_Rareup.SetActive(true);
			else
				m_Rareup.SetActive(false);



			// 単発の場合
			if(m_Results.Length <= 1)
			{
				// 単発用のオブジェクトを表示
				m_Tan.SetActive(true);
				m_Ren.SetActive(false);

				// 名前を伝達
				m_TanItemName.text = m_Results[0].name;
				
				// アイテム画像を読み込む
				LoadIcon(m_Type, m_TanItemIcon, m_Results[0].id);

				SetRare(m_TanItemIcon, m_Results[0].rare);
			}
			// 連続の場合
			else
			{
				m_Tan.SetActive(false);
				// 配列から一つずつ取り出していく
				m_Ren.SetActive(true);
				foreach(var item in m_Results)
				{
					// クローンを作っていく
					GameObject clone = GameObject.Instantiate(m_RenItemObj, m_RenContent, false);
					// SetRare looks for the rarity overlay Image under this RawImage, so the
					// clone's icon must contain it.
					RawImage renIcon = clone.GetComponentInChildren<RawImage>();

					// 生成したクローンにデータを渡す
					clone.SetActive(true);
					clone.GetComponentInChildren<Text>().text = item.name;

					// アイコンを読み込む
					LoadIcon(m_Type, renIcon, item.id);

					SetRare(renIcon, item.rare);
				}
			}

			// ガチャ結果を見るフラグがまだ立っていない場合はガチャ結果を見るフラグを立てる
			if (SingletonMonoBehaviour<TutorialNavi5>.isInstance && (Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.GachaResult) == 0)
			{
				Singleton<TutorialNaviManager>.Instance.QFlag |= (TutorialQuestFlag.GachaResult);
			}
		}


		/// <summary>
		/// The rarity's integer value indexes m_RareIcons; for example, a rarity of 2 uses
		/// m_RareIcons[2]. A null entry removes the overlay object rather than leaving an empty
		/// sprite.
		/// </summary>
		void SetRare(RawImage image, Rarity rare)
		{
			var black = image.GetComponentInChildren<Image>();
			if (m_RareIcons[(int)rare] != null)
				black.sprite = m_RareIcons[(int)rare];
			else
				Destroy(black.gameObject);
		}


		/// <summary>
		/// アイテムのアイコンを読み込みます。
		/// </summary>
		/// <param name="type">アイテムの種類</param>
		/// <param name="image">イメージ</param>
		/// <param name="id">アイテムID</param>
		void LoadIcon(Gacha.Type type, RawImage image, int id)
		{
			// Gacha types other than Fashion and Interior leave the image unloaded.
			switch (type)
			{
				// アバター
				case Gacha.Type.Fashion:
					Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(image, id);
					break;

				// 家具
				case Gacha.Type.Interior:
					Singleton<IconLoader>.Instance.LoadRoomIcon(image, id);
					break;
			}
		}
	}
}
