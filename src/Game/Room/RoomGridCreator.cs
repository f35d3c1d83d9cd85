/*
 * Lazily builds the room floor as an m_Width × m_Depth grid of child objects and hands cells out
 * by grid coordinate. Each child carries a transparent SpriteRenderer, a diamond-shaped
 * PolygonCollider2D and a RoomGridCell.
 */
using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 部屋の床のマス目.
	/// 最初に取得されたときに m_Width × m_Depth のマスを作る.
	/// </summary>
	public class RoomGridCreator : MonoBehaviour
	{
		[SerializeField]
		private int m_Width = 8;
		[SerializeField]
		private int m_Depth = 8;
		[SerializeField]
		private Vector2 m_AxisX = new Vector2(40f, -20f);
		[SerializeField]
		private Vector2 m_AxisY = new Vector2(-40f, -20f);

		private RoomGridCell[,] m_Cells;

		void Create()
		{
			m_Cells = new RoomGridCell[m_Width, m_Depth];
			// Diamond corners centred on the cell origin; with the default axes (40,-20) and
			// (-40,-20) they are (0,-20), (40,0), (0,20) and (-40,0), so neighbouring cells share
			// edges.
			var corners = new Vector2[]
			{
				(m_AxisX + m_AxisY) / 2f,
				(m_AxisX - m_AxisY) / 2f,
				-(m_AxisX + m_AxisY) / 2f,
				(m_AxisY - m_AxisX) / 2f,
			};
			for (int x = 0; x < m_Width; ++x)
			{
				for (int y = 0; y < m_Depth; ++y)
				{
					var obj = new GameObject(string.Format("Cell{0}_{1}", x, y));
					obj.transform.SetParent(transform, false);
					// Cell (x, y) sits at x·AxisX + y·AxisY; with the defaults, cell (2, 1) lands
					// at (80-40, -40-20) = (40, -60).
					obj.transform.localPosition = (Vector3)(m_AxisX * x + m_AxisY * y);
					// Alpha 0 keeps the cell invisible until SetSelect or SetError tints it.
					obj.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
					obj.AddComponent<PolygonCollider2D>().points = corners;

					var cell = obj.AddComponent<RoomGridCell>();
					cell.x = x;
					cell.y = y;
					m_Cells[x, y] = cell;
				}
			}
		}

		/// <summary>
		/// マスを取得 (範囲外はnull).
		/// </summary>
		public RoomGridCell GetGridCell(int x, int y)
		{
			// The grid is created on the first call, so no cells exist before something asks for
			// one.
			if (m_Cells == null)
			{
				Create();
			}
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Depth)
			{
				return null;
			}
			return m_Cells[x, y];
		}
	}
}
