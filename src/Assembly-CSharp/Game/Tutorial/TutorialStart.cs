/*
 * Drives the tutorial start-up as a state machine: Update invokes whatever step m_JobFunc holds,
 * each step parks it on Wait while a request is pending, and the callback installs the next step
 * or repeats the current one. The order is provisional registration, login, user data, item list,
 * a coroutine that loads master data one request at a time, a ten-second prologue fade and the
 * opening animation, which hands off to the next scene. Some failures retry by reinstalling the
 * same step; others leave the machine on Wait.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Spine.Unity;
using GameSystem;
using GameSystem.NetWork;
using Game.Network;
using Game.Avatar.Coorde;
using Game.Room;
using Game.Asset;
using Game.App;

namespace Game
{
	/// <summary>
	/// チュートリアルのはじめの動きの処理
	/// </summary>
	public class TutorialStart : SceneBehaviour
	{
		// 初期化に使うシーン
		public const string TUTORIAL_START = "TUTORIAL_START";

		[SerializeField]
		private GameObject m_PrologueBackground = null;
		[SerializeField]
		private GameObject m_Prologue = null;
		[SerializeField]
		private Image m_PrologueFade = null;
		[SerializeField]
		private float m_PrologueTime;
		[SerializeField]
		private GameObject m_Opening = null;
		[SerializeField]
		private SkeletonAnimation m_OpeningSkeleton = null;

		/// <summary>
		/// 処理を格納するDelegate
		/// </summary>
		private Action m_JobFunc;

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			base.Awake();
			// Gives Update a delegate to call before Start installs the first real step.
			m_JobFunc = Wait;
		}

		void Start()
		{
			m_PrologueBackground.SetActive( true );
			m_Prologue.SetActive( false );
			m_Opening.SetActive( false );
			GameSystem.UI.Loading.StartLoading();

			m_JobFunc = StartUpFunc;
		}

		void Update()
		{
			m_JobFunc();
		}
		/// <summary>
		/// 何もせずに待機する
		/// </summary>
		void Wait()
		{
			
		}
		/// <summary>
		/// 初期化経路の最初に行う処理
		/// </summary>
		void StartUpFunc()
		{
			// 認証のないデータ用の登録
			Apis.FirstLogin( "仮登録君", ( NewRegistStatus indata ) => {
				// A null response retries registration; a non-null response with a nonzero status
				// leaves the machine on Wait.
				if( indata != null )
				{
					if( indata.status == 0 )
					{
						// 登録したデータがオフラインにも書き込む処理
						var gmgr = GameSystem.GameManager.Instance;
						// The new uuid and user_id are written to the save data, where DummyLogin
						// reads the uuid back.
						gmgr.saveData.uuid		= indata.data.uuid;
						gmgr.saveData.user_id		= indata.data.user_id;
						gmgr.WriteSaveData(true);
						// サーバー通信先の変更先でログインさせておく
						m_JobFunc = DummyLogin;
					}
				}
				else
				{
					m_JobFunc = StartUpFunc;
				}
			} );
			m_JobFunc = Wait;
		}

		/// <summary>
		/// 認証無しで登録したデータでのログイン処理
		/// </summary>
		void DummyLogin()
		{
			var gmgr = GameSystem.GameManager.Instance;
			// Set before the request so the login is sent only once while its answer is pending.
			m_JobFunc = Wait;

			Apis.Login(gmgr.saveData.uuid , gmgr.saveData.token, ( LoginStatus indata ) => {
				// Success moves on to user data; a failure retries only while no session key is
				// set, otherwise the machine stays on Wait.
				if( indata != null && indata.status == 0 )
				{
					m_JobFunc = GetUserData;
				}
				else if( string.IsNullOrEmpty(Apis.sessionKey) )
				{
					m_JobFunc = DummyLogin;
				}
			});
		}

		// 3 以下の初期化処理
		void GetUserData()
		{
			m_JobFunc = Wait;

			var gmgr = GameManager.Instance;
			gmgr.RequestUserData( ( UserData indata ) => {
				// A null result leaves the machine on Wait with no retry.
				if( indata != null )
				{
					m_JobFunc = GetItemList;
				}
			} );
		}
		void GetItemList()
		{
			m_JobFunc = Wait;

			var gmgr = GameManager.Instance;
			// Unlike the user-data step, a failed item list fetch is retried on the next frame.
			gmgr.GetItemList( ( bool success ) => {
				if( success )
				{
					m_JobFunc = SceneMainStage;
				}
				else
				{
					m_JobFunc = GetItemList;
				}
			} );
		}

		/// <summary>
		/// ロード完了時にシーンチェンジする処理
		/// </summary>
		void SceneMainStage()
		{
			// Starts the loading coroutine once; switching to Wait keeps later frames from
			// starting another.
			StartCoroutine(_SceneMainStage());
			m_JobFunc = Wait;
		}
		/// <summary>
		/// ロード完了時にシーンチェンジする処理
		/// </summary>
		IEnumerator _SceneMainStage()
		{
			var httpmgr = HttpManager.Instance;
			
			Master.Avatar.AvatarIndexMasterData.Instance.Initialize();
			// Each master initialisation is followed by a wait until HttpManager is idle, so the
			// requests run one after another in this order.
			yield return new WaitWhile( () => httpmgr.isBusy );

			Master.Clerk.ClerkList.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			// 家具情報（Jsonの取得）
			Master.Room.FurnitureShopIndexMasterData.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			// 家具カテゴリ情報（Jsonの取得）
			Master.FurnitureShop.FurnitureShopCategorysMasterData.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			// 家具サブカテゴリ情報（Jsonの取得）
			Master.FurnitureShop.FurnitureShopSubCategorysMasterData.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			//アイテム情報（Jsonの取得）
			Master.Item.ItemIndexMasterData.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			// トーク情報
			Master.Talk.TalkCategoryMasterData.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );
			// The talk categories also wait on their initialized flag, here and again after the
			// subcategory request.
			yield return new WaitUntil(() => Master.Talk.TalkCategoryMasterData.Instance.initialized );

			// サブカテゴリ要求
			Master.Talk.TalkCategoryMasterData.Instance.GetSubCategory();
			yield return new WaitWhile( () => httpmgr.isBusy );
			yield return new WaitUntil(() => Master.Talk.TalkCategoryMasterData.Instance.initialized );

			CoordeModel coordemgr = CoordeModel.Instance;
			// コーデ情報の取得（tutorial内では終始必要なものなのでここに配置）
			coordemgr.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );
			// The coordinate and room models are each awaited until their own first or second
			// stage flag is set, not only until HTTP goes idle.
			yield return new WaitUntil( () => coordemgr.initedFirst );

			// BodyList情報を取得（起動時に必要なことなので、ここに配置）
			coordemgr.UpdateBodyList(null);
			yield return new WaitWhile( () => httpmgr.isBusy );
			yield return new WaitUntil( () => coordemgr.initedSecond );

			RoomServerDataModel roommgr = RoomServerDataModel.Instance;
			// room-index APIによる情報取得
			roommgr.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );
			yield return new WaitUntil( () => roommgr.initedFirst );

			// Room-listによる自身が所有しているデータの取得
			roommgr.RequestRoomList(null);
			yield return new WaitWhile( () => httpmgr.isBusy );
			yield return new WaitUntil( () => roommgr.initedSecond );

			// IconLoaderにMaster取得アイテムからセット
			IconLoader.Instance.Initialize();
			yield return new WaitWhile( () => httpmgr.isBusy );

			// デバッグ用選択画面表示
			AsyncOperation	asyncDebugWindow = SceneManager.LoadSceneAsync("DebugWindow" , LoadSceneMode.Additive );
			yield return asyncDebugWindow;

			GameSystem.UI.Loading.EndLoading();
			m_JobFunc = PrologueAnimation;
		}

		/// <summary>
		/// プロローグの演出
		/// だんだん画面が暗くなり次のシーンに
		/// </summary>
		private void PrologueAnimation()
		{
			m_Prologue.SetActive( true );
			m_PrologueFade.gameObject.SetActive( true );
			m_PrologueFade.color = Color.clear;
			// Fades from clear to black over 1 second after a 9 second delay, linearly; on
			// completion the prologue is hidden and the opening step is installed.
			m_PrologueFade.DOColor(Color.black,1f).SetDelay(9f).SetEase(Ease.Linear)
				.OnComplete( () => {
					m_PrologueBackground.SetActive( false );
					m_Prologue.SetActive( false );
					m_JobFunc = OpeningAnimation;
				});
			m_JobFunc = Wait;
		}

		/// <summary>
		/// オープニングをスタートさせる処理
		/// </summary>
		private void OpeningAnimation()
		{
			// BGM開始
			Audios.PlayBgm( 999, false );

			m_Opening.SetActive( true );
			// The handler is added once because the step switches to Wait at once; the scene
			// change runs when the Spine animation state reports a completed entry.
			m_OpeningSkeleton.AnimationState.Complete += (Spine.TrackEntry entry) => {
				GotoNext(0, false);
			};
			m_JobFunc = Wait;
		}
	}
}
