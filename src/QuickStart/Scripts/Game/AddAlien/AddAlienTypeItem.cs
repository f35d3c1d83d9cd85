/*
 * Shows one alien type in the selection list and reports a tap through the callback held in its
 * data, passing itself back to the owner.
 */
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class AddAlienTypeItem : ListContentItem<AddAlienGetNew.TypeItemData>
    {
        public AddAlienGetNew.TypeItemData m_Data;

        [SerializeField]
        Text m_Title = null;

        public override void Setup(AddAlienGetNew.TypeItemData data)
        {
            m_Data = data;
            m_Title.text = m_Data.title;
        }

        public void OnClickedItem()
        {
            // Items with no callback set ignore the tap.
            if (m_Data.callback != null)
            {
                m_Data.callback(this);
            }
        }
    }
}
