/*
 * Main is the persistent main-screen controller. Awake makes it the singleton, keeps it across
 * scene loads, opens MyPage, registers the interval timers and starts the coroutine that polls
 * them. Info windows (NavigationBar instances) sit on a stack and slide in and out with DOTween;
 * the status table of the top window is refreshed every frame in Update from GameManager data. A
 * static sorting-order counter is shared by callers, the town countdown comes from the server, and
 * unread information mails are fetched page by page into a list that the news icon, CheckNewMail
 * and ReadNewMail use.
 */
using GameSystem;
using GameSystem.Audio;
using GameSystem.Debugger;
using GameSystem.NetWork;
using Game.Network;
using Game.Page;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Proto.ItemList;
using UnityEngine.SceneManagement;
using GameSystem.Pattern;
using DG.Tweening;
using UnityEngine.UI;
using GameSystem.Util;
using Game.UI;
using Spine.Unity;
using Proto.MailBox;
using Proto.UserData;
using Proto;

namespace Game
{
	/// <summary>
	/// メイン画面。
	/// </summary>
	public class Main : SceneBehaviour
	{
		/// <summary>
		/// One row of the safe-area table that testiPhoneX searches: m_TotalOffset is a threshold
		/// for screen height minus safe-area height (-1 stands for Screen.height), and the Upper
		/// and Lower offsets become the start Y of the info windows and of the bottom menu.
		/// </summary>
		[System.Serializable]
		public class ScreenAdjustParam
		{
			public float m_TotalOffset;
			public float m_UpperOffset;
			public float m_LowerOffset;
		}
		/// <summary>
		/// Key under which OnClickMenu stores true in DontDestroyClass.ParamTable just before
		/// switching tabs.
		/// </summary>
		public static string KEY_MAINCALL = "MainCall";
		/// <summary>
		/// Assigned in Awake; the static SetTownTime returns early while it is still null.
		/// </summary>
		public static Main Instance { get; private set; }

		/// <summary>
		/// Values below INFO_MAX index m_InfoBase, and INFO_MAX sizes that array. INFO_NOCHANGE
		/// (-1) makes SetMenuType do nothing, and bars carrying it are never closed by SetMenuType
		/// or reopened by DeleteInfoBar.
		/// </summary>
		public enum eInfoMode
		{
			INFO0,
			INFO1,
			INFO2,
			INFO3,
			INFO4,
			INFO5,
			INFO6,
			INFO7,
			INFO_MAX,
			INFO_NOCHANGE=-1,
		};


		/// <summary>
		/// Status table of the current top window, replaced by ParamTableInit; Update dispatches
		/// each entry by its m_Type.
		/// </summary>
		private UI.eStatusParam[] m_StatusParam;


		/// <summary>
		/// While the town countdown runs it is invoked every frame with "mm:ss" and true, then once
		/// with "0:00" and false when the countdown reaches zero.
		/// </summary>
		public System.Action<string, bool> m_CallBackTownTime;


        //メインメニュー
        [SerializeField]
		private List<ScreenAdjustParam> m_ScreenAdjusat;

		[SerializeField]
		public float m_InfoStartYpos;	//各情報ウインドウの表示位置Ｙ
		[SerializeField]
		public float m_ButtomStartYpos;	//下部メニューの表示位置Ｙ

		//NOTCH機種専用の処理
		[SerializeField]
		public bool m_EnableSafeArea;

        [SerializeField]
		private Transform m_MasterCanvas;	//メインで使用しているキャンバス

		[SerializeField]
		private RectTransform m_BottomMenu;	//画面下部のメニュー

		[SerializeField]
		private ToggleGroup m_BottomToggle;
		[SerializeField]
		private RectTransform m_ParentTrans;	//パネルで使用しているパレントの大きさ取得用

		[SerializeField]
		private Canvas m_ParentCanvas;

		[SerializeField]
		private GameObject m_GrayPlate;	//グレーアウト用のパネル

		[SerializeField]
		private Canvas m_GrayPlateCanvas;

		private const float MOVE_TIME = 0.5f;

		/// <summary>
		/// Before a new open or close slide starts, the previous tween of the same kind is killed
		/// with complete=true, so it jumps to its end and its OnComplete still runs.
		/// </summary>
		private DG.Tweening.Core.TweenerCore<Vector2, Vector2, DG.Tweening.Plugins.Options.VectorOptions> m_CloseTweening = null;
		private DG.Tweening.Core.TweenerCore<Vector2, Vector2, DG.Tweening.Plugins.Options.VectorOptions> m_OpenTweening = null;
		private Sequence m_CloseJob = null;
		/// <summary>
		/// Object whose active state CloseComplete sets from topMenuEnable when a close or
		/// TopScreenOutCheck slide ends.
		/// </summary>
		private GameObject m_CloseInfo = null;
		private GameObject m_OpenInfo = null;
		/// <summary>
		/// Bar that OpenComplete2 calls RestartTitle on; it is set when each open starts.
		/// </summary>
		private NavigationBar m_OpenInfoScr = null;


		private DG.Tweening.Core.TweenerCore<Vector2, Vector2, DG.Tweening.Plugins.Options.VectorOptions> m_BottomTweening = null;

        //シーン名の連想配列を持っておく
        string[] toggle_Scenes = { "talk", "Timeline", "ItemTop", "ShopList", "MyPage" };
		/// <summary>
		/// Last tab accepted by OnClickMenu; it starts as "MyPage" to match the page Awake opens.
		/// </summary>
		string m_OldSceneName = "MyPage";

		//ペットバフ用のスプライトデータ格納用
		[SerializeField]
		public List<Sprite> m_petBuffSprites = new List<Sprite>();

		/// <summary>
		/// m_SortingOrder starts at 50 and grows by 50 per CreateNextOrder (50, 100, 150…).
		/// m_BaseOrder is the parent canvas order captured in Awake, which ChangeMainOrder adds on
		/// top.
		/// </summary>
		private const int eSortingOrderStart = 50;
		private const int eSortingOrderOffset = 50;
		private int m_BaseOrder = 0;

		[SerializeField]
		private GameObject m_MyPage;
		[SerializeField]
		private GameObject m_Town;

		[SerializeField]
		private GameObject m_TalkIcon;
		[SerializeField]
		private GameObject m_TownIcon;

		/// <summary>
		/// Holds the moment the town countdown ends (now plus the server span), not when it began;
		/// Update subtracts the current time from it each frame.
		/// </summary>
		private DateTime m_TownTimeStart;
		private System.TimeSpan m_TownTime;
		private bool m_TownTimeUpdate = false;

