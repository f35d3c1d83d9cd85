using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// A row of a ListView: icon, body text and info text.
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

		/// <summary>Icon</summary>
		public RawImage image
		{
			get { return this.m_IconImage; }
		}

		/// <summary>Body text</summary>
		public string body
		{
			get { return this.m_BodyText.text; }
			set { this.m_BodyText.text = value; }
		}

		/// <summary>Info text</summary>
		public string info
		{
			get { return this.m_InfoText.text; }
			set { this.m_InfoText.text = value; }
		}

		/// <summary>Index of the data entry shown in this row</summary>
		public int index
		{
			get;
			set;
		}

		#endregion
	}
}
