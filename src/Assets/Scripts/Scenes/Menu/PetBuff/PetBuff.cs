/*
 * Page that lists the player's pet bonuses. Awake requests user data, then the pet bonus data.
 * Only when that data holds at least one bonus does it show the list view and fill it with this
 * page as the source. The list then calls GetItemCount and OnUpdateItem, which read the bonus
 * array kept by GameManager. GetItemType always gives 0, so all rows share one template.
 */
using Game.UI;
using GameSystem;
using GameSystem.Pattern;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class PetBuff : PageBehaviour, GameSystem.UI.ListView.IItemListView
    {
        [SerializeField]
        private PetBuffListViewItem item = default;
        [SerializeField]
        private GameSystem.UI.ListView itemList = default;

        int testframe;
        bool testf = true;

        void Awake()
        {
            base.Awake();
            // The bonus request is made inside the user-data callback, so it starts only after
            // user data arrives.
            GameSystem.GameManager.Instance.RequestUserData((UserData userdata) =>
            {
                GameSystem.GameManager.Instance.RequestPetBuff((GetBonusData indata) =>
                {
                    if (indata.bonus_info.Length > 0)
                    {
                        itemList.gameObject.SetActive(true);
                        itemList.Init(this, item.gameObject);
                        itemList.RefreshContent();
                    }
                });
            });
        }

        private void Update()
        {
            if (testf && testframe > 30)
            {
                testf = false;
            }
            testframe++;
        }


        // IListView.OnUpdateItem
        public void OnUpdateItem(int index, int itemType, GameObject obj)
        {
            var item = obj.GetComponent<PetBuffListViewItem>();
            var arr = GameSystem.GameManager.Instance.getBonusData.bonus_info[index];

            if (item != null)
            {
                item.index = index;
                var icons = Main.Instance.m_petBuffSprites;
                // The icon index is bonus_id minus one, so bonus_id 3 with five sprites shows
                // sprite 2. Ids beyond the sprite count hide the image.
                if (arr.bonus_id - 1 < icons.Count)
                {
                    item.image.sprite = icons[arr.bonus_id - 1];
                    item.image.enabled = true;
                }
                else
                {
                    item.image.enabled = false;
                }
                item.body = arr.name;
                // A non-negative count shows the remaining uses. Otherwise the bonus is attached
                // to the row, whose Update shows the remaining time.
                if (arr.bonus_limit_count >= 0)
                {
                    item.info = "残りは" + arr.bonus_limit_count.ToString() + "回です";
                }
                else
                {
                    item.userData = arr;
                }
            }
        }
        // IListView.GetItemCount
        public int GetItemCount()
        {
            var bonusdata = GameSystem.GameManager.Instance.getBonusData;
            if (bonusdata != null)
            {
                return bonusdata.bonus_info.Length;
            }
            else
            {
                return 0;
            }
        }
        // IListView.GetItemType
        public int GetItemType(int index)
        {
            return 0;
        }


        /// <summary>
        /// Calls the base scene's navigation directly, because PageBehaviour's GotoBack is private,
        /// so neither the hide animation nor m_Lock applies.
        /// </summary>
        public void OnClickBack()
        {
            GotoBack();
        }

    }
}
