/*
 * One row of a list view that exposes an icon, body and info texts, and the index of the data it
 * shows. The text properties read and write the assigned Text components directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// ListViewの一行.
	/// </summary>
	public class ListViewItem : MonoBehaviour
	{
		#region SerializeField

		[SerializeField]
		private RawImage m_IconImage = null;
		[SerializeField]
		private Text m_BodyText = null;
		[SerializeField]
		private Text m_InfoText = null;

		#endregion

		#region Properties

		/// <summary>アイコン</summary>
		public RawImage image
		{
			get { return this.m_IconImage; }
		}

		/// <summary>本文</summary>
		public string body
		{
			get { return this.m_BodyText.text; }
			set { this.m_BodyText.text = value; }
		}

		/// <summary>情報</summary>
		public string info
		{
			get { return this.m_InfoText.text; }
			set { this.m_InfoText.text = value; }
		}

		/// <summary>表示しているデータの番号</summary>
		public int index
		{
			// Plain storage for whoever fills the row; it is 0 until set.
			get;
			set;
		}

		#endregion
	}
}
