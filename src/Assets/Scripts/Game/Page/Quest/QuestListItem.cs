/*
 * Renders one quest row and forwards its tap to QuestList by row index. Init is called again each
 * time a recycled row is reused, so it resets everything it sets. Reward icons from the previous
 * quest are destroyed before new ones are made from bonus_info. The character texture is restored
 * to the one captured on first use before the new icon is requested.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.UI;
using Game.Asset;
using GameSystem.Pattern;
using GameSystem;
using Master;

namespace Game.Page
{
    public class QuestListItem : MonoBehaviour
    {
        [SerializeField]
        private Text title;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Image newImage;
        [SerializeField]
        private Image achievementRateImage;
        [SerializeField]
        private Image questCategoryImage;
        [SerializeField]
        private Image achievementImage;
        [SerializeField]
        private QuestList questList;
        [SerializeField]
        private RawImage character;
        [SerializeField]
        private Text endDate;
        [SerializeField]
        private RectTransform rewardParent;
        [SerializeField]
        private RawImage rewardPrefab;
        [SerializeField]
        private Sprite[] kindSprites;
        [SerializeField]
        private Sprite[] plateSprites;
        [SerializeField]
        private GameObject playLabel;

        private int m_Index;


        private Texture m_DefaultTex;
        private QuestListData.Quest m_Quest;

        public void Init(int index, QuestListData.Quest quest)
        {
            m_Index = index;
            m_Quest = quest;

            title.text = m_Quest.title;
            // kindSprites is indexed from QuestKind 1, so kind 2 uses kindSprites[1].
            questCategoryImage.sprite = kindSprites[(int)m_Quest.kind - 1];
            achievementImage.gameObject.SetActive(m_Quest.isClear);


            //（　達成数　/　必須数　）×１００％
            float per = (m_Quest.requirements == 0) ? 0.0f : ((float)m_Quest.score / (float)m_Quest.requirements);//クエストをこなした度の数を出す
            // Requirements of 0 give an empty bar instead of a division by zero, and a score of 5
            // out of 10 fills 0.5.
            achievementRateImage.fillAmount = per;

            newImage.gameObject.SetActive(false);

            if (m_Quest.end_datetime.Year < 9999)  // 9999/12/31_23:59:59がend_dateがAPI側の決まりのようです
                endDate.text = m_Quest.end_datetime.ToString(Texts.get(Texts.Category.Quest, Texts.Family.Format, 0));
            else
                endDate.text = string.Empty;

            #region quest reward icons
            // 前回のリワードアイコンを削除
            for (int i = rewardParent.childCount - 1; i >= 0; i--)
            {
                // Iterates backward because DestroyImmediate removes each child at once and shifts
                // the indices after it.
                DestroyImmediate(rewardParent.GetChild(i).gameObject);
            }
            // クエストの報酬分アイコンロード
            for (int i = 0; i < m_Quest.bonus_info.Length; ++i)
            {
                // Each bonus_info entry gets one clone under rewardParent, and each clone is
                // activated explicitly, so an inactive template still yields visible icons.
                var reward = Instantiate(rewardPrefab, rewardParent);//リワードアイコン

                reward.gameObject.SetActive(true);
                Singleton<IconLoader>.Instance.LoadIcon(reward, m_Quest.bonus_info[i].item_type, m_Quest.bonus_info[i].item_id);
            }
            #endregion

            // The first Init captures the template's texture as the default. Later Inits restore
            // it, so the previous quest's icon does not stay while the new one loads.
            if (m_DefaultTex == null)
            {
                m_DefaultTex = character.texture;
            }
            else
            {
                character.texture = m_DefaultTex;
            }

            // An Unknown clerk falls back to ClerkID.ミュウ. plateSprites is indexed from ID 1, so ID
            // 2 uses plateSprites[1].
            int chnumber = ((int)m_Quest.clerk.clerk_id == (int)Master.Clerk.ClerkID.Unknown) ? (int)Master.Clerk.ClerkID.ミュウ : (int)m_Quest.clerk.clerk_id;

            Singleton<IconLoader>.Instance.LoadQuestIcon(character, chnumber, false);
            background.sprite = plateSprites[chnumber - 1];
            playLabel.SetActive(m_Quest.type == QuestType.広告視聴);//動画の場合は再生アイコン

        }

        public void OnButtonClicked()
        {
            questList.OnItemClicked(m_Index);
        }
    }
}
