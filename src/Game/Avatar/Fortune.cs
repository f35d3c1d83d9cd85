/*
 * Runs a fortune page as a mode sequence: Confirm, Open, CardOpen, Select, Selected, Send, Result.
 * Spine Complete events advance the animated steps, and each handler removes itself before calling
 * SetMode. Update turns a tap into a card choice while in Select. Send requests the fortune, or
 * reuses the saved one when IS_RESULT is set. GetFortuneEnd stores the data and shows four
 * categories as star counts and text. One shared animation-event handler plays the sound named by
 * each Spine event.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Game.Avatar;
using Game.Avatar.Clerk;
using Spine.Unity;
using Spine;
using UnityEngine.UI;
using System.Linq;
using System;
using Game.Avatar.Coorde;
using Game.Network;
using Game.DataStore;
using GameSystem.GameManager_IF;
using GameSystem.Pattern;
using GameSystem.LocalFile;
using Game.Common.UI;
using Common.Define;

namespace Game
{
    public class Fortune : Game.Page.PageBehaviour
    {
		#region 型定義.
		/// <summary>
		/// 占い結果の表示UI.
		/// </summary>
		[System.Serializable]
		private class Result
		{
			public GameObject	m_Stars;
			public Text			m_Talk;
		}

		/// <summary>
		/// モード.
		/// </summary>
		private enum Mode
		{
			Confirm,

			Open,

			CardOpen,

			Select,

			Selected,

			Send,

			Result
		}
		#endregion

		#region 定数
		public const string IS_RESULT = "IS_RESULT";
		#endregion

		#region 変数.
		[SerializeField]
		private GameObject m_Confirm;

		[SerializeField]
		private GameObject m_Result;

		[SerializeField]
		private SkeletonAnimation	m_Skeleton;

		[SerializeField]
		private SkeletonAnimation[]	m_Cards;

		[SerializeField]
		private Text	m_ResultTitle;

		[SerializeField]
        private Result	m_ResultTotal;

		[SerializeField]
        private Result	m_ResultLove;

		[SerializeField]
        private Result	m_ResultMoney;

		[SerializeField]
        private Result	m_ResultWork;
		
		private Mode	m_Mode;

		private FortuneData	m_Data;

		private int	m_SelectCard;

		private bool	m_IsResult;
		#endregion

		#region プロパティ.
		#endregion

		#region メソッド.
		// Use this for initialization
		void Awake()
		{
			base.Awake();

			// RabbieHouse sets this when the saved fortune date is today or later.
			m_IsResult = DontDestroyClass.ParamTable<bool>(this, IS_RESULT);
		}
		
		// Use this for initialization
		void Start()
		{
			// アニメイベントで設定してある効果音を再生します.
			Spine.AnimationState.TrackEntryEventDelegate seEvent = (entry, e) => {
				Audios.PlaySe(e.Data.Name);
			};
			// The same delegate is attached to the main skeleton and to every card.
			m_Skeleton.state.Event += seEvent;
			foreach(var card in m_Cards)
			{
				card.state.Event += seEvent;
			}

			// 結果を見ているときは飛ばします.
			if (m_IsResult)
			{
				// Hides everything and jumps straight to Send, skipping the animations and the
				// card choice. The Send branch taken here does not use m_SelectCard.
				DisplayUI(false, false, false, false);
				SetMode(Mode.Send);
			}
			else
			{
				SetMode(Mode.Confirm);
			}
		}

		// Update.
		void Update()
		{
			if (m_Mode == Mode.Select)
			{
				var gesture = EasyTouch.current;
				if (gesture != null && gesture.type == EasyTouch.EvtType.On_SimpleTap)
				{
					// The tap becomes a world point. A card is chosen only if the overlapping
					// collider sits on that card's own GameObject.
					Vector2 point = Camera.main.ScreenToWorldPoint(gesture.position);
					var collider = Physics2D.OverlapPoint(point);
					if (collider != null)
					{
						for(int i = 0; i < m_Cards.Length; ++i)
						{
							if (collider.gameObject == m_Cards[i].gameObject)
							{
								// This index is later sent as the card field in Send.
								m_SelectCard = i;
								SetMode(Mode.Selected);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// モードの変更.
		/// </summary>
		private void SetMode(Mode mode)
		{
			m_Mode = mode;

			switch (m_Mode)
			{
			case Mode.Confirm:
				// 確認用のUIを表示させる.
				DisplayUI(true, false, true, false);
                m_Skeleton.state.SetAnimation(0, "close_stand", true);
				break;

			case Mode.Open:
				// スプライン演出.
				DisplayUI(true, false, false, false);
                m_Skeleton.state.SetAnimation(0, "start_motion", false);
                // OpenEnd removes itself when it runs, so this subscription fires only once per
                // Open.
                m_Skeleton.state.Complete += OpenEnd;
				break;

			case Mode.CardOpen:
				// カードが開く演出.
				DisplayUI(true, true, false, false);
                m_Skeleton.state.SetAnimation(0, "open_stand", true);

				foreach (var card in m_Cards)
				{
					card.state.SetAnimation(0, "card_open", false); 
				}
				// Only the first card's completion advances the mode to Select.
				m_Cards[0].state.Complete += CardEnd;
                break;

			case Mode.Select:
				// カードを選択する.
				foreach(var card in m_Cards)
				{
					card.state.SetAnimation(0, "card_stand", true);
				}
				break;

			case Mode.Selected:
				// カードを選択したあと.
				m_Cards[m_SelectCard].state.SetAnimation(0, "card_choice", false);
				// SelectedEnd later removes the handler from the same card, indexed by the
				// unchanged m_SelectCard.
				m_Cards[m_SelectCard].state.Complete += SelectedEnd;
				break;

			case Mode.Send:
                if (!m_IsResult)
                {
                    CoordeModel coordeMode = Singleton<CoordeModel>.Instance;

                    WWWForm body = new WWWForm();
					// Sends the current coordinate's body_id together with the chosen card index.
					body.AddField("body_id", coordeMode.GetNowBodyList.body_id);
					body.AddField("card"	, m_SelectCard);

					Network.Apis.WebRequest<FortuneData>("talk/getfortune.json", body, GetFortuneEnd);
				}
                else
                {
                    // Reuses the saved result without a request. GetFortuneEnd then skips saving
                    // because m_IsResult is true.
                    GetFortuneEnd(GameSystem.GameManager.Instance.saveData.uranai_data);
                }
                break;

			case Mode.Result:
				// 結果を表示します.
				DisplayUI(false, false, false, true);

				// The title text is a format string filled with the user's name.
				m_ResultTitle.text = string.Format(Texts.get(Texts.Category.RabbieHouse, Texts.Family.UI, 10), 
					GameSystem.GameManager.Instance.userData.userbase.name);

				SetResult(m_ResultTotal, FortuneCategory.Total);
				SetResult(m_ResultLove,  FortuneCategory.Love);
				SetResult(m_ResultMoney, FortuneCategory.Money);
				SetResult(m_ResultWork,  FortuneCategory.Work);

				Audios.PlaySe("se_098");
				break;
			}
		}

		/// <summary>
		/// 結果をUIにセットします.
		/// </summary>
		private void SetResult(Result result, FortuneCategory category)
		{
			// Looks up the entry whose category_id matches. If none matches, the else branch hides
			// all stars and clears the text.
			var fortune = m_Data.data.fortune.FirstOrDefault(f => f.category_id == (int)category);
			var children = result.m_Stars.GetChildren();
			if (fortune != null)
			{
				for (int i = 0; i < children.Length; ++i)
				{
					// For example, an option_data of 3 with five star children activates the first
					// three and hides the last two.
					children[i].SetActive(i < fortune.option_data);
				}
				result.m_Talk.text = fortune.talk;
			}
			else
			{
				for (int i = 0; i < children.Length; ++i)
				{
					children[i].SetActive(false);
				}
				result.m_Talk.text = string.Empty;
			}
		}

		/// <summary>
		/// UIのアクティブ切り替えをします.
		/// </summary>
		private void DisplayUI(bool skeleton, bool cards, bool confirm, bool result)
		{
			m_Skeleton.gameObject.SetActive(skeleton);
			foreach (var card in m_Cards)
			{
				card.gameObject.SetActive(cards);
			}
			m_Confirm.SetActive(confirm);
			m_Result.SetActive(result);
		}

		/// <summary>
		/// はい.
		/// </summary>
		public void OnClickedYes()
		{
			// オープン演出.
			SetMode(Mode.Open);
		}

		/// <summary>
		/// いいえ.
		/// </summary>
		public void OnClickedNo()
		{
			GotoBack();
		}

		/// <summary>
		/// 結果表示の「閉じる」でウサビハウスに戻ります.
		/// </summary>
		public void OnClickedClose()
		{
			GotoBack();
		}

		/// <summary>
		/// おみくじAPIを使って占い結果の取得.
		/// </summary>
		private void GetFortuneEnd(FortuneData result)
		{
			// A null response leaves the page in Send with the UI as it was.
			if (result == null) return;

			// A status of 0 means success. The date and data are saved only on a fresh fetch, so
			// replaying a saved result keeps its original date.
			if (result.status == 0)
			{
				m_Data = result;

                GameSystem.GameManager gameManager = GameSystem.GameManager.Instance;
				if (!m_IsResult)
				{
                    // Written in the current culture's format; RabbieHouse reads it back with
                    // DateTime.TryParse.
                    gameManager.saveData.uranai_date = DateTime.Now.ToString();
                    gameManager.saveData.uranai_data = result;
                    gameManager.WriteSaveData();
				}
			}
			else
			{
				// On a non-zero status the fortune array is empty, so every SetResult call hides
				// its stars and clears its text.
				m_Data = new FortuneData();
				m_Data.data = new FortuneData.Data();
				m_Data.data.fortune = new FortuneData.Fortune[0];
			}
			
			// (Quest)おみくじチュートリアル.
			if((Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Fortune) == 0x00)
			{
				Singleton<TutorialNaviManager>.Instance.SaveQFlag(TutorialQuestFlag.Fortune, () => {
				});
			}

			SetMode(Mode.Result);
		}
		
		/// <summary>
		/// おみくじ開封演出の終了.
		/// </summary>
		/// <param name="entry"></param>
		private void OpenEnd(TrackEntry entry)
		{
            // Removed before changing mode so that later completions on this track do not rerun
            // OpenEnd.
            m_Skeleton.state.Complete -= OpenEnd;
			SetMode(Mode.CardOpen);
		}

		/// <summary>
		/// カード演出の終了.
		/// </summary>
		/// <param name="entry"></param>
		private void CardEnd(TrackEntry entry)
		{
			m_Cards[0].state.Complete -= CardEnd;
			SetMode(Mode.Select);
		}

		/// <summary>
		/// カード選択の終了.
		/// </summary>
		/// <param name="entry"></param>
		private void SelectedEnd(TrackEntry entry)
		{
			m_Cards[m_SelectCard].state.Complete -= SelectedEnd;
			SetMode(Mode.Send);
		}
		#endregion
	}   
}