		/// <summary>
		/// Talk countdown is handled like the town one in Update: the talk icon stays hidden while
		/// time remains and is shown once it runs out.
		/// </summary>
		private DateTime m_TalkTimeStart;
		private System.TimeSpan m_TalkTime;
		private bool m_TalkTimeUpdate = false;

		[SerializeField]
		private GameObject[] m_InfoBase = new GameObject[(int)eInfoMode.INFO_MAX];   //情報ウインドウのベースの入れ物

		[SerializeField]
		private Stack<GameObject> m_NowActiveInfoBase = new Stack<GameObject>();   //表示中の情報ウインドウベース

		[SerializeField]
		private eInfoMode m_NowTopIndex = eInfoMode.INFO_NOCHANGE;  //表示中のデータ

		[SerializeField]
		private List<Button> m_LockButtons = new List<Button>();

		/// <summary>
		/// When true, GachaTicketUpdate shows GameManager's gacha time message in place of the
		/// ticket count.
		/// </summary>
		bool m_GachaMode;

		//メールボックス存在チェック用コールバック
		public System.Action<bool> m_NewMailCallback;

		#region ﾄｰｽﾄ表示
		[SerializeField]
		private GameObject m_ItemPlate;
		[SerializeField]
		private Text m_ItemName;
		[SerializeField]
		private Image m_ItemImage;
		[SerializeField]
		private float ToastWait = 2.0f;
		[SerializeField]
		private float FadeInOutWait = 1.0f;
		private float m_ImageAlpha = 0;
		private float m_TextAlpha = 0;
		private float nowfadetime = 0.0f;
		/// <summary>
		/// Handle of the running GetNews coroutine. ReGetNewMails stops it before starting another,
		/// and GetNews clears it when it finishes.
		/// </summary>
		private Coroutine m_ToastMessage = null;
		/// <summary>
		/// Unread mails gathered by GetNews across all pages; CheckNewMail and ReadNewMail work
		/// only on this list.
		/// </summary>
		private List<MailboxData.Mail> m_NewsList = new List<MailboxData.Mail>();
		/// <summary>
		/// When false, ReGetNewMails skips the server fetch and only clears the list.
		/// </summary>
		internal bool m_MyPageFlag;
		private int m_PageNo;
		[SerializeField]
		private GameObject m_NewIcon;
		#endregion

		#region 何もしないタイマー回せればいいのにーーーー
		/// <summary>
		/// Entry in m_TimerCallbacks. SystemTimer fires it once m_latest_time + m_AddjustTime is
		/// reached, and a false return from m_Callback removes it. m_InTime is the configured
		/// interval, and m_UserCallback is consulted by IntervalTimerCallback.
		/// </summary>
		public class IntervalCallback
		{
			public System.DateTime m_latest_time;
			public System.TimeSpan m_InTime;
			public System.TimeSpan m_AddjustTime;
			public IntervalCallbackFunc m_Callback = null;
			public IntervalCallbackUserFunc m_UserCallback = null;
			public object m_UserWork;
		}

		/// <summary>
		/// self is passed by ref so a callback can reschedule its own entry, rewriting
		/// m_latest_time, m_AddjustTime or even m_Callback.
		/// </summary>
		public delegate bool IntervalCallbackFunc( System.DateTime time, ref IntervalCallback self );
		public delegate bool IntervalCallbackUserFunc(System.DateTime time, ref IntervalCallback self);
		private List<IntervalCallback> m_TimerCallbacks = new List<IntervalCallback>();
		#endregion


		#region プロパティ
		//フレーム
		public bool topMenuEnable { get; private set; }
		public bool bottomMenuEnable { get; private set; }
		#endregion


		#region メソッド
		/// <summary>
		/// ソートオーダーリセット
		/// </summary>
		public void ResetSortOrder()
		{
			// Resets the static counter, which affects every caller that shares GetNowOrder.
			m_SortingOrder = eSortingOrderStart;
		}

		private static int m_SortingOrder = eSortingOrderStart;


		/// <summary>
		/// Starts the countdown that Update drives. A positive span hides the town icon until
		/// Update sees zero and shows it again; with zero or a negative span, the next frame
		/// reports "0:00" with false and shows the icon.
		/// </summary>
		public static void SetTownTime(TimeSpan time)
		{
			if (null == Instance)
			{
				return;
			}
			Instance.m_TownTimeUpdate = true;
			Instance.m_TownTime = time;
			Instance.m_TownTimeStart = System.DateTime.Now.Add(time);

			if (time.Ticks > 0)
			{
				Instance.m_TownIcon.SetActive(false);
			}
		}

		public static void SetTalkTime(System.DateTime time)
		{

		}

		private void MoveComplete()
		{

		}

		/// <summary>
		/// The notch height is Screen.height minus safeArea.height, and each pass tests whether it
		/// lies in [row i-1 total, row i total). Example rows with totals 0, 60, 120, -1 and a
		/// height of 80: the first pass fails (80 is not below 60), and the second matches,
		/// selecting row 1 and enabling the safe area. The last row only ever acts as an upper
		/// bound. With no match, row 0's offsets are used and m_EnableSafeArea stays false.
		/// </summary>
		void testiPhoneX()
		{
			this.m_EnableSafeArea = false;
			int display_height = Screen.height;
			float display_safeHeight = Screen.safeArea.height;
			string str = "NoSelect";

			if (m_ScreenAdjusat.Count > 0)
			{
				float get_offsetheight = display_height - display_safeHeight;
				ScreenAdjustParam nowAdjustParam = m_ScreenAdjusat[0];
				ScreenAdjustParam save_prevAdjustParam = nowAdjustParam;
				str = "Checksize::" + get_offsetheight.ToString();

                for (int i = 1; i < m_ScreenAdjusat.Count; ++i)
                {
					// A total of -1 is treated as the full screen height, so a -1 row bounds
					// everything below it.
					float chk_offset = nowAdjustParam.m_TotalOffset == -1 ? Screen.height : nowAdjustParam.m_TotalOffset;
					float next_offset = m_ScreenAdjusat[i].m_TotalOffset == -1 ? Screen.height : m_ScreenAdjusat[i].m_TotalOffset;

					if (get_offsetheight >= chk_offset && get_offsetheight < next_offset)
					{
						save_prevAdjustParam = nowAdjustParam;
						str = "NowSelect NO." + (i - 1).ToString() + "::" + save_prevAdjustParam.m_TotalOffset.ToString() + "::" + get_offsetheight.ToString();
						this.m_EnableSafeArea = true;
						break;
                    }
					nowAdjustParam = m_ScreenAdjusat[i];
                }

				this.m_InfoStartYpos = save_prevAdjustParam.m_UpperOffset;
				this.m_ButtomStartYpos = save_prevAdjustParam.m_LowerOffset;

            }
			// Only the text in str reaches DebugWindow: the checked height, plus the chosen row
			// when one matched.
			SingletonMonoBehaviour<DebugWindow>.Instance.SetIndex(str);
		}

