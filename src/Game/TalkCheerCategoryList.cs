/*
 * Fills a scrolling list with one button per cheer sub-category and reports the chosen one back to
 * TalkCheer. The serialized template button becomes the first entry, and the others are copies
 * placed under the content transform. Each button's name holds the category id, which OnClicked
 * reads back out of it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class TalkCheerCategoryList : MonoBehaviour
    {
        [SerializeField]
        RectTransform m_Content;

        [SerializeField]
        Button m_CategoryButton;

        List<Button> m_CategoryButtonList;

        TalkCheer m_Cheer;

        public void Initialize(TalkCheer control, Dictionary<int, string> categoryList)
        {   
            m_Cheer = control;

            if (m_CategoryButtonList == null)
            {
                m_CategoryButtonList = new List<Button>();
            }
            else
            {
                // On rebuild, every copy is destroyed but the template is kept, because it is
                // reused for the first entry.
                foreach (var b in m_CategoryButtonList)
                {
                    if (b != m_CategoryButton)
                    {
                        Destroy(b.gameObject);
                    }
                }
                m_CategoryButtonList.Clear();
            }

            foreach (var category in categoryList)
            {
                Button button = null;
                if (m_CategoryButtonList.Count == 0)
                {
                    button = m_CategoryButton;
                }
                else
                {
                    button = Instantiate(m_CategoryButton, m_Content, false);
                }

                // The id is stored in the name, so "CategoryButton_12" gives 12 in OnClicked; the
                // label text is used as the display name.
                button.name = "CategoryButton_" + category.Key;
                button.GetComponentInChildren<Text>().text = category.Value;

                m_CategoryButtonList.Add(button);
            }
        }

        public void OnClicked(Button button)
        {
            // The part after the first underscore is parsed as the id, so this relies on the name
            // format set in Initialize.
            int categoryID = int.Parse(button.gameObject.name.Split('_')[1]);
            string categoryName = button.GetComponentInChildren<Text>().text;

            m_Cheer.OnSelectedCategory(categoryID, categoryName);
        }
    }
}
