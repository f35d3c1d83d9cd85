/*
 * Fills one reward row with an item's count, name and icon from a BonusInfo. The first Init
 * remembers the icon's starting texture, and each later call restores it before IconLoader is
 * asked for the item's icon, so a reused row starts from the default instead of the previous item.
 */
using GameSystem;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Game.Asset;


namespace Game.Common.UI
{
    public class RewardInfo : MonoBehaviour
    {
        [SerializeField] private RawImage icon;
        [SerializeField] private Text countText;
        [SerializeField] private Text nameText;

        private Texture m_DefaultTex;

        public void Init( CommonData.BonusInfo info )
        {
            // A count of 3 shows as "x 3".
            countText.text = string.Format( "x {0}" ,info.count );
            nameText.text = info.item_info.name;
            if ( m_DefaultTex == null )
            {
                m_DefaultTex = icon.texture;
            }
            else
            {
                icon.texture = m_DefaultTex;
            }
            IconLoader.Instance.LoadIcon( icon , info.item_type , info.item_id );
        }
    }
}
