/*
 * Runs the title scene: it sets up the shared scene state machine, loads start-up data, and then
 * reveals the title screen. Awake creates the state machine prefab, kept across scene loads, and
 * hides the start-off objects. The Start coroutine reads save data and initialises the loader and
 * audio. It then requests the option category list and fills GameManager's m_Setitems from it.
 * When that finishes it sets m_StartLock2. Update shows the title and blinks the tap text only
 * after StartTitle has also set m_StartLock. The tap and button handlers then pick the next state
 * with GotoNext.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Arbor;
using UnityEngine.UI;
using Game.Network;
using Game.State;
using GameSystem;
using GameSystem.Asset;
using GameSystem.Audio;
using GameSystem.NetWork;
using GameSystem.Pattern;
using GameSystem.Web;

namespace Game {
  /// <summary>
	/// 「Title」シーンの処理を行う.
	/// </summary>
	public class Title : SceneBehaviour {
		[SerializeField]
		Canvas m_Canvas;
		[SerializeField]
		GameObject m_Root;
		[SerializeField]
		Text m_TapToStart;
		[SerializeField]
		Text m_Version;
		// 汎用的なシステム系
		[SerializeField]
		GameSystemStatic m_GameSystemStatic;
		/// <summary>
		/// Switched together by OnOffTitle: hidden in Awake, then shown by the first Update in
		/// which both start locks are true.
		/// </summary>
		[SerializeField]
		GameObject[] m_StartOffObjects;
		[SerializeField]
		GameObject m_Splash;
		[SerializeField]
		Animator m_SplashAnimator;

		/// <summary>
		/// Start state of the state machine created in Awake; Start registers its Scene behaviour
		/// under the "StateBehaviour" parameter.
		/// </summary>
		Arbor.State			m_StartState;

		//	タップ文字の点滅の位相.
		private float		m_Pi;
		//	起動をロックする.
		private bool		m_StartLock;
		//	起動をロックする.
		private bool		m_StartLock2;
		//	オンオフ表示フラグ.
		private bool		m_OnOffTitleFlag;
		//デバック用
		private int passcount = 0;
		//	入力をロックする.
		internal bool		m_TouchLock;


		/// <summary>
		/// Awake()イベント.
		/// </summary>
		void Awake() {
			// Both flags must become true before Update shows the title: m_StartLock through
			// StartTitle and m_StartLock2 at the end of Start.
			m_StartLock = false;
			m_StartLock2 = false;

			// Loaded from Resources; DontDestroyOnLoad keeps the instance alive when later scenes
			// load.
			var stateMachine = Instantiate(Resources.Load<ArborFSM>("Prefab/State/SceneStateMachine"));
			DontDestroyOnLoad(stateMachine.gameObject);

			m_StartState = stateMachine.GetStateFromID(stateMachine.startStateID);
			var behaviour = m_StartState.GetBehaviour<global::Game.State.Scene>();
			behaviour.oldScene = behaviour;
			behaviour.isLoad = false;

			// Hides the start-off objects and clears m_OnOffTitleFlag, so IsOnTitle returns false
			// until Update reveals the title.
			OnOffTitle(false);
		}

		/// <summary>
		/// 開始前処理.
		/// </summary>
		IEnumerator Start() {
			m_StartLock = false;
			m_StartLock2 = false;

			// Five end-of-frame waits come before GameManager.Instance is read, five more before
			// the HttpManager instance is read, and two more before setup continues.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			var gamemgr = GameManager.Instance;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			var httpmgr = SingletonMonoBehaviour<HttpManager>.Instance;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();


			// 起動前に、必要なツールの設定を作成しておく.
			DontDestroyClass.ParamTable(this, "StateBehaviour", m_StartState.GetBehaviour<global::Game.State.Scene>());

			// The SceneBehaviour base Awake runs here, after the StateBehaviour parameter is
			// registered, not in this class's Awake.
			base.Awake();
			m_Version.text = gamemgr.GetVersionText();
			m_Pi = 0;
			m_Splash.SetActive(true);
			// Shows the splash and plays its "title_logo2" animation while loading runs.
			m_SplashAnimator.Play("title_logo2");
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			// ロード開始
			// 端末内の「セーブデータ」を読み込む.
			GameSystem.UI.Loading.StartLoading();
			//ユーザーデータを呼び出す.
			gamemgr.ReadSaveData();
			// Debug progress counter; it goes up after each loading step and reaches 8 when Start
			// completes.
			passcount++;
			//Addressableが生成されてなければ待つ
			if (SingletonMonoBehaviour<Loader>.Instance == null) {
				// Waits for the Loader singleton to exist before its Initialize coroutine is
				// started.
				yield return new WaitUntil(() => {
					return SingletonMonoBehaviour<Loader>.Instance != null;
				});
			}

			//ローダー初期化＋バンドル取得Index
			yield return StartCoroutine(SingletonMonoBehaviour<Loader>.Instance.Initialize());
			passcount++;


			//オーディオ初期化
			yield return StartCoroutine(SingletonMonoBehaviour<AudioManager>.Instance.Initialize());
			passcount++;
			// Audios.Init runs only after the AudioManager coroutine has completed.
			Audios.Init();

			//オーディオに関する読み込み
			yield return new WaitWhile(() => { return httpmgr.isBusy; });
			passcount++;

			//netWork
			passcount++;
			yield return new WaitWhile(() => { return httpmgr.isBusy; });


			// getdata stays null until the callback supplies a result; if no non-null result ever
			// arrives, Start waits at the WaitUntil below and the title is never shown.
			SupportCategory getdata = null;
			WWWForm wwwform = new WWWForm();
			Apis.WebRequest<SupportCategory>("option/category.json", wwwform, (indata) => { 
				getdata = indata; 
			}, false, false);
			yield return new WaitUntil(() => { return getdata != null; });
			passcount++;
			//options内 画像設定
			foreach (var item in getdata.data.mast) {
				// Each category entry becomes a ModelImage holding only its name, with no image,
				// added to GameManager's m_Setitems.
				Page.ModelImage nowbundle = new Page.ModelImage(item.name,null);
				gamemgr.m_Setitems.Add(nowbundle);
			}
			yield return new WaitWhile(() => { return httpmgr.isBusy; });
			passcount++;

			yield return new WaitForSeconds(1.0f);
			GameSystem.UI.Loading.EndLoading();
			// Marks loading as finished; this is the second of the two conditions Update checks.
			m_StartLock2 = true;
			passcount++;
		}


		/// <summary>
		/// タイトルを開始.
		/// </summary>
		public void StartTitle() {
			// The title appears on the next Update only if Start has already set m_StartLock2.
			m_StartLock = true;
		}


		/// <summary>
		/// タイトルが表示されている状態か
		/// </summary>
		public bool IsOnTitle() {
			return m_OnOffTitleFlag;
		}
		/// <summary>
		/// 更新.
		/// </summary>
		void Update() {
			if (m_StartLock && m_StartLock2) {
				// Runs once, on the first Update with both locks set: shows the start-off objects
				// and starts looping BGM 1.
				if (!m_OnOffTitleFlag) {
					OnOffTitle(true);
					Audios.PlayBgm(1, true);
				}
				// The phase grows by π/2 per second and drops by π whenever it exceeds π, so sin
				// stays between 0 and 1 as the alpha. Example: after 1 s the phase is π/2 and
				// alpha is 1; after 2 s alpha is back near 0.
				m_Pi += Mathf.PI * 0.5f * Time.deltaTime;
				m_Pi -= (m_Pi > Mathf.PI) ? (Mathf.PI) : (0);
				m_TapToStart.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Sin(m_Pi));
			}
		}

		//	オンオフ.
		private void OnOffTitle(bool flag) {
			for (int i = 0; i < m_StartOffObjects.Length; i++) {
				m_StartOffObjects[i].SetActive(flag);
			}
			m_OnOffTitleFlag = flag;
		}

		/// <summary>
		/// タイトルを押下時の処理.
		/// </summary>
		public void OnTapToStart() {
			if (m_TouchLock) { return; }
			// Hides the blinking text at once; Update keeps resetting its alpha while the title is
			// active.
			m_TapToStart.color = new Color(1.0f, 1.0f, 1.0f, 0);
			var save = GameSystem.GameManager.Instance.saveData;
			// The game goes to TutorialStart unless save data's isFirstLogin is exactly true; only
			// then does it go to Startup.
			if(save.isFirstLogin != true){
				GotoNext("TutorialStart");
			}else{
				GotoNext("Startup");
			}
		}

		//サポートページへ移動
		public void CallSupport(){ 
			GotoNext("support");
		}

		//着せ替え開始
		public void OnClickModelChangeStart(){
			GotoNext("ModelChange");
		}

		// オプションボタン押下時の中継
		public void OnButtonClicked(  Page.OptionItem item ) {
			// Items with no target are ignored.
			if( string.IsNullOrEmpty( item.m_TransitionNameOrUrl ) ) {
				return;
			}

			// With m_OpenWebView the string is shown in WebManager as a URL; otherwise it is
			// passed to GotoNext as a state name.
			if( item.m_OpenWebView ) {
				string act;
				if (item.m_OpenWebViewZend) {
					act = item.m_TransitionNameOrUrl;
				} else {
					act = item.m_TransitionNameOrUrl;
				}
                GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Web.WebManager>.instance.Show(act);
			}
			else {
				GotoNext( item.m_TransitionNameOrUrl );
			}
		}


	}
}
