/*
 * One result row: shows the name and the count as "x N" (a count of 3 shows "x 3"), and asks
 * IconLoader to fill the icon from the item type and id.
 */
using Game.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	/// <summary>
	/// 獲得結果の一行 (アイコン、名前、個数).
	/// </summary>
	public class ResultItem : MonoBehaviour
	{
		public class ResultInfo
		{
			public int item_id;
			public string name;
			public int count;
			public ItemType itemtype;
		}

		[SerializeField]
		private RawImage m_Icon;
		[SerializeField]
		private Text m_Name;
		[SerializeField]
		private Text m_Count;

		public void Setup(ResultInfo info)
		{
			m_Name.text = info.name;
			m_Count.text = string.Format("x {0}", info.count);
			IconLoader.Instance.LoadIcon(m_Icon, info.itemtype, info.item_id);
		}
	}
}