		/// <summary>
		/// m_BaseOrder must be read before any ChangeMainOrder call changes the canvas. MyPage is
		/// opened right away; then the daily-reset timer and a 3-hour interval are registered, and
		/// SystemTimer starts polling them.
		/// </summary>
		private void Awake()
		{
			base.Awake();
			Instance = this;

			m_CloseJob = DOTween.Sequence();
			m_BaseOrder = m_ParentCanvas.sortingOrder;
			ResetSortOrder();

			// Keeps this object, and with it the menus, timers and mail list, alive across scene
			// loads.
			DontDestroyOnLoad(this.gameObject);

			m_TalkIcon.SetActive(false);
			m_TownIcon.SetActive(false);

			GotoNext("MyPage", false);
			ResetTimer();
			// SesstionCheck always returns true, so this 3-hour entry is never removed.
			IntervalTimerStart(new System.TimeSpan(3, 0, 0), SesstionCheck);
			StartCoroutine(SystemTimer());
		}

		/// <summary>
		/// Subscribes to the name event, which OnDestroy unsubscribes. It then asks the server
		/// about the town gacha (id 5) and starts the countdown only on status 0 with a limit time.
		/// Last, it parks every info window above the screen and starts the toast watcher.
		/// </summary>
		private void Start()
		{
			//タイトルの名前
			GameManager gameMgr = GameManager.Instance;
			UserData userData = gameMgr.userData;
			gameMgr.nameEvent += NameEvent;

			WWWForm wwwform = new WWWForm();
			wwwform.AddField("gacha_id", 5);
			Apis.WebRequest<CheckTownGacha>("gacha/checktowngacha.json", wwwform, (CheckTownGacha check) =>
			{
				if (check != null && check.status == 0 && check.data.limit_time != null)
				{
					SetTownTime(check.data.limit_time.time);
				}
			}, true, false);

			//情報ウインドウをすべて退避させておく
			foreach (var form in m_InfoBase)
			{
				RectTransform trans = form.GetComponent<RectTransform>();
				Vector2 position = trans.anchoredPosition;
				// Hidden y equals window height plus |m_InfoStartYpos|, the same target
				// CloseInfoBar uses; for example, a height of 200 with a start of -80 gives 280.
				position.y = trans.rect.height + Mathf.Abs(m_InfoStartYpos);
				trans.anchoredPosition = position;
			}

			//トーストの待機イベントをぶら下げておく
			EntryPushToast();
		}

		void Update()
		{
			UserData userData = GameManager.Instance.userData;
			if (m_TownTimeUpdate)
			{
				m_TownTime = m_TownTimeStart.Subtract(System.DateTime.Now);

				if (m_TownTime.TotalSeconds > 0)
				{
					if (m_CallBackTownTime != null)
					{
						// Formatting through DateTime keeps only minutes and seconds, so 1h 02m
						// 05s displays as "02:05".
						string strTimer = new System.DateTime(0).Add(m_TownTime).ToString("mm:ss");
						m_CallBackTownTime.Invoke(strTimer, true);
					}
				}
				else
				{
					if (m_CallBackTownTime != null)
					{
						string strTimer = "0:00";
						m_CallBackTownTime.Invoke(strTimer, false);
					}
					m_TownTimeUpdate = false;
					m_TownIcon.SetActive(true);
				}
			}

			if (m_TalkTimeUpdate)
			{
				m_TalkTime = m_TalkTimeStart.Subtract(System.DateTime.Now);

				if (m_TalkTime.TotalSeconds > 0)
				{
					m_TalkIcon.SetActive(false);
				}
				else
				{
					m_TalkTimeUpdate = false;
					m_TalkIcon.SetActive(true);
				}
			}


			#region ステータス
			/*****************************************************
			* ステータスエリア
			******************************************************/
			if (m_StatusParam != null)
			{
				// Types not listed in the switch are ignored each frame.
				foreach (UI.eStatusParam chkParam in m_StatusParam)
				{
					switch (chkParam.m_Type)
					{
						case UI.eStatusParam.eStatusTypes.e_Coin:
							CoinUpdate(chkParam);
							break;
						case UI.eStatusParam.eStatusTypes.e_Ticket:
							TicketUpdate(chkParam);
							break;
						case UI.eStatusParam.eStatusTypes.e_Stamina:
							StaminaUpdate(chkParam);
							break;
						case UI.eStatusParam.eStatusTypes.e_Level:
							LevelUpdate(chkParam);
							break;
						case UI.eStatusParam.eStatusTypes.e_GachaTicket:
							GachaTicketUpdate(chkParam);
							break;
					}
				}
			}
			#endregion
		}

		void OnDestroy()
		{
			GameManager gameMgr = GameManager.Instance;
			if (gameMgr != null)
			{
				gameMgr.nameEvent -= NameEvent;
			}

			base.OnDestroy();
		}


		/// <summary>
		/// パラメタチェック計算
		/// </summary>
		/// <param name="param"></param>
		/// <param name="updatecolor"></param>
		/// <param name="seno"></param>
		/// <returns></returns>
		bool ParamsUpdate(eStatusParam param, Color updatecolor, int seno)
		{
			// m_BaseNumber is the live value and m_NewParam the value last shown. The first call
			// after m_Init is cleared copies the live value, so a fresh table shows no change.
			// Example: shown 100, live 130 gives a difference of 30, a highlight colour, the sound
			// when seno is not -1, and m_NewParam becomes 130. The Spine icon plays "effect1" only
			// on increases.
			bool Changef = false;

			if (!param.m_Init)
			{
				param.m_NewParam = param.m_BaseNumber;
			}

			// The colour is restored every call, so the highlight lasts only the frames in which a
			// change is detected.
			param.m_Text.color = param.m_TextColorStock;

			int checkNumber = param.m_BaseNumber - param.m_NewParam;
			if (checkNumber != 0)
			{
				Changef = true;
				param.m_Text.color = updatecolor;

				if( seno != -1)
				{
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(seno);
				}

				// After this line m_NewParam equals m_BaseNumber again.
				param.m_NewParam += checkNumber;
				if (param.m_OldParam != param.m_NewParam)
				{
					if (param.m_Icon != null && checkNumber > 0)
					{
						param.m_Icon.AnimationState.SetAnimation(0, "effect1", false);
					}
					param.m_OldParam = param.m_NewParam;
				}
			}
			return Changef;
		}

