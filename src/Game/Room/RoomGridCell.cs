/*
 * One floor cell of the room grid: it records its grid coordinates and whether furniture occupies
 * it, tints its sprite to show where placing is allowed or not, and keeps one saved copy each of
 * its occupied flag and its color.
 */
using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 部屋の床のマス.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class RoomGridCell : MonoBehaviour
	{
		public int x;
		public int y;

		[SerializeField]
		private Color m_SelectColor = new Color(0f, 1f, 0f, 0.5f);
		[SerializeField]
		private Color m_ErrorColor = new Color(1f, 0f, 0f, 0.5f);

		private bool m_UseFlag;
		private bool m_StockUseFlag;
		private Color m_StockColor;

		/// <summary>
		/// Looked up on every access; RequireComponent keeps a SpriteRenderer on the object.
		/// </summary>
		private SpriteRenderer spriteRenderer
		{
			get { return GetComponent<SpriteRenderer>(); }
		}

		public bool GetUseFlag()
		{
			return m_UseFlag;
		}

		public void SetUseFlag(bool flag)
		{
			m_UseFlag = flag;
		}

		/// <summary>
		/// Only one saved value is kept, so a second StockUseFlag overwrites the first before
		/// RestoreUseFlag reads it.
		/// </summary>
		public void StockUseFlag()
		{
			m_StockUseFlag = m_UseFlag;
		}

		public void RestoreUseFlag()
		{
			m_UseFlag = m_StockUseFlag;
		}

		public void StockColor()
		{
			m_StockColor = spriteRenderer.color;
		}

		public void RestoreColor()
		{
			spriteRenderer.color = m_StockColor;
		}

		/// <summary>
		/// 置ける場所の表示.
		/// </summary>
		public void SetSelect()
		{
			spriteRenderer.color = m_SelectColor;
		}

		/// <summary>
		/// 置けない場所の表示.
		/// </summary>
		public void SetError()
		{
			spriteRenderer.color = m_ErrorColor;
		}
	}
}
