/*
 * Shows the gacha themes as banner buttons and sends the player to the info page for the one they
 * tap. Start works out the tutorial state and then requests the gacha list. Only a successful list
 * reply triggers the theme request, so m_List is always set before any banner is built. The theme
 * reply is sorted, filtered during the tutorial, and turned into one banner per theme, each named
 * by its theme id. The m_Gacha taken in Awake is passed on when a theme is chosen and is used to
 * leave when the page hides.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GameSystem.Pattern;
using Game.Archive;
using Game.Characters;
using Game.Asset;

namespace Game.Page
{
	public class GachaList : PageBehaviour
	{
		// チュートリアル中
		bool m_IsTutorial = false;

		// チュートリアルのガチャテーマID
		readonly int[] m_TutorialThemeIds = new int[]{ 2, 6, 9};

		// ガチャ一覧表示位置
		[SerializeField]
		Transform m_Content = null;

		// 生成オブジェクト
		[SerializeField]
		GameObject m_ItemButton = null;

		// ガチャのテーマ情報
		GachaThemeData m_Theme;

		// ガチャのリスト情報
		GachaListData m_List;


		// ガチャから抜ける時に必要
		Gacha m_Gacha;


		void Awake()
		{
			base.Awake();
			// The same Gacha instance is written back under "GACHA" in OnThemeClicked, so the next
			// page gets it too.
			m_Gacha = DontDestroyClass.ParamTable<Gacha>(this, "GACHA");
		}

		void Start ()
		{
			// チュートリアル中か？
			m_IsTutorial = SingletonMonoBehaviour<TutorialNavi5>.isInstance && (Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Gacha) == 0;

			// ガチャを開始するフラグがまだ立っていない場合はガチャを開始するフラグを立てる
			if (SingletonMonoBehaviour<TutorialNavi5>.isInstance && (Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.GachaStart) == 0)
			{
				Singleton<TutorialNaviManager>.Instance.QFlag |= (TutorialQuestFlag.GachaStart);
			}
			
			GetList();
		}

		public override void OnStateBack()
		{
			base.OnStateBack();

			// Returning rebuilds the banners from fresh server data, so the old children are
			// destroyed first to avoid duplicates.
			foreach (GameObject child in m_Content.GetChildren(true))
			{
				GameObject.DestroyImmediate(child.gameObject);
			}
			GetList(true);

			// チュートリアル中か？
			bool isTutorial = SingletonMonoBehaviour<TutorialNavi5>.isInstance && (Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Gacha) == 0;
			m_IsTutorial = isTutorial;
		}

		public override void OnStateEnd()
		{
			// Banners are only hidden here, because OnStateBack destroys and rebuilds them.
			foreach (GameObject child in m_Content.GetChildren(true))
			{
				child.gameObject.SetActive(false);
			}
			base.OnStateEnd();
		}

		protected override void HideComplete()
		{
			// ガチャから抜ける
			m_Gacha.GotoBack();
		}


		/// <summary>
		/// ガチャリストを取る
		/// </summary>
		void GetList(bool gettheme = true)
		{
			// If the request fails or the status is nonzero, m_List keeps its old value and no
			// theme request is made.
			Network.Apis.WebRequest<GachaListData>("gacha/getgachalist.json", new WWWForm(), (result) =>
			{
				if (result != null && result.status == 0)
				{
					m_List = result;
					if (gettheme)
					{
						// リストの情報を取得し終わったらテーマリストを取りに行く
						GetTheme();
					}
				}
			});
		}


		/// <summary>
		/// ガチャのテーマ表示
		/// </summary>
		void GetTheme()
		{
			Network.Apis.WebRequest<GachaThemeData>("gacha/getthemalist.json", new WWWForm(), (result) =>
			{
				if (result != null && result.status == 0)
				{
					m_Theme = result;
					// Higher sort_num comes first; for example, values 3, 10 and 7 give the order
					// 10, 7, 3.
					var sorted = m_Theme.data.thema.OrderByDescending(t => t.sort_num).ToArray();

					// チュートリアルの場合はチュートリアル用のテーマのみ
					if (m_IsTutorial)
					{
						// Filtering after sorting keeps the descending order.
						sorted = sorted.Where(t => m_TutorialThemeIds.Contains(t.id)).ToArray();
					}

					foreach (var theme in sorted)
					{
						GameObject obj = Instantiate(m_ItemButton, m_Content, false);
						var gachaBanner = obj.GetComponent<GachaBanner>();

						gachaBanner.Initialize(theme, m_IsTutorial, GetFirstBanner(theme));

						// OnThemeClicked parses this name back to find the theme, so it must stay
						// the plain id.
						obj.name = theme.id.ToString();
						obj.SetActive(true);
					}
				}
			});
		}


		/// <summary>
		/// Returns true only outside the tutorial, when neither the avatar gacha nor the furniture
		/// gacha of the theme has been drawn with a single or a five-draw run. During the tutorial
		/// it is always false.
		/// </summary>
		bool GetFirstBanner(GachaThemeData.Theme theme)
		{
			bool firstBanner = false;
			if (!m_IsTutorial && theme != null)
			{
				GachaListData.GachaInfo avatarInfo = m_List.data.gachainfo.FirstOrDefault(g => g.gacha_id == theme.avatar_gacha_id);
				GachaListData.GachaInfo furnitureInfo = m_List.data.gachainfo.FirstOrDefault(g => g.gacha_id == theme.furniture_gacha_id);

				// 1個もまわしていない（ガシャが初めてのユーザー）
				if (avatarInfo.gacha_normal_count == 0 && avatarInfo.gacha_5execute_count == 0
					&& furnitureInfo.gacha_normal_count == 0 && furnitureInfo.gacha_5execute_count == 0)
				{
					firstBanner = true;
				}
			}
			return firstBanner;
		}


		/// <summary>
		/// ボタンがタッチされた
		/// </summary>
		/// <param name="button"></param>
		public void OnThemeClicked(GameObject button)
		{
			// このボタン（ボタンのオブジェクトの名前）に紐づくIDはどれか
			var theme = m_Theme.data.thema.FirstOrDefault(t => t.id == int.Parse(button.name));
			// theme is null when no theme id matches the button name, and then the click does
			// nothing.
			if (theme != null)
			{
				// チュートリアル中ならバナーのチュートリアル表示を解除する
				if (m_IsTutorial)
				{
					// Clears the tutorial marking on every banner, not just the one that was
					// tapped.
					var gachaBanners = m_Content.GetComponentsInChildren<GachaBanner>();
					foreach (var gachaBanner in gachaBanners)
					{
						gachaBanner.SetTutorial(false);
					}
				}

				// The GachaInfo page reads these four entries, including the gacha info entries
				// that match the theme's avatar and furniture gacha ids.
				DontDestroyClass.ParamTable(this, "GACHA", m_Gacha);
				DontDestroyClass.ParamTable(this, "gacha_theme", theme);
				DontDestroyClass.ParamTable(this, "gacha_avatar", m_List.data.gachainfo.FirstOrDefault(g => g.gacha_id == theme.avatar_gacha_id));
				DontDestroyClass.ParamTable(this, "gacha_furniture", m_List.data.gachainfo.FirstOrDefault(g => g.gacha_id == theme.furniture_gacha_id));

				GotoNext("GachaInfo", false);
				return;
			}
		}
	}
}