		/// <summary>
		/// コインの増減チェック
		/// </summary>
		/// <param name="param"></param>
		void CoinUpdate(eStatusParam param)
		{
			GameManager gameMgr = GameManager.Instance;
			UserData userData = gameMgr.userData;

			// Coin changes play sound 25, unlike the other status types, which pass -1.
			param.m_BaseNumber = userData.coindata.coin;

			if (param.m_Text != null)
			{
				ParamsUpdate(param, Color.red, 25);

				//表示させる numberを加工してもよい
				param.m_Text.text = param.m_NewParam.ToString();
			}
			// m_Init is set only after the first comparison, so that first comparison is the only
			// one suppressed.
			param.m_Init = true;
		}

		/// <summary>
		/// チケットの増減チェック
		/// </summary>
		/// <param name="param"></param>
		void TicketUpdate(eStatusParam param)
		{
			GameManager gameMgr = GameManager.Instance;
			Inventory invItem = gameMgr.GetItemInventory(ItemId.WordTicket);

			// A missing inventory entry counts as zero tickets.
			param.m_BaseNumber = 0;
			if (invItem != null)
			{
				param.m_BaseNumber = invItem.count;
			}

			if (param.m_Text != null)
			{
				ParamsUpdate(param, Color.red, -1);

				//表示させる numberを加工してもよい
				param.m_Text.text = param.m_NewParam.ToString();
			}
			param.m_Init = true;
		}


		/// <summary>
		/// スタミナ状態の増減チェック
		/// </summary>
		/// <param name="param"></param>
		void StaminaUpdate(eStatusParam param)
		{
			GameManager gameMgr = GameManager.Instance;
			UserData userData = gameMgr.userData;

			param.m_BaseNumber = userData.userbase.stamina;

			System.TimeSpan span = userData.userbase.stamina_latestTime;

			// The recovery timer runs only when stamina_latestTime is non-default. It shows the
			// minutes and seconds left until stamina_LatestDateTime, and an empty text once that
			// moment has passed.
			if (span != default(System.TimeSpan))
			{
				System.TimeSpan remaintime = userData.userbase.stamina_LatestDateTime.Subtract(DateTime.Now);
				if (remaintime <= default(System.TimeSpan))
				{
					param.m_StaminaText.text = string.Empty;
				}
				else if (param.m_StaminaText != null)
				{
					param.m_StaminaText.text = string.Format("{0:00}:{1:00}",
						remaintime.Minutes,
						remaintime.Seconds);
				}
			}

			if (param.m_Text != null)
			{
				bool Changef = ParamsUpdate(param, Color.red, -1);

				//表示させる numberを加工してもよい
				param.m_Text.text = string.Format("{0} / {1}", param.m_NewParam, userData.userbase.stamina_max);
				// The over-max colour applies only on frames with no change, because the change
				// highlight takes priority; it shows, for example, "120 / 100".
				if (!Changef && param.m_NewParam > userData.userbase.stamina_max)
				{
					param.m_Text.color = param.m_TextColorLimitOverStock;
				}
			}

			// Image.fillAmount clamps to 0..1, so stamina over the maximum shows a full bar.
			param.m_Progress.fillAmount = ((float)param.m_NewParam / (float)userData.userbase.stamina_max);

			param.m_Init = true;
		}



		/// <summary>
		/// レベルの増減チェック
		/// </summary>
		/// <param name="param"></param>
		void LevelUpdate(eStatusParam param)
		{
			GameManager gameMgr = GameManager.Instance;
			UserData userData = gameMgr.userData;

			// Level tracks experience points; the displayed level itself comes from userbase.lv.
			param.m_BaseNumber = userData.userbase.exp;

			if (param.m_Text != null)
			{
				ParamsUpdate(param, Color.red, -1); //レベルだけ色を変更しています

				LevelInfo lvninfo = userData.level_info;
				// Progress is computed only when level_mast has a row for the next level;
				// otherwise the bar and the text keep their last values. Example: rows lv5=1000
				// and lv6=1500 with exp 1200 give a goal of 500 and progress 200, so fill is 0.4
				// and the text reads "あと\n300".
				if (lvninfo.level_mast != null && lvninfo.level_mast.Any(l => l.lv == lvninfo.lv + 1))
				{
					var currnet = lvninfo.level_mast.First(l => l.lv == lvninfo.lv);
					var next = lvninfo.level_mast.First(l => l.lv == lvninfo.lv + 1);
					float goalExp = (next.exp - currnet.exp);
					float currentExp = (param.m_NewParam - currnet.exp);

					param.m_Progress.fillAmount = currentExp / goalExp;    //今のコインから計算がいります
					param.m_Text.text = "あと\n" + ((int)goalExp - (int)currentExp).ToString();
				}
				param.m_SubText.text = userData.userbase.lv.ToString();
				param.m_Init = true;
				// level_up is consumed here: one LevelUp prefab (the alien variant when body_dist
				// is set) is spawned, and both flags are cleared so it spawns only once. This runs
				// only when m_Text is set.
				if (lvninfo.level_up)
				{
					var levelUp = Instantiate(Resources.Load(lvninfo.body_dist ? "Prefab/LevelUpWithAlien" : "Prefab/LevelUp", typeof(LevelUp))
						as LevelUp);
					levelUp.SetLevelInfo(lvninfo);
					lvninfo.level_up = false;
					lvninfo.body_dist = false;
				}
			}
		}

		public void OnClickGachaTikectButton()
		{
			GotoNext("GachaTicket", false);
		}

		/// <summary>
		/// 利用できるチケットのチェック
		/// </summary>
		/// <param name="param"></param>
		void GachaTicketUpdate(eStatusParam param)
		{
			GameManager gameMgr = GameManager.Instance;

			// In gacha mode the count text is hidden and no comparison runs, so m_NewParam keeps
			// its last value.
			if (m_GachaMode)
			{
				if (param.m_GachaTicketText != null)
				{
					param.m_GachaTicketText.gameObject.SetActive(true);
					param.m_GachaTicketText.text = gameMgr.m_GachaTimeMessage;
				}
				if (param.m_Text != null)
				{
					param.m_Text.gameObject.SetActive(false);
				}
			}
			else
			{
				param.m_BaseNumber = 0;

				param.m_BaseNumber = gameMgr.GetGachaTikectNumber();

				if (param.m_Text != null)
				{
					param.m_Text.gameObject.SetActive(true);
					ParamsUpdate(param, Color.red, -1);
					//表示させる numberを加工してもよい
					param.m_Text.text = param.m_NewParam.ToString();
				}
				if (param.m_GachaTicketText != null)
				{
					param.m_GachaTicketText.gameObject.SetActive(false);
				}
			}
			param.m_Init = true;
		}
		/// <summary>
		/// オーダーの取得
		/// </summary>
		/// <returns></returns>
		public int GetNowOrder()
		{
			// Shared static counter: callers read it, advance it with CreateNextOrder, or put a
			// saved value back with RestoreOrder.
			return m_SortingOrder;
		}

