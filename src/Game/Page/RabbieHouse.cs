/*
 * Runs the house page. The avatar, balloon and buttons stay hidden until the Mixer clerk's
 * coordinate is attached. The balloon then shows either the tutorial line, which saves the Rabbie
 * quest flag and reveals the buttons when done, or a greeting with the buttons shown at once.
 * OnStateBegin uses the saved fortune date to choose between the fortune button and the result
 * button, and OnClickedFortune passes that choice to Fortune through IS_RESULT.
 */
using UnityEngine;
using GameSystem.Pattern;
using GameSystem;
using Game.Avatar;
using Master.Clerk;
using Game.Common.UI;
using Common.Define;
using UnityEngine.UI;
using Spine.Unity;
using Game.DataStore;

namespace Game
{
    public class RabbieHouse : Game.Page.PageBehaviour
    {
        #region 変数
        [SerializeField]
        private Balloon m_Balloon;

        [SerializeField]
        private GameObject m_Buttons;

        [SerializeField]
        private GameObject m_TutorialNavi;

        [SerializeField]
        private GameObject m_FortuneButton;

        [SerializeField]
        private GameObject m_FortuneResultButton;

        private AvatarCoordinator m_AvatarCoorde;

        bool m_IsResult;
        #endregion

        #region メソッド
        void Awake()
        {
            base.Awake();

            // ビジネスロジック取得.
            m_AvatarCoorde = GetComponent<AvatarCoordinator>();
            // These stay hidden until the coordinate attach callback shows them.
            m_Balloon.gameObject.SetActive(false);
            m_Buttons.gameObject.SetActive(false);
        }

        // Use this for initialization
        void Start()
        {
            m_AvatarCoorde.Avatar.gameObject.SetActive(false);
            // The callback runs once the coordinate is attached, and only then are the avatar and
            // balloon shown.
            m_AvatarCoorde.AttachCoorde(CoordeData.Create(Singleton<ClerkList>.Instance[ClerkArea.Mixer].avatar_code_data),
                () =>
                {
                    m_AvatarCoorde.Avatar.gameObject.SetActive(true);
                    m_Balloon.gameObject.SetActive(true);

                    // (Quest)ハウス内チュートリアル.
                    if ((Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Rabbie) == 0x00)
                    {
                        // In the tutorial path the buttons appear only after the balloon finishes,
                        // together with saving the flag.
                        m_Balloon.Execute(new string[] { Texts.get(Texts.Category.Tutorial, Texts.Family.Character, 150) }, 0.1f, () =>
                        {
                            Singleton<TutorialNaviManager>.Instance.SaveQFlag(TutorialQuestFlag.Rabbie, () => { });
                            m_Buttons.gameObject.SetActive(true);
                            GameObject.Destroy(m_TutorialNavi);
                        });
                    }
                    else
                    {
                        m_Balloon.Execute(new string[] { Texts.get(Texts.Category.RabbieHouse, Texts.Family.UI, 0) }, 0.1f, () =>
                        {
                        });
                        // In the greeting path the buttons appear at once without waiting for the
                        // balloon.
                        m_Buttons.gameObject.SetActive(true);
                        GameObject.Destroy(m_TutorialNavi);
                    }
                }
            );
        }
        #endregion

        public override void OnStateBegin()
        {
            System.DateTime uranai;
            // If parsing fails, for example with an empty or null string, uranai keeps
            // DateTime.MinValue with year 1, so m_IsResult is false and the fortune button shows.
            System.DateTime.TryParse(GameManager.Instance.saveData.uranai_date, out uranai);
            // Counts as already read when the saved day falls in a later year or later in the same
            // year. For example, a saved day-of-year of 40 with today at 40 gives true, and today
            // at 41 gives false.
            m_IsResult = uranai.Year > System.DateTime.Now.Year
                || (uranai.Year == System.DateTime.Now.Year && uranai.DayOfYear >= System.DateTime.Now.DayOfYear);
            m_FortuneButton.SetActive(!m_IsResult);
            m_FortuneResultButton.SetActive(m_IsResult);

            Audios.PlayBgm(7, true);
        }

        #region イベント
        public void OnClickedFortune()
        {
            // Fortune reads this in Awake to decide between the full sequence and the saved
            // result.
            DontDestroyClass.ParamTable(this, Fortune.IS_RESULT, m_IsResult);
            GotoNext("Fortune");
        }
        public void OnClickedMixer()
        {
        }
        #endregion
    }
}
