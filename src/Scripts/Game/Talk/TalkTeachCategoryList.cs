/*
 * Builds the category buttons for TalkTeach and reports a tapped button back to it as an id and
 * name. The template button is reused as the first entry and copies are made under m_Content for
 * the rest. Each button's name carries its id, and OnClicked parses that name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Game
{
	public class TalkTeachCategoryList : MonoBehaviour
	{
		[SerializeField] private RectTransform	m_Content;
		[SerializeField] private Button			m_CategoryButton;

		private TalkTeach	m_Talk;
		private List<Button>	m_CategoryButtonList;

		/// <summary>
		/// カテゴリのリストを作る
		/// </summary>
		/// <param name="categoryList">Category list.</param>
		public void Initialize(TalkTeach control, Dictionary<int, string> categoryList)
		{
			m_Talk = control;

			// On later calls the previous copies are destroyed but the template is kept, and the
			// list is emptied before rebuilding.
			if( m_CategoryButtonList == null )
			{
				m_CategoryButtonList = new List<Button>();
			}
			else
			{
				foreach (Button obj in m_CategoryButtonList)
				{
					if (obj != m_CategoryButton) GameObject.Destroy(obj.gameObject);
				}
				m_CategoryButtonList.Clear();
			}

			foreach( var category in categoryList )
			{
				Button		obj = null;
				// The first entry reuses the template, so a single-category list creates no
				// copies.
				if( m_CategoryButtonList.Count == 0 )
				{
					obj = m_CategoryButton;
				}
				else
				{
					obj = GameObject.Instantiate<Button>( m_CategoryButton, m_Content, false );
				}
				// The id is stored in the name as CategoryButton_<id>; OnClicked reads the part
				// after the underscore.
				obj.gameObject.name = "CategoryButton_" + category.Key;
				obj.GetComponentInChildren<Text>().text = category.Value;

				m_CategoryButtonList.Add(obj);
			}
		}

		/// <summary>カテゴリ選択

		/// </summary>
		/// <param name="button">Button.</param>
		public void OnClicked( Button button )
		{
			// Example: a button named CategoryButton_7 yields id 7, and its label text is passed
			// as the name.
			int	categoryId = int.Parse( button.gameObject.name.Split('_')[1] );
			string	categoryName = button.GetComponentInChildren<UnityEngine.UI.Text>().text;
			m_Talk.OnSelectedCategory( categoryId , categoryName );
		}
	}
}
