/*
 * Lists quests by tab, with an optional rewarded-video quest. Awake registers the
 * AdstirVideoReward callbacks and starts an ad load, and either load result requests the quest
 * list. OnRequestData keeps 広告視聴 quests only when an ad loaded, then filters by the current
 * QuestKind into m_List, which the scroll rect reads through GetItemCount and GetListItem. Tapping
 * an ad quest claims it if cleared or plays the video, whose completion claims it and reloads.
 * Other quests go to QuestInfo, and on return a claimed quest is removed from both lists and from
 * the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using GameSystem;
using GameSystem.Pattern;
using GameSystem.UI;
using System;
/// <summary>
/// クエストリスト
/// 
/// </summary>
namespace Game.Page
{
    public class QuestList : PageBehaviour, IContentFiller
    {
        /// <summary>
        /// media and spot identify the ad placement passed to AdstirVideoAds.Init, CanShow, Load
        /// and Show.
        /// </summary>
        const string media = "MEDIA-00000000"; //アドスタークエスト用MediaID
        const int spot = 1;                    //アドスタークエスト用SpotID

        [SerializeField]
        private QuestListItem listItem;

        [SerializeField]
        private ListScrollRect listScrollRect;
        [SerializeField]
        private GameObject listNothing;
        [SerializeField]
        private ToggleText[] m_ToggleTexts;

        private Quest m_Parent;

        /// <summary>
        /// Pairs a tab label with its on and off colours. m_ToggleTexts is indexed by QuestKind
        /// value minus one.
        /// </summary>
        [System.Serializable]
        private class ToggleText
        {
            public Text m_Text;
            public Color32 m_OnColor = Color.white;
            public Color32 m_OffColor = Color.white;

            public void SetColor(bool isOn)
            {
                if (isOn)
                {
                    m_Text.color = m_OnColor;
                }
                else
                {
                    m_Text.color = m_OffColor;
                }
            }
        }

        /// <summary>クエストのリストの元データ(全部のタブ)</summary>
        private List<QuestListData.Quest> m_QuestList = null;
        /// <summary>表示するクエストのリスト</summary>
        private List<QuestListData.Quest> m_List = null;

        /// <summary>アドスタークエスト用クエスト</summary>
        private QuestListData.Quest m_AdstirQuest;

        /// <summary>
        /// Set in OnApplicationPause and cleared on the next Update, which then calls
        /// AndroidResume.
        /// </summary>
        private bool m_Paused = false;

        /// <summary>
        /// m_AdstirInitialized gates the pause and resume calls. m_AdstirSucceed decides whether ad
        /// quests survive OnRequestData.
        /// </summary>
        private bool m_AdstirInitialized = false;
        private bool m_AdstirSucceed = false;
        QuestKind m_Mode;
        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            // Reads the Quest root that Quest.Start stored under QUEST_PARENT, so that Start must
            // have run first. HideComplete uses it to go back.
            m_Parent = DontDestroyClass.ParamTable<Quest>(this, Quest.QUEST_PARENT);

            // QuestKind.Dailyで初期化
            m_Mode = QuestKind.Daily;
            // Both the list and the empty label stay hidden until the first quest data arrives.
            listScrollRect.gameObject.SetActive(false);
            listNothing.SetActive(false);

            //アドスターCpmdでデイリー受け取りをやる場合は入れる
            if (!string.IsNullOrEmpty(media))
            {
                AdstirVideoAds.SetMediaUserID(GameManager.Instance.userData.userbase.user_id.ToString());
                AdstirVideoAds.Init(media, new int[] { spot });
                // The callbacks are assigned before AdstirLoad, because AdstirLoad may call
                // AdstirOnLoad at once, or the SDK fires OnLoad or OnFailToLoad later. Both paths
                // then request the quest list.
                AdstirVideoReward.OnLoad = AdstirOnLoad;
                AdstirVideoReward.OnFailToLoad = AdstirOnFailToLoad;
                AdstirVideoReward.OnStart = AdstirOnStart;
                AdstirVideoReward.OnFailToStart = AdstirOnFailToStart;
                AdstirVideoReward.OnComplete = AdstirOnComplete;
                AdstirVideoReward.OnCancel = AdstirOnCancel;
                AdstirVideoReward.OnFinish = AdstirOnFinish;
                AdstirVideoReward.OnClose = AdstirOnClose;
                m_AdstirInitialized = true;
                m_AdstirSucceed = false;
                AdstirLoad();
            }
            else
            {
                m_AdstirInitialized = false;
                m_AdstirSucceed = false;
                // Without ads, the list is requested straight away and ad quests are filtered out.
                Singleton<QuestListManager>.Instance.Request(OnRequestData);
            }

        }
        void Update()
        {
            if (m_Paused)
            {
                m_Paused = false;
                if (m_AdstirInitialized)
                {
                    AdstirVideoReward.AndroidResume();
                }
            }
        }
        void OnApplicationPause()
        {
            m_Paused = true;
            if (m_AdstirInitialized)
            {
                AdstirVideoReward.AndroidPause();
            }
        }

        private void OnRequestData(QuestListData result)
        {
            m_QuestList = result.data.list;

            if (!m_AdstirSucceed) //広告視聴を取り除く
            {
                // Drops 広告視聴 quests unless an ad load succeeded, so the ad row never appears
                // without a video behind it.
                m_QuestList = m_QuestList.Where(q => { return q.type != QuestType.広告視聴; }).ToList();
            }

            //クリアしているクエストを後ろに持ってくる
            m_QuestList = m_QuestList.OrderByDescending(item => { return item.isClear; }).ToList();

            // Keeps the current tab; m_Mode starts as QuestKind.Daily from Awake.
            SetMode(m_Mode); //とりあえずそのままセット
        }

        private void SetMode(QuestKind mode)
        {
            m_Mode = mode;

            // Rebuilds m_List from the full list for this tab. The scroll rect is then rebuilt and
            // shown only when the tab has quests, and listNothing is shown otherwise.
            m_List = m_QuestList.Where(q => { return q.kind == m_Mode; }).ToList();

            listScrollRect.RebuildContent();
            listScrollRect.gameObject.SetActive(m_List.Count > 0);

            listNothing.SetActive(!listScrollRect.gameObject.activeSelf);
        }

        /// <summary>
        /// index is a position in m_List, the filtered tab list. The same index goes to the item
        /// for its click callback.
        /// </summary>
        public GameObject GetListItem(int index, int itemType, GameObject obj)
        {
            QuestListItem item;
            if (obj == null)//objがアタッチされていない時
            {
                item = Instantiate(listItem.GetComponent<QuestListItem>());//クエストプレファブを作成
            }
            else
            {
                item = obj.GetComponent<QuestListItem>();
            }
            item.Init(index, m_List[index]);

            return item.gameObject;
        }

        public override void OnStateBack()
        {
            base.OnStateBack();
            // QuestInfo writes KEY_CLEAR after a claim. The quest stored under KEY_QUEST_DATA is
            // removed from both lists and from QuestListManager, and the empty label is updated.
            if (scene.param.ContainsKey(QuestInfo.KEY_CLEAR))
            {
                QuestListData.Quest clearQuest = scene.param[QuestInfo.KEY_QUEST_DATA] as QuestListData.Quest;
                m_List.Remove(clearQuest);
                m_QuestList.Remove(clearQuest);
                Singleton<QuestListManager>.Instance.Remove(clearQuest);
                listScrollRect.RefreshContent();                
                listScrollRect.gameObject.SetActive(m_List.Count > 0);
                listNothing.SetActive(!listScrollRect.gameObject.activeSelf);
            }
        }

        //タブの切替
        public void OnToggleChanged(Toggle toggle)
        {
            // The toggle name must be a QuestKind member. Every toggle event recolours its label,
            // but only a toggle turning on changes the tab; with QuestKind value 1,
            // m_ToggleTexts[0] is recoloured.
            QuestKind mode = (QuestKind)System.Enum.Parse(typeof(QuestKind), toggle.name);

            if (toggle.isOn)
            {
                SetMode(mode);                
            }

            m_ToggleTexts[((int)mode) - 1].SetColor(toggle.isOn);
        }
        //クエスト情報押したら
        public void OnItemClicked(int index)
        {
            QuestListData.Quest item = m_List[index];

            // Ad quests are handled here instead of in QuestInfo. A cleared one is claimed through
            // QuestClear and the list is reloaded. An uncleared one plays the video if the spot
            // has one ready, and nothing happens otherwise.
            if (item.type == QuestType.広告視聴)
            {
                m_AdstirQuest = item;
                if (m_AdstirQuest.isClear)
                {
                    GameObject page = Instantiate(Resources.Load("Prefab/QuestClear")) as GameObject;
                    QuestClear onay = page.GetComponent<QuestClear>();
                    onay.Initialize(m_AdstirQuest, () =>
                        {
                            Singleton<QuestListManager>.Instance.Request(OnRequestData);
                        }
                    );
                }
                else
                {
                    if (AdstirVideoReward.CanShow(spot))
                    {
                        AdstirVideoReward.Show(spot);
                    }
                }
            }
            else
            {
                // Stores the quest for QuestInfo.Awake to read before the page opens.
                DontDestroyClass.ParamTable(this, QuestInfo.KEY_QUEST_DATA, m_List[index]);
                GotoNext("QuestInfo", false);
            }
        }

        public int GetItemCount()
        {
            if (m_List == null) return 0;
            return m_List.Count;
        }

        public int GetItemType(int index)
        {
            return 0;
        }

        public void OnClickCloseButton()
        {
            Hide();
        }

        /// <summary>
        /// Leaving the list returns the whole quest scene through the parent.
        /// </summary>
        protected override void HideComplete()
        {
            HideCompleteCallBack();
            m_Parent.GotoBack();
        }

        /// <summary>
        /// 広告取得
        /// </summary>
        public void AdstirLoad()
        {
            // When an ad is already loaded, AdstirOnLoad is called directly, so the quest list is
            // requested on either branch once loading resolves.
            if (!AdstirVideoReward.CanShow(spot))
            {
                AdstirVideoReward.Load(spot);
            }
            else
            {
                AdstirOnLoad(spot);
            }
        }

        /// <summary>
        /// 広告読み込みイベント(ADSTIR)
        /// </summary>
        public void AdstirOnLoad(int spot)
        {
            // Marks ads as available and reloads the quests so the ad quest is kept.
            m_AdstirSucceed = true;
            Singleton<QuestListManager>.Instance.Request(OnRequestData);
        }
        /// <summary>
        /// 広告読み込み失敗イベント(ADSTIR)
        /// </summary>
        public void AdstirOnFailToLoad(int spot)
        {
            m_AdstirSucceed = false;
            Singleton<QuestListManager>.Instance.Request(OnRequestData);
        }
        /// <summary>
        /// 広告スタートイベント(ADSTIR)
        /// </summary>
        public void AdstirOnStart(int spot)
        {
        }
        public void AdstirOnFailToStart(int spot)
        {
        }
        /// <summary>
        /// 広告視聴完了イベント(ADSTIR)   ここで報酬OKのAPI叩く
        /// </summary>
        public void AdstirOnComplete(int spot)
        {
            // Completion claims m_AdstirQuest, which OnItemClicked set before Show. After the
            // claim dialog, the next ad is loaded, which also reloads the quest list.
            GameObject page = Instantiate(Resources.Load("Prefab/QuestClear")) as GameObject;
            QuestClear onay = page.GetComponent<QuestClear>();
            onay.Initialize(m_AdstirQuest, () =>
            {
                AdstirLoad();
            }
                    );
        }
        public void AdstirOnCancel(int spot)
        {
        }
        public void AdstirOnFinish(int spot)
        {
        }
        public void AdstirOnClose(int spot)
        {
        }



    }
}