		/// <summary>
		/// 次のオーダーを作る
		/// </summary>
		public void CreateNextOrder()
		{
			m_SortingOrder += eSortingOrderOffset;
		}

		/// <summary>
		/// 設定からオーダー
		/// </summary>
		public void RestoreOrder(int setorder)
		{
			m_SortingOrder = setorder;
		}

		public void ChangeMainOrder(int setorder)
		{
			// Example: a canvas base of 10 and an order of 100 give a sorting order of 110.
			m_ParentCanvas.sortingOrder = setorder + m_BaseOrder;
		}

		public void ChangeGrayPlaneState(bool grayflag)
		{
		}

		/// <summary>
		/// A null action falls back to OpenComplete. The window is activated first and then slides
		/// to x 0, y m_InfoStartYpos over MOVE_TIME with OutCubic. topMenuEnable is set true before
		/// the slide begins.
		/// </summary>
		public void OpenInfoBar(TweenCallback action, NavigationBar scr, bool changef = true)
		{
			GameObject newInfo = scr.gameObject;
			if (action == null)
			{
				action = OpenComplete;
			}
			topMenuEnable = true;
			m_OpenInfo = newInfo;
			m_OpenInfoScr = scr;
			m_OpenInfo.SetActive(true);
			if (m_OpenTweening != null)
			{
				m_OpenTweening.Kill(true);
			}
			RectTransform newTrans = newInfo.GetComponent<RectTransform>();
			Vector2 vec = new Vector2(0, m_InfoStartYpos);
			m_OpenTweening = DOTween.To(
				() => { return newTrans.anchoredPosition; },
				position => { newTrans.anchoredPosition = position; },
				vec,
				MOVE_TIME).SetEase(Ease.OutCubic).OnComplete(action);
		}

		/// <summary>
		/// Slides the bar up to its height plus |m_InfoStartYpos|. CloseComplete then sets its
		/// active state from topMenuEnable as it stands when the slide ends.
		/// </summary>
		public void CloseInfoBar(NavigationBar scr)
		{
			GameObject oldInfo = scr.gameObject;
			topMenuEnable = false;
			if (m_CloseTweening != null)
			{
				m_CloseTweening.Kill(true);
			}
			m_CloseInfo = oldInfo;
			RectTransform oldTrans = oldInfo.GetComponent<RectTransform>();
			Vector2 vec = new Vector2(0, oldTrans.rect.height + Mathf.Abs(m_InfoStartYpos));
			m_CloseTweening = DOTween.To(
				() => { return oldTrans.anchoredPosition; },
				position => { oldTrans.anchoredPosition = position; },
				vec,
				MOVE_TIME).SetEase(Ease.OutCubic).OnComplete(CloseComplete);
		}
		/// <summary>
		/// メニュー追加
		/// </summary>
		/// <param name="newmode"></param>
		/// <param name="grayflag"></param>
		public NavigationBar SetMenuType(eInfoMode newmode, bool grayflag)
		{
			NavigationBar retval = null;

			int nexOrder = GetNowOrder();

			if (newmode != eInfoMode.INFO_NOCHANGE )
			{
                if(m_NowActiveInfoBase.Count>0)
				{
					GameObject oldInfo = m_NowActiveInfoBase.Peek();
					NavigationBar scr = oldInfo.GetComponent<NavigationBar>();
                    if (scr.m_Mode != eInfoMode.INFO_NOCHANGE)
                    {
                        CloseInfoBar(scr);
                    }
                }

				m_NowTopIndex = newmode;
				GameObject newInfo = Instantiate(m_InfoBase[(int)m_NowTopIndex], m_MasterCanvas);
				newInfo.name = m_InfoBase[(int)m_NowTopIndex].name;
				m_NowActiveInfoBase.Push(newInfo);
				retval = newInfo.GetComponent<NavigationBar>();
                retval.m_Mode = newmode;
                newInfo.SetActive(true);
				retval.m_StockSortingOrder = nexOrder;

				ChangeMainOrder(retval.m_StockSortingOrder);

				ParamTableInit(retval);
				OpenInfoBar(OpenComplete, retval);
			}

			return retval;
		}

		/// <summary>
		/// テーブルの初期化と共通化
		/// </summary>
		public void ParamTableInit(NavigationBar scr)
		{
			if (m_StatusParam != null)
			{
                foreach(var param in m_StatusParam)
                {
                    foreach(var paramold in m_StatusParam)
                    {
                        if(param.m_Type == paramold.m_Type)
                        {
                            paramold.m_NewParam = param.m_NewParam;
                            paramold.m_OldParam = param.m_OldParam;
                            paramold.m_TextColorStock = param.m_TextColorStock;
                            paramold.m_Init = false;
                            break;
                        }
                    }
                }

				m_StatusParam = scr.m_StatusParam;
			}
			else
			{
				m_StatusParam = scr.m_StatusParam;

				foreach (var param in m_StatusParam)
				{
						param.m_Init = false;
				}
			}
		}

		/// <summary>
		/// Destroys scr only when it is the top of the stack; a null or non-top bar leaves the
		/// stack as it is. Whatever is then on top (unless INFO_NOCHANGE) gets its status table
		/// back and slides in again, and OpenComplete2 restarts its title. The sorting order is not
		/// restored here.
		/// </summary>
		public void DeleteInfoBar(NavigationBar scr)
		{
            if (m_NowActiveInfoBase.Count > 0)
            {
                GameObject poped = null;
                if (scr != null)
                {
                    GameObject oldInfo = scr.gameObject;
                    poped = m_NowActiveInfoBase.Peek();
                    if (poped == oldInfo)
                    {
                        poped = m_NowActiveInfoBase.Pop();
                        Destroy(poped);
                    }
                }
                //閉じる情報と空の場合は中身のアイテムを展開しない

                if (m_NowActiveInfoBase.Count > 0)
                {
                    poped = m_NowActiveInfoBase.Peek();
                    scr = poped.GetComponent<NavigationBar>();
                    if (scr.m_Mode != eInfoMode.INFO_NOCHANGE)
                    {
                        ParamTableInit(scr);
                        OpenInfoBar(OpenComplete2, scr);
                    }
                }
            }
        }

