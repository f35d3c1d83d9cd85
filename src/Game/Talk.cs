/*
 * Shows the talk page: it dresses the avatar from the current slot and then loads the talk
 * sub-screens as additive scenes, choosing them with toggles whose names are the scene names.
 * While touchLock is off, tapping the avatar plays a random motion from the serialized list.
 * Before each load, the page, avatar and navigation bar are put in DontDestroyClass.ParamTable so
 * the loaded scene can fetch them, and a sceneLoaded handler keeps track of the current sub-scene.
 */
using GameSystem;
using HedgehogTeam.EasyTouch;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game
{
    public class Talk : PageBehaviour
    {
        public const string TALK = "TALK";
        public const string AVATAR = "AVATAR";
        public const string NAVIBAR = "NAVIBAR";

        [SerializeField]
        Spine.Unity.SkeletonAnimation m_SkeletonAnimation;
        [Spine.Unity.SpineAnimation("", "", true, dataField = "m_SkeletonAnimation")]
        [SerializeField]
        string[] m_MotionList;

        AvatarCoordinator m_AvaterCoorde;

        Scene m_Scene;

        /// <summary>
        /// Set by a loaded sub-scene to stop taps on the avatar from starting motions, for example
        /// while a request is in flight.
        /// </summary>
        public bool touchLock
        {
            get;
            set;
        }

        public Talk()
        {

        }

        void Awake()
        {
            base.Awake();
            GameManager.Instance.TouchMask(false);

            m_AvaterCoorde = GetComponent<AvatarCoordinator>();
            touchLock = false;
        }

        void Start()
        {
            GameSystem.UI.Loading.StartLoading();

            // The first sub-scene, TalkTeach, is loaded only after the outfit is attached, so that
            // scene receives a dressed avatar.
            m_AvaterCoorde.AttachCoorde(CoordeData.Create(CoordeModel.Instance.GetNowSlot.avatar_code_data), () =>
            {
                SetMode("TalkTeach");
                GameSystem.UI.Loading.EndLoading();
            });
        }

        void Update()
        {
            if (!touchLock)
            {
                Gesture gesture = EasyTouch.current;
                if (gesture != null)
                {
                    if (gesture.type == EasyTouch.EvtType.On_SimpleTap)
                    {
                        Vector3 position = Camera.main.ScreenToWorldPoint(gesture.position);
                        // The tap is turned into a world point and tested against 2D colliders
                        // with depth between 0 and 10; only a hit on the avatar's own object
                        // counts.
                        Collider2D collider = Physics2D.OverlapPoint(position, Physics2D.DefaultRaycastLayers, 0f, 10f);

                        if (collider != null && collider.gameObject == m_AvaterCoorde.Avatar.gameObject)
                        {
                            string motionName = m_MotionList[Random.Range(0, m_MotionList.Length)];
                            // The chosen motion plays once, and a looping stay is queued after it
                            // so the avatar goes back to idle.
                            m_AvaterCoorde.Avatar.Play(Avatar.Avatar.AnimationTrack.Motion, motionName, false);
                            m_AvaterCoorde.Avatar.Add(Avatar.Avatar.AnimationTrack.Motion, "stay", true);
                        }
                    }
                }
            }
        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();

            // The handler is registered only between state begin and end, so m_Scene follows the
            // sub-scenes loaded while this page is active.
            SceneManager.sceneLoaded += SceneLoaded;

            GameManager.Instance.TouchMask(false);

            Audios.PlayBgm((int)Audios.BgmId.BGM_Menu, true);
        }

        public override void OnStateEnd()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            base.OnStateEnd();
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            m_Scene = scene;
        }

        public void OnToggleChanged(Toggle toggle)
        {
            // Toggle groups also fire for the toggle being turned off; only the one turning on
            // selects a scene.
            if (toggle.isOn)
            {
                SetMode(toggle.name);
            }
        }

        void SetMode(string scenename)
        {
            // Selecting the scene that is already loaded does nothing, so the avatar is not reset
            // and the scene is not reloaded.
            if (scenename.Equals(m_Scene.name))
            {
                return;
            }

            // アニメーションクリア
            m_AvaterCoorde.Avatar.skeletonAnimation.state.ClearTrack((int)Avatar.Avatar.AnimationTrack.Robot);
            m_AvaterCoorde.Avatar.Play(Avatar.Avatar.AnimationTrack.Motion, "stay", true);

            // The values are stored before LoadScene so that the new scene's Awake can read them
            // under these keys.
            DontDestroyClass.ParamTable(this, TALK, this);
            DontDestroyClass.ParamTable(this, AVATAR, m_AvaterCoorde.Avatar);
            DontDestroyClass.ParamTable(this, NAVIBAR, navigationBar);

            // The previous sub-scene is unloaded so that only one additive sub-scene is present at
            // a time.
            if (m_Scene.isLoaded)
            {
                SceneManager.UnloadSceneAsync(m_Scene);
            }

            SceneManager.LoadScene(scenename, LoadSceneMode.Additive);
        }
    }
}
