/*
 * Runs the room page in one of two modes: the player's own room, or a visited user's room. Awake
 * chooses the mode by checking whether the shared parameter table holds the "other" key. Awake
 * then chains three requests (talk flag, then user data, then diary and pet status) and runs
 * AwakeInit only after the last one answers; AwakeInit fills the room model, starts pet setup and
 * attaches the avatar. Meanwhile the Start coroutine walks the eInitMode steps (camera intro, mail
 * refresh, tutorial, login bonus, notices) before it lifts the touch mask. Afterwards, Update
 * turns taps into server calls or page changes, and m_StateFlag blocks a second transition until
 * OnStateBack clears it. Swipes or arrow buttons slide the room out, switch to another avatar
 * body, reload its room, status and pet, then slide it back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using System.IO;
using UnityEngine.SceneManagement;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.Room;
using Game.FurnitureShop;
using Game.Page;
using Game.Network;
using Game.Network.Values;
using Game.UI;
using static Game.Network.Apis;

namespace Game
{
	/// <summary>
	/// Mode-specific data lives in isOtherPage and otherUserData. fineStatusData is filled before
	/// AwakeInit and refreshed by UpdateAvatar. The diary, pet meter and icon code all read it, so
	/// it must be set before any of them run.
	/// </summary>
	public class MyPageViewModel : PageBehaviour
	{
		/// <summary>
		/// These are keys into the DontDestroyClass parameter table. If TARGET_OTHER_KEY is
		/// present, the page runs in visiting mode. TARGET_OTHER_USER_DATA_KEY holds the visited
		/// user's OtherUserData. MYPAGE_SCR is where InitLoginBonus stores this instance just
		/// before it opens the LoginBonus page.
		/// </summary>
		public const string TARGET_OTHER_KEY = "other";
		public const string TARGET_OTHER_USER_DATA_KEY = "otherUserData";
		public const string MYPAGE_SCR = "MyPageScr";

		[SerializeField]
		RoomModel model;
		[SerializeField]
		RoomItemView roomItemView;
		[SerializeField]
		HouseItemView houseItemView;
		[SerializeField]
		DecoItemView decoItemView;
		[SerializeField]
		FrameItemView frameItemView;

		[SerializeField]
		AvatarCoordinator myAvatarCoordinator;
		/// <summary>
		/// Holds the coordination built by the most recent InitAvatar call. The swipe code detaches
		/// every item in it before it attaches the next body's outfit, then clears it.
		/// </summary>
		CoordeData coordeData = null;
		[SerializeField]
		Game.Avatar.Avatar myAvatar;
		[SerializeField]
		Pet myPet;

		[SerializeField]
		Vector3 m_MyRoomPosition;

		[SerializeField]
		ZoomCamera zoomCamera;

		[SerializeField]
		GameObject m_myMeter;

		[SerializeField]
		AvatarCoordinator otherAvatarCoordinator;
		[SerializeField]
		Game.Avatar.Avatar otherAvatar;
		[SerializeField]
		Pet otherPet;

		[SerializeField]
		Collider2D diaryCollider;
		[SerializeField]
		Collider2D postCollider;

		[SerializeField]
		GameObject m_NewMail;

		[SerializeField]
		Button questButton;

		[SerializeField]
		GameObject m_BubbleMessage;
		[SerializeField]
		BubbleMessageControl m_BubbleMessageScr;
		[field: SerializeField]
		bool CameraMode { get; set; } = false;

		/// <summary>
		/// Set once in Awake from the parameter table. Nearly every branch in this class depends on
		/// it: true means a visited room, false means the player's own room.
		/// </summary>
		bool isOtherPage { get; set; }
		OtherUserData otherUserData { get; set; }

		[SerializeField]
		Text m_AlienName;
		[SerializeField]
		MyPageKouryu m_Kouryu;
		[SerializeField]
		GameObject m_OtherKouryu;
		[SerializeField]
		Camera m_UICamera;

		bool cameraBubbleStatus = false;

		/// <summary>
		/// Owner id passed to the last PetBait call. PetUpdateParam and PetAction compare it with
		/// the player's own user_id to decide between myPet and otherPet.
		/// </summary>
		int petUserId = 0;

		/// <summary>
		/// Holds the running pet setup coroutine, which sets this field back to null once the pet
		/// is created. AwakeInit and UpdateAvatar stop any coroutine still held here before
		/// starting a new one, and UpdateAvatar waits for the field to become null.
		/// </summary>
		Coroutine m_PetCoroutine = null;

		/// <summary>
		/// Raised before each page change or hand-off to another screen. While it is set, Update
		/// ignores taps and the menu handlers refuse to act. OnStateBack lowers it when the player
		/// returns.
		/// </summary>
		bool m_StateFlag = false;
		/// <summary>
		/// While set, a tap on the player's own avatar is ignored. TalkEnd clears it.
		/// </summary>
		bool m_TalkLock = false;
		/// <summary>
		/// Raised in Awake. It is lowered when the opening camera animation ends, or at once in the
		/// InitAvatar callback if there is no PinchCamera. The CAMERA_WAIT step of Start waits on
		/// it.
		/// </summary>
		bool m_StartLock = false;
		/// <summary>
		/// Set only by LoginBonusEnd. The LOGINBONUS_CALL step of Start waits for it.
		/// </summary>
		bool m_initloginlock = false;

		/// <summary>
		/// Raised only while Update is running. The bottom-menu handlers check it and refuse to act
		/// while it is set.
		/// </summary>
		bool m_UpdateLock = false;
		/// <summary>
		/// Set from the userflag/get.json reply (flag 0 gives false). When true, opening an already
		/// read diary in a visited room keeps the player on this page instead of going to Favorite.
		/// </summary>
		bool m_TalkOnOff = false;

		[SerializeField]
		GameObject m_Debugs;
		[SerializeField]
		GameSystem.GameSystemStatic m_setting;

		[SerializeField]
		GameObject m_TouchMask;

		[SerializeField]
		RawImage m_NotCare;
		[SerializeField]
		RawImage m_NotReadDiary;
		[SerializeField]
		Texture2D m_NikkiDiary;
		[SerializeField]
		Texture2D m_NikkiNotice;

		[SerializeField]
		GameObject m_UI;
		[SerializeField]
		GameObject m_Icons;
		[SerializeField]
		GameObject m_Gacha1;
		#region debug
		[SerializeField]
		GameSystem.GameSystemStatic m_GameSystemStatic;
		#endregion
		/// <summary>
		/// Diary and pet status from userfine/getfine.json. footstamp[0] drives the diary animation
		/// and badges, and pet_list and pet_bonus_count drive the pet meter.
		/// </summary>
		FineStatusData fineStatusData { get; set; } = null;

		[SerializeField]
		PinchCamera m_PinchCameraScr;
		Coroutine m_StartInfomationScene;
		List<InfoData.Info> m_InfoList = new List<InfoData.Info>();
		/// <summary>
		/// During start-up, an unread notice is opened in the web view only if its category_id is
		/// in this list. The list is fixed at 3 and 4.
		/// </summary>
		List<int> m_OpenInfoCategoryList = new List<int>() { 3,4 };

		
		#region name

		/// <summary>
		/// Steps of the Start state machine, in the order they run: CAMERA_WAIT, WAIT_NEWS,
		/// TUTORIAL_CHECK, then LOGINBONUS_CHECK, which goes to LOGINBONUS_CALL or LOGINBONUS_WAIT,
		/// then NEWS_CHECK, POST_CALL, START_END and START_FINISH. TUTORIAL_CHECK can jump straight
		/// to START_END. START_FINISH ends the loop.
		/// </summary>
		enum eInitMode
		{
			CAMERA_WAIT,
			WAIT_NEWS,
			TUTORIAL_CHECK,
			LOGINBONUS_CHECK,
			LOGINBONUS_WAIT,
			LOGINBONUS_CALL,
			NEWS_CHECK,
			POST_CALL,
			START_END,
			START_FINISH,
		};
		#endregion
		
		eInitMode m_StartMode;

		bool m_LoginBonus = false;
		/// <summary>
		/// Static flag raised while the info/list request in StartInfomationScene is outstanding.
		/// The request callback lowers it whatever the status was.
		/// </summary>
		public static bool infoEndLock
		{
			get;
			set;
		}

		/// <summary>
		/// Set by taps that raise the touch mask before leaving the page. OnStateBack lowers the
		/// mask only when this is set, then clears it.
		/// </summary>
		bool StateBackReset = false;

		/// <summary>
		/// Returns the mask's state from before the call. For example, with the mask showing,
		/// TouchMaskOnOff(false) hides it and returns true.
		/// </summary>
		bool TouchMaskOnOff( bool f )
		{
			bool ret = m_TouchMask.activeSelf;
			m_TouchMask.SetActive( f );
			return ret;
		}
		bool TouchMaskState(  )
		{
			return m_TouchMask.activeSelf;
		}

		#region page_proc
		/// <summary>
		/// Re-reads the avatar count for swiping, subscribes to new-mail notices, enables pinch
		/// zoom and starts the page music. OnStateEnd undoes the subscription and the zoom.
		/// </summary>
		public override void OnStateBegin()
		{
			SwipeInitialize();
			Main.Instance.m_NewMailCallback += NewMailCallBack;

			base.OnStateBegin();
			zoomCamera.GetComponent<PinchCamera>().enabled = true;
			CheckDebugWindow();
			Game.Audios.PlayBgm( (int)Audios.Bgm.Mypage, true );
		}
		
		void CheckDebugWindow()
		{
		}

		/// <summary>
		/// Unsubscribes from new-mail notices so the hidden page no longer toggles its icon. It
		/// also disables pinch zoom, pauses the bubble messages and hides the swipe panel.
		/// </summary>
		public override void OnStateEnd()
		{
			base.OnStateEnd();
			Main.Instance.m_NewMailCallback -= NewMailCallBack;
			Main.Instance.ResetNewsIcons();
			zoomCamera.GetComponent<PinchCamera>().enabled = false;
			m_BubbleMessageScr.m_Pause = true;
			SwipeExit();
		}

		/// <summary>
		/// Runs when the player returns from a page this one opened. It restarts swipe and bubble
		/// state and, on the player's own page only, reloads the current body's room through
		/// ReturnMyRoom. It clears m_StateFlag so taps and menu buttons work again. It then
		/// re-subscribes to mail notices and refreshes the mail list.
		/// </summary>
		public override void OnStateBack()
		{
			base.OnStateBack();
			SwipeInitialize();
			m_BubbleMessageScr.RestartSetupFlag();
			ReturnMyRoom();
			m_StateFlag = false;
			CheckDebugWindow();
			if ( StateBackReset == true )
			{
				TouchMaskOnOff( false );
				StateBackReset = false;
			}
			Main.Instance.m_NewMailCallback += NewMailCallBack;
			Main.Instance.ReGetNewMails(null);

		}
		void OpenDebug()
		{
			m_Debugs.SetActive( true );
		}
		void CloseDebug()
		{
			m_Debugs.SetActive( false );
		}
	#endregion

		/// <summary>
		/// Both avatars receive level events while this component is enabled. The subscription is
		/// skipped if no GameManager instance exists, and OnDisable removes it the same way.
		/// </summary>
		void OnEnable()
		{
			if(GameSystem.GameManager.Instance)
			{
				GameSystem.GameManager.Instance.levelEvent += myAvatar.OnLevelEvent;
				GameSystem.GameManager.Instance.levelEvent += otherAvatar.OnLevelEvent;
			}
		}

		void OnDisable()
		{
			if(GameSystem.GameManager.Instance)
			{
				GameSystem.GameManager.Instance.levelEvent -= myAvatar.OnLevelEvent;
				GameSystem.GameManager.Instance.levelEvent -= otherAvatar.OnLevelEvent;
			}
		}

		/// <summary>
		/// Set by StartInfomationScene when at least one unread notice was found. The NEWS_CHECK
		/// step then opens the Post page.
		/// </summary>
		internal bool m_OpenPost;
		/// <summary>
		/// Sets m_StartLock before anything else so that Start's CAMERA_WAIT step waits for the
		/// avatar and camera intro that AwakeInit triggers later.
		/// </summary>
		void Awake()
		{
			GameSystem.GameManager.Instance.TouchMask( false );
			m_StartMode = eInitMode.CAMERA_WAIT;
			m_StartLock = true;
			TouchMaskOnOff( false );
			base.Awake();
			m_Debugs.SetActive( false );
			m_NewMail.SetActive( false );
			CameraMode = false;

			// wwwform feeds userfine/getfine.json and targets the room's owner and room number.
			// userwwwform asks userflag/get.json for the Talk event flag of that same owner.
			WWWForm wwwform = new WWWForm();
			WWWForm userwwwform = new WWWForm ();

			userwwwform.AddField ("key", (int)Game.General.EventKey.Talk);

			// Visiting mode. The owner, room and bubble target all come from otherUserData's main
			// body. Quest and own-room controls are hidden, and the unread-diary badge uses the
			// notice texture.
			if( DontDestroyClass.ParamTable( this ).ContainsKey( TARGET_OTHER_KEY ) )
			{
				
			isOtherPage = true;
			DontDestroyClass.ParamTable<object>( this, TARGET_OTHER_KEY );
			Main.Instance.m_MyPageFlag = false;

			otherUserData = DontDestroyClass.ParamTable<OtherUserData>( this, TARGET_OTHER_USER_DATA_KEY );

			int roomNo = otherUserData.data.userbase.main_body_id;
			wwwform.AddField( "to_user_id", otherUserData.data.GetMainIdList().user_id );

			userwwwform.AddField( "user_id", otherUserData.data.GetMainIdList().user_id );

			wwwform.AddField( "room_no", otherUserData.data.GetRoomList(otherUserData.data.GetMainIdList().body_id).no );
			m_BubbleMessageScr.m_UserID = otherUserData.data.GetMainIdList().user_id;
			m_BubbleMessageScr.m_bodyid = otherUserData.data.GetMainIdList().body_id;
			m_BubbleMessageScr.m_BubblePlate = m_BubbleMessageScr.m_OtherMessage;
			questButton.gameObject.SetActive( false );
			m_Kouryu.gameObject.SetActive( false );
			m_OtherKouryu.SetActive( true );
			m_NotReadDiary.texture = m_NikkiNotice;
			myPet.OffMeter();
			Main.Instance.InactiveToggle();
			otherPet.gameObject.SetActive( false );
			}
			else
			{
			// Own-room mode. The avatar skeleton and pet stay hidden until InitAvatar and InitPet
			// show them, and the unread-diary badge is never shown here.
			isOtherPage = false;
			Main.Instance.m_MyPageFlag = true;
			wwwform.AddField( "to_user_id", GameSystem.GameManager.Instance.userData.userbase.user_id );
			userwwwform.AddField( "user_id", GameSystem.GameManager.Instance.userData.userbase.user_id );
			wwwform.AddField( "room_no", RoomServerDataModel.Instance.GetRoomData().no );
			m_BubbleMessageScr.m_UserID = GameSystem.GameManager.Instance.userData.userbase.user_id;
			m_BubbleMessageScr.m_bodyid = CoordeModel.Instance.BodyId;
			m_BubbleMessageScr.m_BubblePlate = m_BubbleMessageScr.m_MyMessage;
			questButton.gameObject.SetActive( true );
			m_Kouryu.gameObject.SetActive( true );
			m_OtherKouryu.SetActive( false );

			m_NotReadDiary.gameObject.SetActive(false);
			myAvatar.skeletonAnimation.gameObject.SetActive( false );
			myPet.gameObject.SetActive( false );
			}

			m_BubbleMessage.SetActive( true );
			GameSystem.GameManager.Instance.TouchMask( true );
			// The three requests run in a chain: talk flag, then user data, then getfine.
			// AwakeInit runs only after fineStatusData is assigned, because the room views and the
			// pet setup read it.
			WebRequest<FlagCode>("userflag/get.json", userwwwform, (FlagCode result) => 
			{
				if (result.data.flag == 0) 
				{
					m_TalkOnOff = false;
				}
				else 
				{
					m_TalkOnOff = true;
				}
				GameSystem.GameManager.Instance.RequestUserData (delegate(UserData userdata) {
					WebRequest<FineStatusData> ("userfine/getfine.json", wwwform, delegate( FineStatusData data ) 
					{

						fineStatusData = data;
						AwakeInit();
					});
				});

			}, true, true);

			//自分のガシャが出る
			if( (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Gacha) == 0 )
				{
				// The gacha button stays hidden until the Gacha quest bit is set. Update re-checks
				// that bit every frame.
				m_Gacha1.SetActive( false );
				}
		}
		/// <summary>
		/// Fills the room model and attaches the avatars. OnInit is subscribed before
		/// model.Initialize so the views rebuild as soon as the model reports it is ready.
		/// </summary>
		void AwakeInit()
		{
			// OnInitを登録
			model.OnInit += OnInit;
			// データ初期化
			Proto.Room.FurnitureCodeItem[] furnitureCodeList = null;
			if ( isOtherPage )
			{
				var room = otherUserData.data.GetMainIdRoomList();
				// If the main body has no room entry, the visited user's first room is used.
				if ( room == null ) { room = otherUserData.data.room_list[ 0 ]; }
				furnitureCodeList = room.codeList;
				StartCoroutine(OtherPetInit());
				var slot = otherUserData.data.GetMainIdList().slot[0];
				InitAvatar( otherAvatarCoordinator, slot, null );
				m_AlienName.text = otherUserData.data.GetMainIdList().name+" のへや";
			}
			else
			{
				furnitureCodeList = RoomServerDataModel.Instance.furnitureCodeList;
				otherAvatarCoordinator.gameObject.SetActive( false );
				// Keeps the room title in step with alien name changes. The null check covers
				// events that arrive after the label is destroyed, because a destroyed Unity
				// object compares equal to null.
				GameSystem.GameManager.Instance.alienNameEvent += ( name ) =>
				{
					if(m_AlienName != null)
					{
						m_AlienName.text = name+" のへや";
					}
				};
				m_AlienName.text = CoordeModel.Instance.GetNowBodyList.name+" のへや";
			}
			model.Initialize(furnitureCodeList);

			//自分のペット部屋
			if(m_PetCoroutine != null)
			{
			StopCoroutine( m_PetCoroutine );
			}
			// Any earlier pet coroutine is stopped first, so only one coroutine writes
			// m_PetCoroutine.
			m_PetCoroutine = StartCoroutine( MyPetInit() );

			var slot2 = CoordeModel.Instance.getNowActiveSlot();

			// Attaches the player's own avatar. Its callback starts the opening camera animation,
			// whose end callback StartCameraEnd releases m_StartLock. Without a PinchCamera, the
			// lock is released straight away.
			InitAvatar( myAvatarCoordinator, slot2, ( retcode ) =>
										{
				if ( m_PinchCameraScr != null )
				{
					m_PinchCameraScr.m_EndAnimationCallback = StartCameraEnd;
					m_PinchCameraScr.StartCameraAnimator();
				}
				else
				{
					m_StartLock = false;
				}
			} );
		}
		void StartCameraEnd()
		{
			m_StartLock = false;
		}

		/// <summary>
		/// Loops once per eInitMode step until START_FINISH. Each case sets the next mode, and some
		/// cases yield while they wait on flags that other callbacks raise. The touch mask stays up
		/// for the whole sequence and comes down only in START_END.
		/// </summary>
		IEnumerator Start()
		{
			bool wait = false;
			m_initloginlock = false;
			TouchMaskOnOff(true);
			do
			{
				switch( m_StartMode )
				{
				case eInitMode.CAMERA_WAIT:
					yield return new WaitUntil( () => m_StartLock == false );
					m_StartMode = eInitMode.WAIT_NEWS;
					break;
				case eInitMode.WAIT_NEWS:
					if( isOtherPage == false )
					{
						wait = false;
						// Waits until the mail refresh callback fires. This step is skipped in
						// visiting mode.
						Main.Instance.ReGetNewMails( () => wait = true );
						yield return new WaitUntil( () => wait == true );

					}
					m_StartMode = eInitMode.TUTORIAL_CHECK;
					break;
				case eInitMode.TUTORIAL_CHECK:
					if( isOtherPage == false )
					{
						var tutorial = TutorialNaviManager.Instance;
						// If the player has not yet reached MyPageMessageEnd in the tutorial,
						// TutorialNavi2 is loaded additively (only if it is not already present)
						// and the login bonus and notices are skipped.
						if( (int)tutorial.Flag < (int)( TutorialFlag.MyPageMessageEnd ) )
						{
							if( !TutorialNavi2.isInstance )
							{
								GameSystem.GameManager.Instance.TouchMask( false );
								SceneManager.LoadScene( "TutorialNavi2", LoadSceneMode.Additive );
							}
							m_StartMode = eInitMode.START_END;
						}
						else
						{
							m_StartMode = eInitMode.LOGINBONUS_CHECK;
						}
					}
					else
					{
						// In a visited room, while TutorialNavi6 is active and the Visit quest bit
						// is unset, this requests the visit bonus and sets the bit when the reply
						// arrives. Start does not wait for that reply.
						if( TutorialNavi6.isInstance && (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Visit) == 0 )
						{
							WebRequest<ErrorCode>("friend/tutorialroombonus.json", new WWWForm(), (ErrorCode result) => 
							{
								TutorialNaviManager.Instance.QFlag |= TutorialQuestFlag.Visit;
							}, true, true);
						}
						m_StartMode = eInitMode.START_END;
					}
					break;
				case eInitMode.LOGINBONUS_CHECK:
					if( isOtherPage == false )
					{
						// A non-zero LoginBonus preference means the status must be checked.
						// PlayerPrefs.GetInt returns 0 for a missing key, so no check runs until
						// something stores a non-zero value, and InitLoginBonus writes 0 back once
						// the bonus page opens.
						bool firstInitFlag = !( PlayerPrefs.GetInt( "LoginBonus" ) == 0 );
						if( firstInitFlag )
						{
							m_LoginBonus = false;
							m_initloginlock = false;
							m_StartMode = eInitMode.LOGINBONUS_CALL;
							WebRequest<LoginBonusData>( "loginbonus/status.json", new WWWForm(), InitLoginBonus );
						} 
						else
						{
							m_StartMode = eInitMode.LOGINBONUS_WAIT;
						}
					}
					else
					{
						m_StartMode = eInitMode.LOGINBONUS_WAIT;
					}
					break;
				case eInitMode.LOGINBONUS_WAIT:
					// Fixed pause of one second plus one frame when no login bonus call was made.
					yield return new WaitForSeconds(1.0f);
					yield return new WaitForEndOfFrame();
					m_StartMode = eInitMode.NEWS_CHECK;
				break;
				case eInitMode.LOGINBONUS_CALL:
					// Waits for LoginBonusEnd. The extra second is added only when the LoginBonus
					// page was actually opened.
					yield return new WaitUntil( () => m_initloginlock == true );
					if( m_LoginBonus == true )
					{
						yield return new WaitForSeconds(1.0f);
					}
					yield return new WaitForEndOfFrame();
					m_StartMode = eInitMode.NEWS_CHECK;
					break;
				case eInitMode.NEWS_CHECK:
					// Same pattern as LoginBonus: a non-zero NewsCheck value triggers the notices,
					// and it is reset to 0 first so they show only once.
					bool newsCheckFlag = !( PlayerPrefs.GetInt( "NewsCheck" ) == 0 );
					if( newsCheckFlag == true && isOtherPage == false )
					{
						PlayerPrefs.SetInt("NewsCheck", 0);
						PlayerPrefs.Save();
						m_StartInfomationScene = StartCoroutine( StartInfomationScene() );
						yield return new WaitUntil( () => m_StartInfomationScene == null );
						// If unread notices were found, the page moves straight on to Post with
						// the PostNotice view.
						if( m_OpenPost == true )
						{
							DontDestroyClass.ParamTable( this , "POST_STARTUP", this );
							DontDestroyClass.ParamTable( this , "POST_OPENID", "PostNotice" );
							GameSystem.GameManager.Instance.TouchMask( false );
							GotoNext( "Post", false );
						}
					}
					m_StartMode = eInitMode.POST_CALL;
					yield return new WaitForEndOfFrame();
					break;
				case eInitMode.POST_CALL:
					m_StartMode = eInitMode.START_END;
					yield return new WaitForEndOfFrame();
					break;
				case eInitMode.START_END:
					m_StartMode = eInitMode.START_FINISH;
					// Lowers both this page's mask and the GameManager mask, which makes the page
					// interactive.
					TouchMaskOnOff( false );
					GameSystem.GameManager.Instance.TouchMask( false );
					break;
				case eInitMode.START_FINISH:
					break;
				}
			}while( m_StartMode != eInitMode.START_FINISH );

		}

		/// <summary>
		/// Status 0 with dist_status 0 means a bonus is ready. In that case the preference is
		/// zeroed, the data and this instance are stored for the next page, m_LoginBonus is set,
		/// and the LoginBonus page opens. In that case m_initloginlock stays false until
		/// LoginBonusEnd is called. Any other result calls LoginBonusEnd at once, so
		/// LOGINBONUS_CALL moves on.
		/// </summary>
		void InitLoginBonus( LoginBonusData result  )
		{
			m_LoginBonus = false;
			if ( result != null && result.status == 0 )
			{
				if( result.data.dist_status.status == 0)
				{
					PlayerPrefs.SetInt("LoginBonus", 0);
					PlayerPrefs.Save(); 
					DontDestroyClass.ParamTable( this, "LOGIN_BONUS_DATA", result.data );
					DontDestroyClass.ParamTable( this, MYPAGE_SCR, this );
					m_StateFlag = true;

					m_LoginBonus = true;
					GameSystem.GameManager.Instance.TouchMask( false );
					GotoNext( "LoginBonus", false );
				}
				else
				{
					LoginBonusEnd();
				}
			}
			else
			{
				LoginBonusEnd();
			}
		}
		public void LoginBonusEnd()
		{
			m_initloginlock = true;
		}
		/// <summary>
		/// Polls once per frame until the room server data yields a pet, then builds it as the
		/// player's own pet. It finishes by clearing m_PetCoroutine, which ends UpdateAvatar's
		/// wait.
		/// </summary>
		IEnumerator MyPetInit()
		{
			Proto.Room.FurnitureCodeItem petData = null;
			do
			{
				yield return null;
				petData = model.roomServerData.GetRoomPet();
			}
			while( petData == null );
			InitPet( petData, true );
			m_PetCoroutine = null;
		}

		/// <summary>
		/// Waits for the visited user's data and then uses the pet of the main body's room, or of
		/// the first room if the main body has none. It then builds the pet as the visited user's
		/// pet.
		/// </summary>
		IEnumerator OtherPetInit()
		{
			while( otherUserData.data == null )
			{
				yield return null;
			}
			var roomno = otherUserData.data.userbase.main_body_id;
			var roomdata = otherUserData.data.GetRoomList( roomno );
			if(roomdata == null)
			{
				roomdata = otherUserData.data.room_list[ 0 ];
			}
			#region tutorial
			if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
				(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Pet) == 0 )
			{
				// During the TutorialNavi6 pet quest, the bonus count is set equal to the current
				// maximum, so the meter shows as full.
				fineStatusData.data.pet_bonus_count = NowPetBonusMax();
			}
			#endregion
			var petData = roomdata.petData;
			while( petData == null )
			{
				yield return null;
			}
			InitPet( petData, false );
			m_PetCoroutine = null;
		}
		/// <summary>
		/// Entry of fineStatusData.pet_list for the pet built most recently. NowPetBonusMax reads
		/// its bonus_count.
		/// </summary>
		FineStatusData.pet_list m_PetGetInfo { get; set; }
		/// <summary>
		/// Looks up the pet's prefab and category in the master tables, then creates it
		/// asynchronously. The callback shows the matching Pet object, places it, and gives it the
		/// skeleton data from the created item.
		/// </summary>
		void InitPet( Proto.Room.FurnitureCodeItem petData, bool isMyPet )
		{
			var furnitureTable = Master.Room.FurnitureShopIndexMasterData.Instance;
			var petParam = furnitureTable[ petData.furniture_id ];
			var categoryTable = Master.FurnitureShop.FurnitureShopSubCategorysMasterData.ConvertCategory( petParam.category_id );
			// The loop does not break, so if several entries share the furniture_id, the last one
			// wins.
			foreach(var data in fineStatusData.data.pet_list)
			{
				if(data.furniture_id == petData.furniture_id )
				{
					m_PetGetInfo = data;
				}
			}

			Utility.CreateItem( petParam.prefab_name, petData, FurnitureShop.Kind.Pet, categoryTable, false, -1, ( item, code, nocheckattachf ) =>
			{
				var petobj = isMyPet? myPet.gameObject : otherPet.gameObject;
				var pet = isMyPet ? myPet : otherPet;
				var petItem = item as PetItem;
				var petItemData = petItem.detail as PetItemData;
				if( petItemData != null )
				{
					if( isOtherPage == false )
					{
						myPet.gameObject.SetActive( true );
						// On the player's own page, the pet sits 64 units left of its parent and
						// the meter 64 units left of the pet. For example, a parent at x = 0 puts
						// the pet at −64 and the meter at −128. The not-cared badge is placed at x
						// = −64.
						Vector3 pos = myPet.gameObject.transform.position;
						Vector3 vmrs = m_NotCare.gameObject.transform.position;
						vmrs.x = -64;
						m_NotCare.gameObject.transform.position = vmrs;
						Vector3 parpos = myPet.gameObject.transform.parent.position;
						pos = myPet.gameObject.transform.position;
						pos.x = parpos.x - 64;
						myPet.gameObject.transform.position = pos;

						myPet.skeletonAnimation.initialFlipX = true;

						parpos = myPet.gameObject.transform.position;
						pos = m_myMeter.transform.position;
						pos.x = parpos.x - 64;
						m_myMeter.transform.position = pos;
					}
					else
					{
						otherPet.gameObject.SetActive( true );
						Vector3 vmrs = m_NotCare.gameObject.transform.position;
						vmrs.x = -134;
						m_NotCare.gameObject.transform.position = vmrs;
					}
					pet.SetPetData( petobj, petItemData.skeletonRenderer.skeletonDataAsset );
					// Sets the meter only when the pet belongs to the room being shown. Own pet on
					// own page: true ^ false = true. Visited pet on a visited page: false ^ true =
					// true. Own pet on a visited page: true ^ true = false, so no meter.
					if((isMyPet) ^ (isOtherPage == true))
					{
						int max = NowPetBonusMax();
						pet.SetMeter( fineStatusData.data.pet_bonus_count, max );
					}
				}
			} );
		}

		/// <summary>
		/// Builds CoordeData from the slot and attaches it through the given coordinator. Once
		/// attached, a visited avatar is flipped and loops "stay", while the player's own avatar
		/// skeleton is made visible. The callback receives true after attaching, or false at once
		/// when no coordinator is given.
		/// </summary>
		void InitAvatar( AvatarCoordinator coordinator, Proto.User.BodyList.Slot list, System.Action<bool> callback )
		{
			// The flip is reset before attaching and set again only in the visiting branch, so the
			// visited avatar faces the other way only after its outfit is on.
			otherAvatar.skeletonAnimation.Skeleton.FlipX = false;
			if( coordinator != null )
			{
				coordeData = CoordeData.Create( list.avatar_code_data );
				coordinator.AttachCoorde( coordeData, () =>
			   {
					if( isOtherPage == true )
					{
						otherAvatar.skeletonAnimation.Skeleton.FlipX = true;
						otherAvatar.NewPlay( Game.Avatar.Avatar.AnimationTrack.Motion, "stay", true );
					}
					else
					{
						myAvatar.skeletonAnimation.gameObject.SetActive( true );
					}
				   if( callback != null )
					{
						callback( true );
					}
				} );
			}
			else
			{
				if( callback != null )
				{
					callback( false );
				}
			}
		}

		/// <summary>
		/// Plays a stamp sound, zooms in, then plays "smile" followed by "face_stop". After three
		/// seconds it zooms out, and TalkEnd releases m_TalkLock.
		/// </summary>
		IEnumerator Talk()
		{
			bool nextstep = false;
			GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( (int)Audios.Se.Stamp );
			zoomCamera.ZoomIn( () => { nextstep = true; } );
			yield return new WaitUntil(() => nextstep);
			myAvatar.Play( Game.Avatar.Avatar.AnimationTrack.Motion, "smile", false ).Add(Game.Avatar.Avatar.AnimationTrack.Motion, "face_stop", false, 1f );
			yield return new WaitForSeconds( 3.0f );
			zoomCamera.ZoomOut(TalkEnd);
		}

		void TalkEnd()
		{
			m_TalkLock = false;
		}
		void Update()
		{
			// m_UpdateLock stays raised until the end of this method, so the menu handlers refuse
			// to act while it runs.
			m_UpdateLock = true;
			if ( CameraMode == false )
			{
				if ( EasyTouch.current != null)
				{
					if( EasyTouch.current.type == EasyTouch.EvtType.On_SimpleTap )
					{
						if( m_StateFlag == false )
						{
							// Compares the tapped object with the diary, post, pet and avatar
							// objects. Only one of them acts per tap, and the matching branches
							// raise the touch mask and set StateBackReset.
							var pickedObject = EasyTouch.current.GetGesture().pickedObject;
							if( isOtherPage == false )
							{
								var user_id = GameSystem.GameManager.Instance.userData.userbase.user_id;
								if( pickedObject == diaryCollider.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									MyDiaryOpen( user_id );
								}
								else if( pickedObject == postCollider.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									m_StateFlag = true;
									Audios.PlaySe( Audios.Se.OK );
									DontDestroyClass.ParamTable( this, "POST_OPENID", "PostNotice" ) ;
									GotoNext( "Post", false );
								}
								else if( pickedObject == myPet.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									Audios.PlaySe( Audios.Se.Pet );
									//タッチ制御
									var roomid = RoomServerDataModel.Instance.GetRoomData().no;
									OnClickPetCommonProcess( user_id, roomid );
									m_NotCare.gameObject.SetActive(false);
								}
								else if( pickedObject == myAvatar.gameObject && m_TalkLock == false )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									m_StateFlag = true;
									Audios.PlaySe( Audios.Se.OK );
									GotoNext( "MyProfile", false );
								}
							}
							else
							{
								var userdata = otherUserData.data.GetMainIdList();
								var user_id = userdata.user_id;
								if( pickedObject == diaryCollider.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									OtherDiaryOpen( user_id );
								}
								else if( pickedObject == postCollider.gameObject )
								{
									// The post is opened as a mail form only when the visited
									// user_id is at least 10000. Taps on the post below that are
									// ignored.
									if( user_id >= 10000)
									{
										m_StateFlag = true;
										TouchMaskOnOff( true );
										StateBackReset = true;
										Audios.PlaySe( Audios.Se.OK );
										DontDestroyClass.ParamTable( this, "POST_OPENID", "PostMail" );
										DontDestroyClass.ParamTable( this, "POST_OPEN_USERID", user_id );
										GotoNext( "Post", false );
									}
								}
								else if( pickedObject == otherPet.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									Audios.PlaySe( Audios.Se.Pet );
									//タッチ制御
									var room = otherUserData.data.GetRoomList( otherUserData.data.GetMainIdList().body_id );
									var roomid = room.no;
									OnClickPetCommonProcess( user_id, roomid );
									m_NotCare.gameObject.SetActive(false);
								}
								else if( pickedObject == otherAvatar.gameObject )
								{
									TouchMaskOnOff( true );
									StateBackReset = true;
									// Passes the visited user's id and a Mypage_Jump flag so
									// OtherProfile can be opened from here.
									DontDestroyClass.ParamTable( this, "user_id", user_id );
									DontDestroyClass.ParamTable( this, "Mypage_Jump", true );
									m_StateFlag = true;
									Audios.PlaySe( Audios.Se.OK );
									GotoNext( "OtherProfile", false );
								}
							}
						}
					}
				}
			}

			//自分のガシャが出る
			var visible = !((TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Gacha) == 0 );
			// SetActive is called only when the visibility actually changes, so the button shows
			// as soon as the Gacha quest bit is set.
			if( m_Gacha1.activeSelf != visible )
			{
				m_Gacha1.SetActive( visible );
			}
			m_UpdateLock = false;
		}

		/// <summary>
		/// Clears all four item views and rebuilds them from the model: house shelf entries, placed
		/// furniture, decorations and frames. It then refreshes the diary and pet icons. It runs
		/// after model.Initialize and again after each RecreateData on an avatar switch.
		/// </summary>
		void OnInit()
		{
			houseItemView.RemoveItemAndObject();
			roomItemView.RemoveItemAndObject();
			decoItemView.RemoveItemAndObject();
			frameItemView.RemoveItemAndObject();

			#region 家具棚
			var houseViewItemList = new List<HouseItemView.IItem>();
			foreach ( var iItem in model.houseItemDict )
			{
				var houseItem = iItem.Value as HouseItem;
				var detail = houseItem.detail as HouseItemData;
				var houseViewItem = new HouseViewItem()
				{
					skeletonRenderer = detail.skeletonRenderer,
					category = houseItem.category
				};
				houseViewItemList.Add( houseViewItem );
			}
			houseItemView.DataSource = houseViewItemList;
			#endregion

			#region 家具
			foreach ( var iItem in model.roomItemList )
			{
				var roomItemData = iItem.detail as RoomItemData;
				// Each piece of furniture is instantiated and given a polygon collider from its
				// skeleton's bounding box in colliderSlotName. It is then placed at its stored x
				// and y with its footprint and facing.
				var item = GameObject.Instantiate( roomItemData.skeletonObject );
				Utility.CreatePolygonCollider2DByBoundingBox(item.gameObject, item.skeleton, roomItemData.colliderSlotName);
				roomItemView.AddItem( iItem, item, new Vector3(iItem.x, iItem.y, 0), roomItemData.width, roomItemData.depth, iItem.inverse );
			}
			#endregion

			#region デコ
			var decoItemViewList = new List<DecoItemView.IItem>();
			var decoItems = model.decoItemList;
			foreach ( var iItem in decoItems )
			{
				var decoItem = iItem as DecoItem;
				var detail = decoItem.detail as DecoItemData;
				// Each decoration keeps a reference to its model item. DecoViewItem derives its
				// key from that item, and the scale goes through Utility.GetDecoScale.
				var decoItemViewItem = new MyPageViewModel.DecoViewItem()
				{
					skeletonRenderer = detail.getSkeletonRenderer( iItem.decoId ),
					category = detail.category,
					colliderSlotName = detail.getColliderSlotName( iItem.decoId ),
					pos = new Vector2( iItem.x, iItem.y ),
					rotate = iItem.rotate,
					scale = Utility.GetDecoScale( iItem.scale ),
					inverse = iItem.inverse,
					item = iItem
				};
				decoItemViewList.Add( decoItemViewItem );
			}
			decoItemView.DataSource = decoItemViewList;
			#endregion

			#region 額縁
			var frameItemViewList = new List<FrameItemView.IItem>();
			foreach(var iItem in model.frameItemList)
			{
				var frameItem = iItem as FrameItem;
				var detail = frameItem.detail as FrameItemData;
				var frameItemViewItem = new MyPageViewModel.FrameViewItem()
				{
					skeletonRenderer = detail.skeletonRenderer,
					category=frameItem.category
				};
				frameItemViewList.Add( frameItemViewItem );
			}
			frameItemView.DataSource = frameItemViewList;
			#endregion

			UpdateIcons();
		}
		/// <summary>
		/// Reads footstamp[0]. A visit_fine_stamp of 0 means the diary is unread: the diary
		/// skeleton plays "stop" and, in a visited room, the unread badge shows. Otherwise it plays
		/// "open". A visit_pet_stamp of 0 shows the not-cared badge.
		/// </summary>
		void UpdateIcons()
		{
			var skeleton = houseItemView.GetItem( FurnitureShop.Category.HouseDiary ) as SkeletonAnimation;
			var stamp = fineStatusData.data.footstamp[0];
			if ( stamp.visit_fine_stamp == 0 )
			{
				if ( isOtherPage == true )
				{
					m_NotReadDiary.gameObject.SetActive(true);
				}
				skeleton.AnimationName = "stop";
			}
			else
			{
				if ( isOtherPage == true )
				{
					m_NotReadDiary.gameObject.SetActive(false);
				}
				skeleton.AnimationName = "open";
			}

			if( stamp.visit_pet_stamp == 0 )
			{
				m_NotCare.gameObject.SetActive( true );
			}
			else
			{
				m_NotCare.gameObject.SetActive( false );
			}
		}

		#region BottomMenu

		/// <summary>
		/// The bottom-menu handlers share this guard. They act only when no transition is pending
		/// and Update is not running, and they set m_StateFlag before GotoNext so a double tap
		/// cannot open the page twice.
		/// </summary>
		public void OnClickQuestListButton()
		{
			if( m_StateFlag == false && m_UpdateLock == false)
			{
				m_StateFlag = true;
				GotoNext("Quest", false);
			}
		}

		public void OnClickEtc()
		{
			if( m_StateFlag == false && m_UpdateLock == false)
			{
				m_StateFlag = true;
				GotoNext("Option", false);
			}
		}

		public void OnClickGacha()
		{
			if( m_StateFlag == false && m_UpdateLock == false)
			{
				m_StateFlag = true;
				GotoNext("Gacha", false);
			}
		}
		public void OnClickShop()
		{
			if( m_StateFlag == false && m_UpdateLock == false)
			{
				m_StateFlag = true;
				GotoNext("ShopList", false);
			}
		}

		public void OnReturnButton()
		{
			if( m_StateFlag == false && m_UpdateLock == false)
			{
				m_StateFlag = true;
				GotoNext("MyPage", false);
			}
		}

		/// <summary>
		/// Unlike the other menu handlers, this one has no guard.
		/// </summary>
		public void OnClickAnimationDebugButton( )
		{
			m_StateFlag = true;
			GotoNext( "DebugAnimation", false );
		}

		/// <summary>
		/// Enables photo mode. Update stops acting on taps, multi-touch is enabled, the mode's side
		/// button is hidden, and the top and bottom bars are told to leave the screen.
		/// OnClickNormalModeButton reverses each of these steps.
		/// </summary>
		public void OnClickPhotoModeButton()
		{
			if( m_StateFlag == false && m_UpdateLock == false && CameraMode == false)
			{
				CameraMode = true;
				Input.multiTouchEnabled = true;
				if( isOtherPage == false )
				{
					questButton.gameObject.SetActive(false);
				}
				else
				{
					m_OtherKouryu.SetActive( false );
				}
				Main.Instance.TopScreenOutCheck(true);
				Main.Instance.BottomScreenOutCheck(true);
			}
		}
		public void OnClickNormalModeButton()
		{
			if( m_StateFlag == false && m_UpdateLock == false && CameraMode == true)
			{
				Input.multiTouchEnabled = false;
				CameraMode = false;
				if( isOtherPage == false )
				{
					questButton.gameObject.SetActive(true);
				}
				else
				{
					m_OtherKouryu.SetActive( true );
				}
				Main.Instance.TopScreenOutCheck(false);
				Main.Instance.BottomScreenOutCheck(false);
			}
		}
			/// <summary>
			/// Takes and shares a screenshot. It does not check CameraMode or m_StateFlag.
			/// </summary>
			public void OnClickCameraButton()
		{
			StartCoroutine(LoadScreenshot());
		}
		/// <summary>
		/// The UI camera is disabled, and waiting for the end of the frame lets the frame render
		/// without UI before ReadPixels copies the full screen. The PNG always goes to the same
		/// photo.png path, replacing the previous shot. The UI returns after one second, then the
		/// texture is destroyed and the share sheet opens.
		/// </summary>
		IEnumerator LoadScreenshot()
		{
			//UI使わないようにする。
			m_UICamera.enabled = false;
			yield return new WaitForEndOfFrame();
			Texture2D texture = new Texture2D(Screen.width, Screen.height);
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			texture.Apply();

			byte[] bytes = texture.EncodeToPNG();
			string fileName = Application.persistentDataPath + "/" + "photo.png";
			File.WriteAllBytes(fileName, bytes);
			yield return new WaitForSeconds(1.0f);
			m_UICamera.enabled = true;
			Object.DestroyImmediate(texture);
			shareText("今日も一日宇宙人☆", fileName);
		}
		/// <summary>
		/// Builds an Android ACTION_SEND intent carrying the body as EXTRA_TEXT. If a path is given
		/// and the file exists, it adds that file's Uri as EXTRA_STREAM, then starts the intent
		/// from Unity's current activity.
		/// </summary>
		public void shareText(string body, string image)
		{
			AndroidJavaClass clsIntent = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject objIntent = new AndroidJavaObject("android.content.Intent");
			objIntent.Call<AndroidJavaObject>("setAction", clsIntent.GetStatic<string>("ACTION_SEND"));
			objIntent.Call<AndroidJavaObject>("setType", "text/plain");
			objIntent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_TEXT"), body);

			// 画像添付
			if (!string.IsNullOrEmpty(image))
			{
				AndroidJavaClass clsUri = new AndroidJavaClass("android.net.Uri");
				AndroidJavaObject objFile = new AndroidJavaObject("java.io.File", image);
				AndroidJavaObject objUri = clsUri.CallStatic<AndroidJavaObject>("fromFile", objFile);
				bool isFileExist = objFile.Call<bool>("exists");
				if (isFileExist)
				{
					objIntent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_STREAM"), objUri);
				}
			}
			var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", objIntent);
		}


		void OnResult(SWorker.SocialWorkerResult res)
		{
			
		}
		#endregion

		void OnClickPetCommonProcess( int user_id, int roomid )
		{
			PetBait( user_id, roomid );
		}

		/// <summary>
		/// Reading an unread diary (stamp 0) first calls userfine/fine.json. Once the diary is
		/// read, the callback runs with null and no request is made. In both cases the player then
		/// moves to Favorite for the current body.
		/// </summary>
		void MyDiaryOpen(int user_id)
		{
			System.Action<FineData> myDiaryResultAct = ( FineData result ) =>
			{
				if ( result != null && result.status == 0 )
				{
					var skeleton = houseItemView.GetItem( FurnitureShop.Category.HouseDiary ) as SkeletonAnimation;
					skeleton.AnimationName = "open";
					fineStatusData.data.footstamp[0].visit_fine_stamp = 1;
					GameSystem.GameManager.Instance.AddLevel( result.data.level_info );
				}

				Audios.PlaySe( Audios.Se.Diary );
				DontDestroyClass.ParamTable( this, "USER_ID", user_id );
				DontDestroyClass.ParamTable( this, "BODY_ID", CoordeModel.Instance.GetNowBodyList.body_id );
				DontDestroyClass.ParamTable( this, "ALIEN_NAME", CoordeModel.Instance.GetNowBodyList.name );
				GotoNext( "Favorite", false );
				m_StateFlag = true;
			};

			// On success, the stamp is set to 1 locally, so later taps skip the request until
			// getfine is fetched again.
			if ( fineStatusData.data.footstamp[ 0 ].visit_fine_stamp == 0 )
			{
				var wwwform = new WWWForm();
				wwwform.AddField( "to_user_id", user_id );
				WebRequest<FineData>( "userfine/fine.json", wwwform, myDiaryResultAct, true, true );
			}
			else
			{
				myDiaryResultAct( null );
			}
		}


		/// <summary>
		/// For an unread diary, status 0 updates stamina and shows a confirmation dialog; only when
		/// that dialog closes is the diary marked read. Status -13 offers a yes/no dialog that
		/// leads to ConsumptionItemList. A null result (diary already read) goes to Favorite unless
		/// m_TalkOnOff is set. The mask is lowered in every case.
		/// </summary>
		void OtherDiaryOpen(int user_id )
		{
			System.Action<FineData> otherDiaryResultAct = ( FineData result ) =>
			{
				if ( result != null )
				{
					if ( result.status == 0 )
					{
						//新規読み
						Audios.PlaySe( Audios.Se.Diary_First );
						// The stamina refill time is parsed with the invariant culture, so the
						// result does not depend on the device's locale.
						GameSystem.GameManager.Instance.SetStamina( result.data.stamina, System.DateTime.Parse( result.data.max_stamina_date, System.Globalization.CultureInfo.InvariantCulture ) );
						GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox( Texts.get( Texts.Category.MyPage, Texts.Family.Dialog, 4 ), () =>
						{
						var skeleton = houseItemView.GetItem( FurnitureShop.Category.HouseDiary ) as SkeletonAnimation;
						skeleton.AnimationName = "open";
						m_NotReadDiary.gameObject.SetActive(false);

						otherAvatar.Play( Game.Avatar.Avatar.AnimationTrack.Motion, "09_tanoshi5_oohashagi", false );
						
						fineStatusData.data.footstamp[0].visit_fine_stamp = 1;
						GameSystem.GameManager.Instance.AddLevel( result.data.level_info );
						if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
							(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Diary) == 0 )
						{
							TutorialNaviManager.Instance.SaveQFlag( TutorialQuestFlag.Diary, () => { } );
						}
						} );
					}
					else if ( result.status == -13 )
					{
						//HOST '新規よみ' チケット不足
						GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( 21 );
						GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenYesNoDialogBox( Texts.get( Texts.Category.MyPage, Texts.Family.Dialog, 2 ), () =>
							{
								m_StateFlag = true;
								TouchMaskOnOff( true );
								StateBackReset = true;
							GotoNext("ConsumptionItemList", false);
						}, null );
					}
				}
				else
				{
					if( m_TalkOnOff == false ){
					Audios.PlaySe( Audios.Se.Diary );
					DontDestroyClass.ParamTable( this, "USER_ID", user_id );
					DontDestroyClass.ParamTable( this, "BODY_ID", otherUserData.data.GetMainIdList().body_id );
					DontDestroyClass.ParamTable( this, "ALIEN_NAME", otherUserData.data.GetMainIdList().name );
					m_StateFlag = true;
					GotoNext( "Favorite", false );
					}
					// m_StateFlag ends up true only when the Favorite page was opened. With
					// m_TalkOnOff set, taps keep working on this page.
					m_StateFlag = ( m_TalkOnOff == false );
				}
				TouchMaskOnOff( false );

			};
			if ( fineStatusData.data.footstamp[ 0 ].visit_fine_stamp == 0 )
			{
				var wwwform = new WWWForm();
				wwwform.AddField( "to_user_id", user_id );
				WebRequest<FineData>( "userfine/fine.json", wwwform, otherDiaryResultAct, true, true );
			}
			else
			{
				// For an already read diary of a user whose id is below 10000, the tap only lowers
				// the mask. In both cases the TutorialNavi6 diary quest bit is saved if it was
				// still unset.
				if(user_id < 10000)
				{
					
				TouchMaskOnOff( false );
				}
				else{
					otherDiaryResultAct( null );
				}
				#region tutorial
				if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
					(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Diary) == 0 )
				{
					TutorialNaviManager.Instance.SaveQFlag( TutorialQuestFlag.Diary, () => { } );
				}
				#endregion
			}
		}

		/// <summary>
		/// Shows the loading indicator and sends the feed request to one of three endpoints.
		/// pet/tutorialadd is used during the TutorialNavi6 pet quest or before TutorialNavi2
		/// reaches Pet. pet/tutorialpetbonus is used before TutorialNavi2 reaches PetBonus. pet/add
		/// is used otherwise. PetResult handles every reply.
		/// </summary>
		void PetBait( int userid, int roomid )
		{
			GameSystem.UI.Loading.StartLoading();
			petUserId = userid;
			var wwwform = new WWWForm();
			wwwform.AddField( "to_user_id", petUserId );
			wwwform.AddField( "room_no", roomid );
			#region tutorial
			if (( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
				(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Pet) == 0 ) ||
				( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance && (int)TutorialNaviManager.Instance.Flag < (int)TutorialFlag.Pet ) )
			{
				WebRequest<PetBaitData>( "pet/tutorialadd.json", wwwform, PetResult, true, true );
			}
			else
			if ( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance && (int)TutorialNaviManager.Instance.Flag < (int)TutorialFlag.PetBonus )
			{
				WebRequest<PetBaitData>( "pet/tutorialpetbonus.json", wwwform, PetResult, true, true );
			}
			else
			{
				WebRequest<PetBaitData>( "pet/add.json", wwwform, PetResult, true, true );
			}
			#endregion
		}

		/// <summary>
		/// Status 0 either shows a bonus result or goes straight to PetAction. Status -13 and
		/// status -1001 each open a dialog. Whatever the branch, the mask and loading indicator are
		/// cleared on return, while any dialog opened here is still showing.
		/// </summary>
		void PetResult( PetBaitData result )
		{
			var gamemgr = GameSystem.GameManager.Instance;
			if ( result != null )
			{
				if ( result.status == 0 )
				{
					{
						if ( result.data.pet_bonus_receive_flag == true )
						{
							#region tutorial
							if ( isOtherPage == false && GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance && (int)TutorialNaviManager.Instance.Flag < (int)TutorialFlag.PetBonus )
							{
								GameSystem.GameManager.Instance.saveData.tutorial_quest = result.data.quest.quest_info;
								GameSystem.GameManager.Instance.WriteSaveData();
								TutorialNaviManager.Instance.SaveFlag( TutorialFlag.PetBonus, () =>
								{
								} );
							}
							#endregion
							GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( 23 );
							// The PetBuffResult prefab is loaded from Resources and shows the one
							// bonus item. When it closes, the item list is fetched again.
							// PetAction runs only if that fetch succeeded, but AddLevel runs
							// either way.
							GameObject page = Instantiate( Resources.Load( "Prefab/Result/PetBuffResult" ) ) as GameObject;
							page.SetActive(true);
							var resultplate = page.GetComponent<ResultBase>();
							var resitem = new List<ResultItem.ResultInfo>();
							var iteminfo = new ResultItem.ResultInfo() { item_id = result.data.pet_bonus_item_info.item_id, name = result.data.pet_bonus_item_info.name, count = result.data.pet_bonus_item_info.count, itemtype = ItemType.Consume };
							resitem.Add( iteminfo );
							resultplate.Initialize( resitem.ToArray(), Texts.get(Texts.Category.MyPage, Texts.Family.Dialog, 3 ), () =>
							{
								gamemgr.GetItemList( ( success ) =>
								{
									if ( success )
									{
										PetAction( result );
										if ( isOtherPage == false )
										{
											if ( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance && (int)TutorialNaviManager.Instance.Flag < (int)TutorialFlag.PetBonusEnd )
											{
												TutorialNaviManager.Instance.Flag = TutorialFlag.PetBonusEnd;
											}
											
										}
										else
										{
											if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
												(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Pet) == 0 )
											{
												TutorialNaviManager.Instance.SaveQFlag( TutorialQuestFlag.Pet, () => { } );
											}
										}
									}
									gamemgr.AddLevel( result.data.level_info );
								} );
							} );
						}
						else
						{
							#region Se
							GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( 23 );
							#endregion
							if ( isOtherPage == false )
							{
								if ( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance && (int)TutorialNaviManager.Instance.Flag < (int)TutorialFlag.Pet )
								{
									GameSystem.GameManager.Instance.saveData.tutorial_quest = result.data.quest.quest_info;
									GameSystem.GameManager.Instance.WriteSaveData();
									TutorialNaviManager.Instance.SaveFlag( TutorialFlag.Pet, () => { } );
								}
							}
							else
							{
								if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
									(TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Pet) == 0 )
								{
									TutorialNaviManager.Instance.SaveQFlag( TutorialQuestFlag.Pet, () => { } );
								}
							}
							PetAction( result );
						}
					}
				}
				else if ( result.status == -13 ) //エラー
				{
					GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( 21 );
					GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenYesNoDialogBox( Texts.get(Texts.Category.MyPage, Texts.Family.Dialog, 2 ), () =>
								{
								m_StateFlag = true;
								TouchMaskOnOff( true );
								StateBackReset = true;
						GotoNext("ConsumptionItemList", false);
					}, null );
				}
				else if ( result.status == -1001 )
				{
					// For status -1001, closing the OK dialog moves the tutorial forward. On the
					// player's own page under TutorialNavi2 it saves Pet, or PetBonus and then
					// sets PetBonusEnd. In a visited room under TutorialNavi6 it saves the Pet
					// quest bit.
					GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe( 21 );
					GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox( Texts.get(Texts.Category.MyPage, Texts.Family.Dialog, 0 ), () =>
					{
						var tmgr = TutorialNaviManager.Instance;
						if ( isOtherPage == false )
						{
							if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi2>.isInstance )
							{
								if ( (int)tmgr.Flag < (int)TutorialFlag.Pet )
								{
									tmgr.SaveFlag( TutorialFlag.Pet, () => { } );
								}else
								if( (int)tmgr.Flag < (int)TutorialFlag.PetBonus)
								{
									tmgr.SaveFlag( TutorialFlag.PetBonus, () => { tmgr.Flag=TutorialFlag.PetBonusEnd; } );
								}
							}
						}
						else
						{
							if( GameSystem.Pattern.SingletonMonoBehaviour<TutorialNavi6>.isInstance &&
								(tmgr.QFlag & TutorialQuestFlag.Pet ) == 0 )
							{
								tmgr.SaveQFlag( TutorialQuestFlag.Pet, () => { } );
							}
						}
					} );
				}
			}
			TouchMaskOnOff( false );
			GameSystem.UI.Loading.EndLoading();
		}
		/// <summary>
		/// Applies the feed reply to the game state: level, coins and stamina. It then sets the
		/// meter of the pet chosen by petUserId to the new bonus count against NowPetBonusMax.
		/// </summary>
		void PetUpdateParam( PetBaitData result )
		{
			Pet pet = petUserId == GameSystem.GameManager.Instance.userData.userbase.user_id ? myPet : otherPet;
			GameSystem.GameManager.Instance.AddLevel( result.data.level_info );
			GameSystem.GameManager.Instance.AddCoin( result.data.add_coin, true );
			GameSystem.GameManager.Instance.SetStamina( result.data.stamina, System.DateTime.Parse( result.data.max_stamina_date, System.Globalization.CultureInfo.InvariantCulture ) );
			int max = NowPetBonusMax();
			pet.SetMeter( result.data.pet_bonus_count, max );
		}
		/// <summary>
		/// The stats and meter are updated before the joy animation plays on the same pet.
		/// </summary>
		void PetAction( PetBaitData result )
		{
			PetUpdateParam( result );
			Pet pet = petUserId == GameSystem.GameManager.Instance.userData.userbase.user_id ? myPet : otherPet;
			pet.Joy();
		}

		/// <summary>
		/// Sends a command to debug/command.json and ignores the reply. The buttons below follow
		/// the same pattern with other commands and fields, most of them filled with the player's
		/// own user_id.
		/// </summary>
		public void OnClickItemAllButton()
		{
			WWWForm wwwform = new WWWForm();
			wwwform.AddField( "command", "allitem" );
			WebRequest<ErrorCode>( "debug/command.json", wwwform, ( ErrorCode indata2 ) => { }, true, false );
		}
		public void OnClickPetStatusReset()
		{
			var pet = model.roomServerData.GetRoomPet();
			if ( pet != null )
			{
				var id = 1;
				var inventoryid = pet.id;
				id = GameSystem.GameManager.Instance.userData.userbase.user_id;
				WWWForm wwwform = new WWWForm();
				wwwform.AddField( "command", "pet_add_reset" );
				wwwform.AddField( "user_id", id );
				wwwform.AddField( "to_user_id", id );
				WebRequest<ErrorCode>( "debug/command.json", wwwform, ( ErrorCode indata2 ) => { }, true, false );
			}
		}
		public void OnClickPetStatusMax()
		{
			var pet = model.roomServerData.GetRoomPet();
			if ( pet != null )
			{
				var inventoryid = pet.id;
				WWWForm wwwform = new WWWForm();
				var id = GameSystem.GameManager.Instance.userData.userbase.user_id;
				// The count sent is NowPetBonusMax, so the pet's bonus count is set to the meter's
				// maximum.
				var petmax = NowPetBonusMax();
				wwwform.AddField( "command", "pet_bonus_count" );
				wwwform.AddField( "user_id", id );
				wwwform.AddField( "count", petmax );
				wwwform.AddField( "inventory_id", inventoryid );
				WebRequest<ErrorCode>( "debug/command.json", wwwform, ( ErrorCode indata2 ) => { }, true, false );
			}
		}
		public void OnClickPetBuffReset()
		{
			var pet = model.roomServerData.GetRoomPet();
			if ( pet != null )
			{
				var id = 1;
				var inventoryid = pet.id;
				id = GameSystem.GameManager.Instance.userData.userbase.user_id;
				WWWForm wwwform = new WWWForm();
				wwwform.AddField( "command", "bonus_reset" );
				wwwform.AddField( "user_id", id );
				WebRequest<ErrorCode>( "debug/command.json", wwwform, ( ErrorCode indata2 ) => { }, true, false );
			}
		}
		public void OnClickDayBonusReset()
		{
			var id = 1;
			id = GameSystem.GameManager.Instance.userData.userbase.user_id;
			WWWForm wwwform = new WWWForm();
			wwwform.AddField( "command", "login_bonus_reset" );
			wwwform.AddField( "user_id", id );
			wwwform.AddField( "day", 1 );
			WebRequest<ErrorCode>( "debug/command.json", wwwform, ( ErrorCode indata2 ) => { }, true, false );
		}
		public void OnClickPushTest()
		{
			GotoNext( "DebugPushControl", false );
		}

		void CheckTap( Gesture gesture )
		{
		}

		#region ペットご褒美
		void OnClickPetBuffButton( )
		{
			GotoNext( "PetBuff", false );
		}
		#endregion

		/// <summary>
		/// Sends the exp command with level 1 and exp 49. When the server replies, it sends a
		/// bonus_reset command.
		/// </summary>
		public void OnClickLevelExpSetup()
		{
			var wwwform = new WWWForm();
			wwwform.AddField( "command", "exp" );
			wwwform.AddField( "lv", 1 );
			wwwform.AddField( "exp", 49);
			WebRequest<ErrorCode>("debug/command.json", wwwform, (ErrorCode indata2 )=>{
				var id = 1;
				id = GameSystem.GameManager.Instance.userData.userbase.user_id;
				wwwform.AddField( "command", "bonus_reset" );
				wwwform.AddField( "user_id", id );
				wwwform.AddField( "to_user_id", id );
				WebRequest<ErrorCode>("debug/command.json", wwwform, (ErrorCode indata3 )=>{}, true, false );
			}, true, false );
		}

		/// <summary>
		/// Shows or hides the new-mail icon. The null check skips it once the icon object has been
		/// destroyed.
		/// </summary>
		void NewMailCallBack(bool flag )
		{
			if ( m_NewMail != null)
			{
				m_NewMail.SetActive( flag );
			}
		}

		/// <summary>
		/// Returns bonus_count from the current pet's pet_list entry, or 10 if InitPet has not
		/// found one yet.
		/// </summary>
		int NowPetBonusMax()
		{
			int max= 10;
			if( m_PetGetInfo != null)
			{
				max = m_PetGetInfo.bonus_count;
			}
			return max;
		}

		#region Info
		
		/// <summary>
		/// Waits until the HTTP manager is idle, then requests notice category 1 and collects the
		/// entries whose ids are not in the saved read cache. Entries in m_OpenInfoCategoryList are
		/// then shown one after another. Finally it lowers the mask and clears
		/// m_StartInfomationScene, which releases the NEWS_CHECK step.
		/// </summary>
		IEnumerator StartInfomationScene()
		{
			var gamemgr = GameSystem.GameManager.Instance;
			var user = gamemgr.userData;
			var wwwform = new WWWForm();
			wwwform.AddField( "category_id", 1 );
			m_InfoList.Clear();

			yield return new WaitWhile( () => GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.NetWork.HttpManager>.Instance.isBusy );
			infoEndLock = true;
			WebRequest<InfoData>( "info/list.json", wwwform, (InfoData result) =>
			{
				if ( result.status == 0 )
				{
					int count = 0;
					// Each entry is marked read (readflag 1) if its id is in mInfoCache. Only
					// unread entries are kept, so m_InfoList holds just the new notices.
					foreach( var resultinfolist in result.data.info )
					{
						resultinfolist.readflag = 0;
						foreach( var readcache in gamemgr.saveData.mInfoCache)
						{
							if(readcache == resultinfolist.id)
							{
								resultinfolist.readflag = 1;
								break;
							}
						}
						if(resultinfolist.readflag == 0)
						{
							count++;
							m_InfoList.Add( resultinfolist );
						}
					}
				}
				infoEndLock = false;
			} );
			yield return new WaitUntil( () => infoEndLock == false );

			m_OpenPost = false;
			if ( m_InfoList.Count > 0 )
			{
				foreach ( var infoitem in m_InfoList )
				{
					if ( ReadCheck(infoitem.id) == false )
					{
						if( m_OpenInfoCategoryList.Contains( infoitem.category_id ) )
						{
							yield return StartCoroutine(OpenInfoView( infoitem ));
						}
					}
				}
				// m_OpenPost becomes true whenever any unread notice was listed, even if none was
				// in an auto-open category.
				m_OpenPost = true;
			}
			m_TouchMask.SetActive( false );

			m_StartInfomationScene = null;
		}

		bool m_CloseLock = false;
		/// <summary>
		/// Opens the notice URL in the web view and waits for the close callback to lower
		/// m_CloseLock. Only after that does it record the notice as read, so the next one does not
		/// open on top of it.
		/// </summary>
		IEnumerator OpenInfoView(InfoData.Info m_Infodata )
		{
			var gamemgr = GameSystem.GameManager.Instance;
			m_CloseLock = true;
			string url = m_Infodata.url;
			GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Web.WebManager>.Instance.Show( url, () =>
			  {
				  CloseInfo();
			  } );
			yield return new WaitWhile( () => m_CloseLock == true );
			if(gamemgr != null)
			{
				gamemgr.ReadSet( m_Infodata );
			}
		}
		void CloseInfo()
		{
			m_CloseLock = false;
		}
		bool ReadCheck(int id)
		{
			GameSystem.GameManager gamemgr = GameSystem.GameManager.Instance;
			return gamemgr.saveData.mInfoCache.Contains(id);
		}
		/// <summary>
		/// Empties the read-notice cache and saves it, so every notice counts as unread on the next
		/// check.
		/// </summary>
		public void ResetInfoRead()
		{
			GameSystem.GameManager gamemgr = GameSystem.GameManager.Instance;
			gamemgr.saveData.mInfoCache.Clear();
			gamemgr.WriteSaveData();
		}
		#endregion
		
		#region Swipe
		/// <summary>
		/// アバタースワイプ情報
		/// </summary>
		#region SwipeInfomation
		[SerializeField]
		GameObject m_SwipeModel;
		[SerializeField]
		GameObject m_Buttons;
		[SerializeField]
		GameObject m_SwipePanel;
		[SerializeField]
		GameObject m_SwipeMask1;
		[SerializeField]
		GameObject m_SwipeMask2;
		/// <summary>
		/// Slide-out and slide-in durations in seconds for the avatar switch tween.
		/// </summary>
		const float eFOUT_SPEED=0.2f;
		const float eFIN_SPEED = 0.5f;

		/// <summary>
		/// Horizontal distance the room model moves to leave the screen and to enter from the
		/// opposite side.
		/// </summary>
		float m_Width=640f;

		/// <summary>
		/// Raised when a slide begins and cleared when the slide-in tween completes. While it is
		/// set, further swipes and arrow taps are ignored.
		/// </summary>
		bool m_LR_LockFlag;
		int m_NowActiveAvatarindex;
		int m_AvatarMax;
		Vector2 m_StartPos;
		#endregion
		/// <summary>
		/// Saves the model's resting position for the slide-in, counts the bodies the player can
		/// swipe through and finds the current body's index. On a visited page the main body's
		/// position in body_list is used, or 0 if none matches. Swipe controls appear only when
		/// there is more than one body.
		/// </summary>
		void SwipeInitialize()
		{
			m_SwipeMask1.SetActive( false );
			m_SwipeMask2.SetActive( false );
			var rect = m_SwipeModel.GetComponent<Transform>();
			m_StartPos = rect.position;

			if( isOtherPage == false )
			{
				m_AvatarMax = CoordeModel.Instance.BodyListMax;
				m_NowActiveAvatarindex = CoordeModel.Instance.BodyIdtoIndex(CoordeModel.Instance.BodyId);
				IndexControl( 0 );
			}
			else
			{
				m_AvatarMax = otherUserData.data.body_list.Length;
				m_NowActiveAvatarindex = 0;
				for( int j = 0 ; j < m_AvatarMax ; j++ )
				{
					if( otherUserData.data.body_list[ j ].body_id == otherUserData.data.userbase.main_body_id )
					{
						m_NowActiveAvatarindex = j;
						break;
					}
				}
			}
			if( m_AvatarMax > 1 )
			{
				m_Buttons.SetActive( true );
				m_SwipePanel.SetActive( true );
			}
			else
			{
				m_Buttons.SetActive( false );
				m_SwipePanel.SetActive( false );
			}
		}

		void SwipeExit()
		{
			m_SwipePanel.SetActive( false );
		}

		/// <summary>
		/// Wraps around in both directions. With 3 bodies: index 2 + 1 gives (2+3+1)%3 = 0, and
		/// index 0 − 1 gives (0+3−1)%3 = 2. Adding m_AvatarMax keeps the sum non-negative for steps
		/// down to −m_AvatarMax.
		/// </summary>
		public void IndexControl( int addsub )
		{
			m_NowActiveAvatarindex = (m_NowActiveAvatarindex + m_AvatarMax + addsub) % m_AvatarMax; 
		}

		/// <summary>
		/// Holds the running avatar switch. The InitAvatar callbacks in UpdateMyAvatar and
		/// UpdateOtherAvatar set it to null, which happens once the new outfit is attached, not
		/// when UpdateAvatar returns.
		/// </summary>
		Coroutine m_UpdateAvatar;
		/// <summary>
		/// Switches to the body at m_NowActiveAvatarindex. It then fetches that body's diary and
		/// pet status, refreshes the bubble target and icons, and rebuilds the pet. It lowers the
		/// swipe masks only after the new pet coroutine finishes.
		/// </summary>
		IEnumerator UpdateAvatar()
		{
			var wwwform = new WWWForm();
			if( isOtherPage == false )
			{
				yield return StartCoroutine( UpdateMyAvatar() );
				wwwform.AddField( "to_user_id", GameSystem.GameManager.Instance.userData.userbase.user_id );
				wwwform.AddField( "room_no", RoomServerDataModel.Instance.GetRoomData().no );
				m_BubbleMessageScr.m_bodyid = CoordeModel.Instance.BodyId;
			}
			else
			{
				yield return StartCoroutine( UpdateOtherAvatar() );
				wwwform.AddField( "to_user_id", otherUserData.data.body_list[0].user_id );
				wwwform.AddField( "room_no", otherUserData.data.GetRoomList(otherUserData.data.GetMainIdList().body_id).no );
				m_BubbleMessageScr.m_bodyid = otherUserData.data.GetMainIdList().body_id;
			}

			var endflag = false;
			WebRequest<FineStatusData>( "userfine/getfine.json", wwwform, ( FineStatusData data ) =>
			{

				fineStatusData = data;
				endflag = true;

			}, true, true );
			yield return new WaitUntil( () => endflag == true);
			m_BubbleMessageScr.RestartSetupFlag();
			UpdateIcons();

			if( isOtherPage == false )
			{
				if(m_PetCoroutine != null)
				{
					StopCoroutine(m_PetCoroutine);
				}
				m_PetCoroutine = StartCoroutine( MyPetInit() );
			}
			else
			{
				if(m_PetCoroutine != null)
				{
					StopCoroutine(m_PetCoroutine);
				}
				m_PetCoroutine = StartCoroutine( OtherPetInit() );
			}
			yield return new WaitUntil( () => m_PetCoroutine == null);
			
			m_SwipeMask1.SetActive( false );
			m_SwipeMask2.SetActive( false );
		}

		/// <summary>
		/// Detaches the current outfit and makes the chosen body the main one on the server. After
		/// the reply it rebuilds the active alien, room index, title and room items, then attaches
		/// the new outfit.
		/// </summary>
		IEnumerator UpdateMyAvatar()
		{
			foreach(var info in coordeData.coordinates)
			{
				var item = info.Value;
				myAvatarCoordinator.DetouchAvatarItem( item.data );
			}
			coordeData.coordinates.Clear();

			var bodyid = CoordeModel.Instance.GetNowAllBodyList[m_NowActiveAvatarindex].body_id;
			var endflag = false;
			var wwwform = new WWWForm();
			wwwform.AddField( "body_id", bodyid );
			WebRequest<ErrorCode>( "user/setmainbody.json", wwwform, ( ErrorCode indata ) =>
			{
				endflag = true;
			} );
			yield return new WaitUntil( () => endflag == true );

			CoordeModel.Instance.CreateActiveAlien( (int)(bodyid) );
			var roomid = 1;
			roomid = CoordeModel.Instance.RoomId;
			RoomServerDataModel.Instance.CreateRoomIndex( (int)roomid );
			m_AlienName.text = CoordeModel.Instance.GetNowBodyList.name+" のへや";
			model.RecreateData( OnInit );

			var mySlot = CoordeModel.Instance.getNowActiveSlot();

			InitAvatar( myAvatarCoordinator, mySlot, ( retcode ) =>
			  {
				  m_UpdateAvatar = null;
			  } );
		}

		/// <summary>
		/// Detaches the current outfit and points the visited user's main_body_id at the chosen
		/// body. Later lookups through GetMainIdList and GetMainIdRoomList then follow that body.
		/// It then rebuilds the room from that body's furniture codes and attaches the body's first
		/// slot.
		/// </summary>
		IEnumerator UpdateOtherAvatar()
		{
			foreach( var info in coordeData.coordinates )
			{
				var item = info.Value;
				otherAvatarCoordinator.DetouchAvatarItem( item.data );
			}
			coordeData.coordinates.Clear();

			otherAvatar.skeletonAnimation.Skeleton.FlipX = false;
			var bodyid =otherUserData.data.body_list[m_NowActiveAvatarindex].body_id;
			otherUserData.data.userbase.main_body_id = bodyid;
			m_AlienName.text = otherUserData.data.body_list[m_NowActiveAvatarindex].name+" のへや";

			var roomlist=otherUserData.data.GetMainIdRoomList();
			Proto.Room.FurnitureCodeItem[] furnitureCodeList = roomlist.codeList;
			model.RecreateData(OnInit, furnitureCodeList );

			var mySlot = otherUserData.data.body_list[m_NowActiveAvatarindex].slot[0];

			InitAvatar( otherAvatarCoordinator, mySlot, ( retcode ) =>
						{
							m_UpdateAvatar = null;
						} );
			yield return null;

		}

		IEnumerator UpdateLatestAvatar()
		{
			yield return null;
		}


		#region EasyTouch
		/// <summary>
		/// Ignored while zoomed in or when there is only one body. A left swipe moves to the next
		/// body and a right swipe to the previous one, and m_LR_LockFlag stops a new slide from
		/// starting during one already running.
		/// </summary>
		public void SwipeEnd( Gesture gesture )
		{
			if(GameSystem.Pattern.SingletonMonoBehaviour<PinchCamera>.Instance.IsZoom() || m_AvatarMax == 1)
			{
				return;
			}
			if( m_LR_LockFlag == false )
			{
				if( gesture.swipe == EasyTouch.SwipeDirection.Left )
				{
					m_LR_LockFlag = true;
					LeftOutNowActiveAvatar();
				}
				else
				if(gesture.swipe == EasyTouch.SwipeDirection.Right)
				{
					m_LR_LockFlag = true;
					RightOutNowActiveAvatar();
				}
			}
		}
		#endregion

		/// <summary>
		/// The left arrow slides the room out to the right and steps to the previous body. The
		/// right arrow does the reverse. Neither checks the body count, because SwipeInitialize
		/// hides these buttons when there is one body or none.
		/// </summary>
		public void OnClickLeft()
		{
			if(GameSystem.Pattern.SingletonMonoBehaviour<PinchCamera>.Instance.IsZoom())
			{
				return;
			}
			if( m_LR_LockFlag == false )
			{
				m_LR_LockFlag = true;
				RightOutNowActiveAvatar();
			}
		}
		public void OnClickRight()
		{
			if(GameSystem.Pattern.SingletonMonoBehaviour<PinchCamera>.Instance.IsZoom())
			{
				return ;
			}
			if( m_LR_LockFlag == false )
			{
				m_LR_LockFlag = true;
				LeftOutNowActiveAvatar();
			}
		}

		/// <summary>
		/// Raises the swipe masks, hides the icons and moves the room model off to the left over
		/// eFOUT_SPEED. ScreenOutLeftEnd continues the switch when the tween completes.
		/// </summary>
		void LeftOutNowActiveAvatar()
		{
			m_SwipeMask1.SetActive( true );
			m_SwipeMask2.SetActive( true );
			m_Icons.SetActive( false );
			var rect = m_SwipeModel.GetComponent<Transform>();
			rect.DOMoveX( -m_Width, eFOUT_SPEED ).OnComplete( ScreenOutLeftEnd );
		}

		void ScreenOutLeftEnd()
		{
			StartCoroutine( ScreenOutLeftEnd2() );
		}

		/// <summary>
		/// Steps to the next body and restarts UpdateAvatar. Once m_UpdateAvatar is cleared, it
		/// jumps the model to the right edge and slides it back to its saved x. The wait ends when
		/// the outfit is attached, so the slide-in can start while the status and pet are still
		/// loading.
		/// </summary>
		IEnumerator ScreenOutLeftEnd2()
		{
			IndexControl(1);
			if(m_UpdateAvatar != null)
			{
				StopCoroutine(m_UpdateAvatar);
			}
			m_UpdateAvatar = StartCoroutine( UpdateAvatar() );
			yield return new WaitUntil( () => m_UpdateAvatar == null );
			var rect = m_SwipeModel.GetComponent<Transform>();
			var pos = rect.position;
			pos.x = m_Width; 
			rect.position = pos;
			rect.DOMoveX( m_StartPos.x, eFIN_SPEED ).OnComplete( ChangeLeftEnd );
		}

		/// <summary>
		/// Releases the slide lock and shows the icons again.
		/// </summary>
		void ChangeLeftEnd()
		{
			m_LR_LockFlag = false;
			m_Icons.SetActive( true );
			StartCoroutine( UpdateLatestAvatar() );
		}
		/// <summary>
		/// Mirror of LeftOutNowActiveAvatar. The room leaves to the right, ScreenOutRightEnd2 steps
		/// the index by −1, and the new body enters from the left.
		/// </summary>
		void RightOutNowActiveAvatar()
		{
			m_SwipeMask1.SetActive( true );
			m_SwipeMask2.SetActive( true );
			m_Icons.SetActive( false );
			var rect = m_SwipeModel.GetComponent<Transform>();
			rect.DOMoveX( m_Width, eFOUT_SPEED ).OnComplete( ScreenOutRightEnd );
		}
		void ScreenOutRightEnd()
		{
			StartCoroutine(ScreenOutRightEnd2());
		}

		IEnumerator ScreenOutRightEnd2()
		{
			IndexControl(-1);
			if(m_UpdateAvatar != null)
			{
				StopCoroutine(m_UpdateAvatar);
			}
			m_UpdateAvatar = StartCoroutine( UpdateAvatar() );
			yield return new WaitUntil( () => m_UpdateAvatar == null );
			var rect = m_SwipeModel.GetComponent<Transform>();
			var pos = rect.position;
			pos.x = -m_Width; 
			rect.position = pos;
			rect.DOMoveX( m_StartPos.x, eFIN_SPEED ).OnComplete( ChangeRightEnd );
		}

		void ChangeRightEnd()
		{
			m_LR_LockFlag = false;
			m_Icons.SetActive( true );
			StartCoroutine( UpdateLatestAvatar() );
		}

		/// <summary>
		/// Only the player's own page reloads its room when the player comes back to it. A visited
		/// page keeps its current body.
		/// </summary>
		void ReturnMyRoom()
		{
			if( isOtherPage == false )
			{
				StartCoroutine( ReturnMyRoomJob() );
			}
		}

		IEnumerator ReturnMyRoomJob()
		{
			m_UpdateAvatar = StartCoroutine(UpdateAvatar());
			yield return new WaitUntil( () => m_UpdateAvatar == null);
		}
		#endregion


		#region duplicate
		/// <summary>
		/// Plain data holders for the three item views. They carry only the skeleton and layout
		/// values that OnInit copies out of the model items.
		/// </summary>
		public class HouseViewItem : HouseItemView.IItem
		{
			public Spine.Unity.SkeletonRenderer skeletonRenderer { get; set; }
			public Game.FurnitureShop.Category category { get; set; }
		}

		public class DecoViewItem : DecoItemView.IItem
		{
			public Spine.Unity.SkeletonRenderer skeletonRenderer { get; set; }
			public Game.FurnitureShop.Category category { get; set; }
			public string colliderSlotName { get; set; }
			public Vector2 pos { get; set; }
			public float scale { get; set; }
			public float rotate { get; set; }
			public bool inverse { get; set; }
			/// <summary>
			/// Combines the item id and decoration id into a single key. For example, id 12 with
			/// decoId 3 gives 1203. Each pair gets its own key only while decoId stays between 0
			/// and 99.
			/// </summary>
			public int key { get { return item.id * 100 + item.decoId; } }
			public IItem item { get; set; }
		}

		public class FrameViewItem : FrameItemView.IItem
		{
			public Spine.Unity.SkeletonRenderer skeletonRenderer { get; set; }
			public Game.FurnitureShop.Category category { get; set; }
		}
		#endregion
	}
}