        /// <summary>
        /// 情報ウインドウの最前面を移動させる
        /// </summary>
        public void TopScreenOutCheck( bool topclose )
		{
			if (m_NowActiveInfoBase.Count > 0)
			{
				topMenuEnable = !topclose;
				m_CloseInfo = null;
				GameObject newInfo = m_NowActiveInfoBase.Peek();
				NavigationBar newScr = newInfo.GetComponent<NavigationBar>();
				if (newScr.m_Mode != eInfoMode.INFO_NOCHANGE)
				{
					m_CloseInfo = newInfo;
					RectTransform trans = newInfo.GetComponent<RectTransform>();
					Vector2 position = new Vector2(0, topclose ? trans.rect.height + Mathf.Abs(m_InfoStartYpos) : m_InfoStartYpos);
					if (topMenuEnable)
					{
						m_CloseInfo.SetActive(true);
					}
					trans.DOAnchorPos(position, 0.5f).SetEase(Ease.OutCubic).OnComplete(CloseComplete);
				}
			}
		}

		/// <summary>
		/// bottomclose true slides the menu below the screen to -(height + |m_ButtomStartYpos|),
		/// and false returns it to m_ButtomStartYpos. bottomMenuEnable ends up equal to
		/// bottomclose.
		/// </summary>
		public void BottomScreenOutCheck(bool bottomclose)
		{
			if (m_BottomTweening != null)
			{
				m_BottomTweening.Kill(true);
			}
			bottomMenuEnable = bottomclose;
			Vector2 vec = new Vector2(0, bottomclose ? -(m_BottomMenu.rect.height + Mathf.Abs(m_ButtomStartYpos)) : m_ButtomStartYpos);
			m_BottomTweening = DOTween.To(
				() => { return m_BottomMenu.anchoredPosition; },
				position => { m_BottomMenu.anchoredPosition = position; },
				vec,
				MOVE_TIME).SetEase(Ease.OutCubic).OnComplete(BottomComplete);
		}

		private void BottomComplete()
		{
			m_BottomTweening = null;
		}

		/// <summary>
		/// Runs after every close slide and every TopScreenOutCheck slide.
		/// </summary>
		private void CloseComplete()
		{
			m_CloseTweening = null;
			if (m_CloseInfo != null)
			{
				m_CloseInfo.SetActive(topMenuEnable);
			}
		}
		private void OpenComplete()
		{
			m_OpenTweening = null;
		}
		/// <summary>
		/// Completion used when DeleteInfoBar re-shows a window, so its title restarts once it is
		/// back in place.
		/// </summary>
		private void OpenComplete2()
		{
			m_OpenTweening = null;
			if (m_OpenInfoScr != null)
			{
				m_OpenInfoScr.RestartTitle();
			}
		}

		private void NameEvent(string name)
		{

		}
		#endregion

		//ボタンイベント

		#region コイン購入ボタン
		public void OnClickCoinPurchaseButton()
		{
			// The shop type is stored in DontDestroyClass's table before the switch, so it is
			// already set when ShopCoin opens.
			DontDestroyClass.ParamTable(this, "SHOP_COIN_TYPE", ShopCoin.eShopCoinType.eShopCoinApplo);
			GotoNext("ShopCoin", false);
		}
		#endregion

		#region コイン購入ボタン
		public void OnClickCoinPurchaseButtonGacha()
		{
			DontDestroyClass.ParamTable(this, "SHOP_COIN_TYPE", ShopCoin.eShopCoinType.eShopGachaTicket);
			GotoNext("ShopCoin", false);
		}
		#endregion
		#region チケット購入ボタン
		public void OnClickTicketPurchaseButton()
		{
			GotoNext("ShopItem", false);
		}
		#endregion

		#region アイテムの確認
		public void OnClickConsumptionItemListButton()
		{
			GotoNext("ConsumptionItemList", false);
		}
		#endregion
		#region トグルボタン系
		/// <summary>
		/// シーン切り替え
		/// </summary>
		/// <param name="sceneName"></param>
		public void OnClickMenu(string sceneName)
		{
			bool nextFlag = false;

			// 前に押したボタンと同じか
			if (!m_OldSceneName.Equals(sceneName))
				nextFlag = true;

			// トグル＝シーン遷移するものが入ってるか
			if (!toggle_Scenes.Contains(sceneName))
				nextFlag = true;

			// トークとタイムラインはボタンを連打されると、トークになったり上だったり下だったりして、どっちか分からなくなるので、対策
			if (sceneName == "MyPage" && !m_MyPage.activeSelf)
				nextFlag = true;

			// 戻るで閉じたページのタブは、もう一度開く
			if (!SceneManager.GetSceneByName(sceneName).isLoaded)
				nextFlag = true;

			if (nextFlag && !GameManager.Instance.TouchMask(true))
			{
				m_OldSceneName = sceneName;

				DontDestroyClass.ParamTable(this, KEY_MAINCALL, true);
				GotoNext(sceneName, false);

				if (sceneName == "Timeline")
				{
					m_TalkIcon.SetActive(false);
				}
				else if( sceneName == "MyPage")
				{
					m_NewIcon.SetActive(false);
				}
				else if(sceneName == "Town")
				{
					m_TownIcon.SetActive(false);
				}
			}
		}
		#endregion

		#region ペット確認ボタン
		public void OnClickPetBuffButton()
		{
			GotoNext("PetBuff", false);
		}
		#endregion

		#region ショップ
		public void OnClickShopButton()
		{
			// ほかのページの上に開いたページからは、中継ページを通して上に開く (戻るでそのページに戻る)
			bool over = scene.stateMachine.currentState.GetBehaviour<Game.State.Scene>().mode == LoadSceneMode.Additive;
			GotoNext(over ? "ShopItem" : "ShopList", false);
		}
		#endregion

		#region プロフィール
		public void OnClickMyProfileButton()
		{
			GotoNext("MyProfile", false);
		}
		#endregion

		public void InactiveToggle()
		{
			m_MyPage.SetActive(false);
			m_Town.SetActive(false);
		}

		/// <summary>
		/// Returning true keeps the 3-hour interval entry registered.
		/// </summary>
		bool SesstionCheck(DateTime time, ref IntervalCallback self )
        {
			return true;
        }
		#region 別スクリプト用

		/// <summary>
		/// Projects the status icon for type to a screen point through the master canvas camera,
		/// then into cam's world space. Returns Vector3.zero when there is no table or no entry of
		/// that type.
		/// </summary>
		public Vector3 GetParamWorldPos(eStatusParam.eStatusTypes type, Camera cam)
		{
			Vector3 retval = Vector3.zero;
			if (m_StatusParam != null)
			{
				eStatusParam param = m_StatusParam.FirstOrDefault(p => p.m_Type == type);
				if(param!=null)
				{
					Vector2 point1 = RectTransformUtility.WorldToScreenPoint(m_MasterCanvas.GetComponent<Canvas>().worldCamera, param.m_Icon.transform.position);
					Vector3 point2 = cam.ScreenToWorldPoint(point1);
					return point2;
				}
			}
			return retval;
		}

