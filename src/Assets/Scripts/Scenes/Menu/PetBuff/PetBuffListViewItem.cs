/*
 * List row for one pet bonus that exposes its icon and text fields. While a bonus with a
 * non-negative time is attached, it rewrites the info text every frame as hours, minutes and
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class PetBuffListViewItem : MonoBehaviour
    {
        [SerializeField]
        private Image iconImage = default;
        [SerializeField]
        private Text bodyText = default;
        [SerializeField]
        private Text infoText = default;

        public GetBonusData.Bonus_info userData;

        public Image image
        {
            get { return this.iconImage; }
        }

        public string body
        {
            get { return this.bodyText.text; }
            set { this.bodyText.text = value; }
        }

        public string info
        {
            get { return this.infoText.text; }
            set { this.infoText.text = value; }
        }

        public int index
        {
            get;
            set;
        }
        private void Update()
        {
            if (userData != null && userData.bonus_limit_time >= 0)
            {
                int hh;
                int mm;
                int ss;
                // Example: 3725 seconds gives 5 seconds and 62 minutes, then 1 hour and 2 minutes,
                // shown as 01:02:05.
                ss = userData.bonus_limit_time % 60;
                mm = userData.bonus_limit_time / 60;
                hh = mm / 60;
                mm = mm % 60;

                info = string.Format("効果残り時間{0:00}:{1:00}:{2:00}", hh, mm, ss);

            }
        }
    }
}
