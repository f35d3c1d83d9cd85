/*
 * Shows one quest's details. Awake reads the quest that QuestList stored under KEY_QUEST_DATA and
 * fills in the title, description, progress bar, end date, clerk icon and plate. It also serves a
 * reward list through IContentFiller from bonus_info. The claim button appears only for cleared
 * quests. Claiming opens the QuestClear prefab, and when that finishes, the quest and a KEY_CLEAR
 * flag are written into the previous scene's param table before hiding; QuestList.OnStateBack
 * reads them to drop the quest.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Asset;
using Game.Common.UI;
using GameSystem.Pattern;

/// <summary>
/// クエスト詳細をロード
/// アポロチャレンジを進めた時、こっちのクエストは開始して受取の必要はないが
/// デイリーとかあとで受け取りが発生するもの
/// </summary>
namespace Game.Page
{
    public class QuestInfo : PageBehaviour, IContentFiller
    {
        public static string KEY_QUEST_DATA = "QUEST_DATA";

        public static string KEY_CLEAR = "QUEST_CLEAR";

        [SerializeField]
        private RawImage character;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Text description;
        [SerializeField]
        private Image achievementRate;
        [SerializeField]
        private Text endDate;
        [SerializeField]
        private RewardInfo rewardInfo;

        [SerializeField]
        private GameObject rewardButton;
        [SerializeField]
        private GameObject rewardDisable;
        [SerializeField]
        private ListScrollRect scrollRect;
        [SerializeField]
        private Image chPlate;
        [SerializeField]
        private Sprite[] chSprites;

        private QuestListData.Quest questData;

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            questData = DontDestroyClass.ParamTable<QuestListData.Quest>(this, KEY_QUEST_DATA);
            UpdateUI();

        }

        /// <summary>
        /// Reuses obj's RewardInfo when the scroll rect passes a recycled item, and otherwise
        /// clones the rewardInfo template. index must be within bonus_info.
        /// </summary>
        public GameObject GetListItem(int index, int itemType, GameObject obj)
        {
            RewardInfo item;//リワードのやつ
            if (obj == null)
            {
                item = Instantiate(rewardInfo);
            }
            else
            {
                item = obj.GetComponent<RewardInfo>();
            }
            item.Init(questData.bonus_info[index]);
            return item.gameObject;
        }

        public int GetItemCount()
        {
            // A null bonus_info counts as zero rewards.
            if (questData.bonus_info == null) return 0;
            return questData.bonus_info.Length;
        }

        public int GetItemType(int index)
        {
            return 0;
        }

        private void UpdateUI()
        {
            title.text = questData.title;
            description.text = questData.description;

            // Zero requirements would divide by zero, so the bar stays empty. Otherwise, for
            // example, a score of 3 out of 4 fills 0.75.
            if (questData.requirements == 0)
            {
                achievementRate.fillAmount = 0.0f;
            }
            else
            {
                //（　達成数　/　必須数　）×１００％
                achievementRate.fillAmount = ((float)questData.score / (float)questData.requirements); //進捗パーセンテージの画像を更新;

            }
            endDate.text = questData.end_date;

            rewardButton.SetActive(questData.isClear);
            rewardDisable.SetActive(!questData.isClear);
            // An Unknown clerk falls back to ClerkID.ミュウ. chSprites is indexed from clerk ID 1, so
            // ID 3 uses chSprites[2].
            int chnumber = ((int)questData.clerk.clerk_id == (int)Master.Clerk.ClerkID.Unknown) ? (int)Master.Clerk.ClerkID.ミュウ : (int)questData.clerk.clerk_id;
            Singleton<IconLoader>.Instance.LoadQuestIcon(character, chnumber);
            chPlate.sprite = chSprites[chnumber - 1];//背景プレート

        }

        public void OnButtonClicked()
        {
            if (questData.isClear)
            {
                GameObject page = Instantiate(Resources.Load("Prefab/QuestClear")) as GameObject;
                QuestClear onay = page.GetComponent<QuestClear>();
                onay.Initialize(questData, () =>
                    {
                        // oldScene.param is the list page's table, which QuestList.OnStateBack
                        // checks after this page hides.
                        scene.oldScene.param[KEY_QUEST_DATA] = questData;
                        scene.oldScene.param[KEY_CLEAR] = true;
                        Hide();
                    }
                );
            }
        }

        public void OnCloseClicked()
        {
            Hide();
        }
    }
}