		/// <summary>
		/// Matches the toggle group's children by exact name and projects the match like
		/// GetParamWorldPos; returns Vector3.zero when no child has that name.
		/// </summary>
		public Vector3 GetBottomWorldPos(string buttonName, Camera cam)
		{
			GameObject[] children = m_BottomToggle.GetChildren();
			GameObject retval = children.FirstOrDefault(b => b.name.Equals(buttonName));
			if (null == retval)
			{
				return Vector3.zero;
			}

			Vector2 point1 = RectTransformUtility.WorldToScreenPoint(m_MasterCanvas.GetComponent<Canvas>().worldCamera, retval.transform.position);
			Vector3 point2 = cam.ScreenToWorldPoint(point1);
			return point2;
		}


		public void LockBottons()
		{
		}

		public void UnLockBottons()
		{
		}


		/// <summary>
		/// 何か情報が入ったらトーストを表示させる常駐監視
		/// </summary>
		void EntryPushToast()
		{
			StartCoroutine(ToastActiveCheck());
		}

		/// <summary>
		/// Clears both indicators: the news icon and, through m_NewMailCallback, the mail
		/// indicator.
		/// </summary>
		public void ResetNewsIcons()
		{
			m_NewIcon.SetActive(false);
			if (m_NewMailCallback != null)
			{
				m_NewMailCallback(false);
			}
		}

		/// <summary>
		/// With m_MyPageFlag set, a GetNews already running is stopped, and the callback it was
		/// given is not invoked; a new fetch then starts with this callback. Otherwise the list is
		/// emptied and the callback runs at once.
		/// </summary>
		public void ReGetNewMails(Action callback)
		{
			ResetNewsIcons();

			if (m_MyPageFlag)
			{
				if (m_ToastMessage != null)
					StopCoroutine(m_ToastMessage);
				m_ToastMessage = StartCoroutine(GetNews(callback));
			}
			else
			{
				m_NewsList.Clear();
				if (callback != null)
				{
					callback();
				}
			}
		}



		/// <summary>
		/// トーストを表示させる処理
		/// </summary>
		/// <returns></returns>
		IEnumerator ToastActiveCheck()
		{
			while (true)
			{
				GameManager gamemgr = GameManager.Instance;
				if (gamemgr.saveData.m_CallbackParam != null)
				{
					gamemgr.saveData.m_CallbackParam = null;
					bool block = false;
					ReGetNewMails(() =>
					{
						block = true;
					});
					yield return new WaitUntil(() => block);
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Fetches Information mails page by page starting from 1, waiting for HttpManager to be
		/// idle before each request and for the reply after it. A null reply or nonzero status ends
		/// the loop, as does next_page 0; for example, page 1 with next_page 2 followed by
		/// next_page 0 makes two requests. Ids in the local read cache are marked read before
		/// filtering, and only unread mails are collected.
		/// </summary>
		IEnumerator GetNews(Action callback)
		{
			m_NewsList.Clear();

			m_PageNo = 1;
			while (true)
			{
				GameManager gamemgr = GameManager.Instance;
				UserData user = gamemgr.userData;
				MailboxData m_Data = null;
				bool received = false;

				yield return new WaitWhile(() => { return SingletonMonoBehaviour<HttpManager>.Instance.isBusy; });

				var wwwform = new WWWForm();
				wwwform.AddField("page", m_PageNo);
				wwwform.AddField("type", (int)MailType.Information);

				Game.Network.Apis.WebRequest<MailboxData>("mailbox/list.json", wwwform, (result) =>
				{
					m_Data = result;
					received = true;
				}, true, false);
				yield return new WaitWhile(() => { return !received; });

				if (m_Data == null || m_Data.status != 0)
					break;

				foreach (var message in m_Data.data.list)
				{
					if (gamemgr.saveData.mInfoCache.Contains(message.id))
					{
						message.read_flag = 1;
					}

					if (message.read_flag == 0)
					{
						m_NewsList.Add(message);
					}

					if (m_NewsList.Count != 0)
					{
						m_NewIcon.SetActive(true);
						foreach (var note in m_NewsList)
						{
							if( note.type != MailType.Friend)
							if (m_NewMailCallback != null)
							{
								m_NewMailCallback(true);
							}
						}
					}
				}

				if (m_Data.data.next_page == 0)
					break;
				m_PageNo++;
			}
			// Cleared before the callback so the callback can safely start another fetch.
			m_ToastMessage = null;
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// id -1 matches any id. Returns true if an entry of that type and id in the list still has
		/// read_flag 0, so entries marked by ReadNewMail no longer count.
		/// </summary>
		public bool CheckNewMail(MailType type, int id = -1)
		{
			bool retval = false;
			for (int cnt = 0; cnt < m_NewsList.Count; cnt++)
			{ 
				MailboxData.Mail note = m_NewsList[cnt];
				bool flag = true;

				if (id == -1)
				{
					flag = true;
				}
				else
				{
					flag = false;
					if (note.id == id)
					{
						flag = true;
					}
				}

				if (note.type == type && flag)
				{
					if (note.read_flag == 0)
					{
						retval = true;
					}
				}				
			}
			return retval;
		}

		/// <summary>
		/// With an empty list, the given ids are sent as they are and type is ignored. Otherwise
		/// only entries of that type are sent (all of them, or those whose id is in inids), and
		/// each is marked read locally before the server replies. Example: ids 3 and 7 build "3,7,"
		/// and are sent as "3,7". Nothing is sent when no id is collected.
		/// </summary>
		public void ReadNewMail(MailType type, List<int> inids = null)
		{
			string ids = string.Empty;

			if (m_NewsList.Count == 0)
			{
				if (inids != null)
				{
					foreach (var id in inids)
					{
						ids += (id.ToString() + ",");
					}
				}
			}
			else
			{
				for (int cnt = 0; cnt < m_NewsList.Count; cnt++)
				{
					MailboxData.Mail note = m_NewsList[cnt];

					if (note.type != type) continue;

					if ( inids == null )
					{
						ids += (note.id.ToString() + ",");
						m_NewsList[cnt].read_flag = 1;
					}
					else
					{
						foreach (var id in inids)
						{
							if (note.id == id)
							{
								ids += (note.id.ToString() + ",");
								m_NewsList[cnt].read_flag = 1;
								break;
							}
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(ids))
			{
				//末尾','削除
				int checkCnt = ids.Length - 1;
				if (ids[checkCnt] == ',')
				{
					ids = ids.Remove(checkCnt);
				}

				WWWForm wwwform = new WWWForm();
				wwwform.AddField("id", ids);
				// The ids go into the GameManager read cache only on status 0; that cache is what
				// GetNews consults on the next fetch.
				Apis.WebRequest<ErrorCode>("mailbox/read.json", wwwform, (result) =>
				{
					if (result != null && result.status == 0)
					{
						//cache thing
						GameManager.instance.ReadSet(ids);
					}
				}, true, true);
			}
		}


		#region サービスシーン移動
		public void AddAlien()
		{
			GotoNext("TutorialNavi3", false);
		}
		#endregion

		#region　それでも何かしたい技術屋の陰謀
		/// <summary>
		/// The first firing is intime after now. The returned entry is the handle RemoveSystemTimer
		/// takes.
		/// </summary>
		public IntervalCallback EntrySystemTimer(System.TimeSpan intime, IntervalCallbackFunc callbackfunc, IntervalCallbackUserFunc userfunc=null )
        {
			IntervalCallback retval = new IntervalCallback();

			 retval.m_latest_time = System.DateTime.Now;
             retval.m_InTime = intime;
             retval.m_AddjustTime = intime;
             retval.m_Callback = callbackfunc;
			 retval.m_UserCallback = userfunc;

             m_TimerCallbacks.Add(retval);

			return retval;
        }
		public bool RemoveSystemTimer(IntervalCallback removedata)
        {
            return m_TimerCallbacks.Remove(removedata);
        }

        /// <summary>
        /// Wakes every 10 seconds of scaled time (WaitForSeconds), despite the constant's name, so
        /// an entry can fire up to about ten seconds after its due time. Entries whose callback
        /// returns false are collected and removed after the pass, so the list is not changed while
        /// it is indexed.
        /// </summary>
        IEnumerator SystemTimer()
        {
            const float update_msec = 10.0f;

            List<IntervalCallback> m_RemoveList = new List<IntervalCallback>();
            while (true)
            {
                DateTime getNowTime = System.DateTime.Now;
                m_RemoveList.Clear();
                for( int i=0;i< m_TimerCallbacks.Count;++i )
                {
                    IntervalCallback getData = m_TimerCallbacks[i];
                    DateTime checkTime = getData.m_latest_time.Add(getData.m_AddjustTime);
                    int flag = checkTime.CompareTo(getNowTime);

					if (flag <= 0)
                    {
						if (!getData.m_Callback(getNowTime,ref getData ))
						{
							m_RemoveList.Add(getData);
						}
                    }
                }
                foreach (IntervalCallback rem in m_RemoveList)
                {
                    m_TimerCallbacks.Remove(rem);
                }

                yield return new WaitForSeconds(update_msec);
            }
        }

		/// <summary>
		/// Reschedules the entry one m_InTime from now (now plus m_InTime minus now), then lets the
		/// user callback decide removal. With no user callback, the entry repeats indefinitely.
		/// </summary>
		bool IntervalTimerCallback(DateTime time , ref IntervalCallback self )
        {
            self.m_latest_time = System.DateTime.Now;
            DateTime tmpTime = self.m_latest_time.Add(self.m_InTime);
            self.m_AddjustTime = tmpTime.Subtract(self.m_latest_time);

			bool retval = true;

			if(self.m_UserCallback!=null )
            {
				retval = self.m_UserCallback(time, ref self);
            }
            return retval;
        }

		IntervalCallback IntervalTimerStart(TimeSpan time , IntervalCallbackUserFunc userfunc=null )
        {
            return EntrySystemTimer(time, IntervalTimerCallback, userfunc);
        }


        /// <summary>
        /// Computes the next 4:00 local time by truncating now to midnight and then adding 4 hours,
        /// or 28 hours when it is already 4:00 or later. Example: 15:30 gives the next day's 4:00,
        /// a wait of 12h30m; 02:10 gives today's 4:00, a wait of 1h50m. It then hands the entry
        /// over to ResetTimerCallback2.
        /// </summary>
        bool ResetTimerCallback(System.DateTime time , ref IntervalCallback self )
        {
            const int reset_hour = 4;
            self.m_latest_time = System.DateTime.Now;
            System.DateTime now_dateTime = System.DateTime.Now;
            System.DateTime c = now_dateTime.AddHours(-now_dateTime.Hour); // 時分秒以下を切り捨て
            c = c.AddMinutes(-c.Minute);
            c = c.AddSeconds(-c.Second);
            c = c.AddMilliseconds(-c.Millisecond);
            if (now_dateTime.Hour < reset_hour)
            {
                c = c.AddHours(reset_hour);
            }
            else
            {
                c = c.AddHours(24 + reset_hour);
            }

            self.m_AddjustTime = c.Subtract(self.m_latest_time);
            self.m_Callback = ResetTimerCallback2;
            return true;
        }

        /// <summary>
        /// Fires at the reset moment: it shows the news icon, sets the LoginBonus and NewsCheck
        /// prefs to 1 and saves them. One minute later it hands back to ResetTimerCallback, which
        /// targets the following day's 4:00, so the two callbacks alternate for good.
        /// </summary>
        bool ResetTimerCallback2(System.DateTime time, ref IntervalCallback self)
        {
            self.m_latest_time = System.DateTime.Now;
			self.m_AddjustTime = new TimeSpan(0, 1, 0);
			self.m_Callback = ResetTimerCallback;
			m_NewIcon.SetActive(true);

			PlayerPrefs.SetInt("LoginBonus", 1);
			PlayerPrefs.SetInt("NewsCheck", 1);
			PlayerPrefs.Save();
			return true;
        }

        /// <summary>
        /// The first reset computation happens about a minute after Awake, plus up to one polling
        /// interval.
        /// </summary>
        void ResetTimer()
        {
			TimeSpan time = new TimeSpan(0, 1, 0);
			EntrySystemTimer(time, ResetTimerCallback);
        }

		/// <summary>
		/// Only hides the icon; the countdown in Update keeps running and will show the icon again
		/// at zero.
		/// </summary>
		public void TownTimerReset()
		{
			m_TownIcon.SetActive(false);
		}

        /// <summary>
        /// On resume (pause false) it sends an empty session check; the reply is ignored.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
			if (!pause)
            {
                WWWForm wwwform = new WWWForm();
                Apis.WebRequest<SessionCheck>("user/sessioncheck.json", wwwform, (SessionCheck result) =>
                {
                }, true, false);

            }
		}
		#endregion
	}
	#endregion
}
