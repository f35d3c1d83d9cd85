/*
 * Snaps a dragged object to a room grid cell and marks the cells its footprint would cover.
 * WidthHeight must be called first to give the footprint size, its orientation and the grid. Each
 * UpdatePosition call undoes the previous marking, collects the width-by-height cells starting at
 * the cell under the point, and marks them as error or selected. When the cell changes, it also
 * moves the object there and raises OnUpdatePosition. ResetSelectAndUseFlag commits the current
 * cells as used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Room
{
	public class GridSnapper : MonoBehaviour
	{
		int width;
		int height;
		bool inverse = false;

		bool m_ErrorSelect = false;

		List<RoomGridCell> m_SelectGrids = new List<RoomGridCell>();

		public bool m_MoveEnable = false;

		Vector3 m_oldPos;

		Vector3	m_tapPoint = Vector3.zero;

		public int SnapPositionX { get; private set; }
		public int SnapPositionY { get; private set; }

		private RoomGridCreator m_roomGridCreator = null;
		public event System.Action<int, int> OnUpdatePosition;
		
		// Use this for initialization
		void Start()
		{

		}
	
		// Update is called once per frame
		void Update()
		{
		}

		public void UpdatePosition(Vector3 inpos)
		{
			var pos = inpos;
			var cols = Physics2D.OverlapPointAll(pos);
			foreach (var col in cols)
			{
				var cell = col.GetComponent<RoomGridCell>();
				if (cell != null)
				{
					// Undoing first keeps only the current footprint marked and clears
					// m_ErrorSelect for this pass.
					RestoreSelects();
					// 選択マスを更新する...
					for (var i = 0; i < height; i++)
					{
						for (var j = 0; j < width; j++)
						{
							RoomGridCell selectCell = null;
							// inverse swaps which grid axis width runs along: for width 2 and
							// height 1 at cell (3,5), the normal case gives (3,5),(3,6) and
							// inverse gives (3,5),(4,5).
							if (this.inverse)
							{
								selectCell = m_roomGridCreator.GetGridCell( cell.x + j, cell.y + i );
							}
							else
							{
								selectCell = m_roomGridCreator.GetGridCell( cell.x + i, cell.y + j );
							}
							// A cell outside the grid, or one already in use, makes the whole
							// footprint an error.
							if ( selectCell != null )
							{
								if (selectCell.GetUseFlag())
								{
									m_ErrorSelect = true;
								}
								m_SelectGrids.Add(selectCell);
							}
							else
							{
								m_ErrorSelect = true;
							}
						}
					}
					foreach (var select in m_SelectGrids)
					{
						if( m_ErrorSelect )
						{
							// The values stocked before SetError or SetSelect are what
							// RestoreSelects later puts back.
							select.StockUseFlag();
							select.StockColor();
							select.SetError();
						}
						else
						{
							select.StockUseFlag();
							select.StockColor();
							select.SetSelect();
						}
					}

					if( SnapPositionX != cell.x || SnapPositionY != cell.y )
					{
						if(SnapPositionX != cell.x)
						{
							SnapPositionX = cell.x;
						}
						if(SnapPositionY != cell.y)
						{
							SnapPositionY = cell.y;
						}

						StockOldPos( this.transform.position );

						// z is kept, so only the x and y of the cell collider's position are used.
						this.transform.position = new Vector3(col.transform.position.x, col.transform.position.y, this.transform.position.z);

						if(this.OnUpdatePosition != null)
						{
							OnUpdatePosition(SnapPositionX, SnapPositionY);
						}
					}

				}
			}
		}

		public void WidthHeight(int w, int h, bool ininverse, RoomGridCreator roomGridCreator)
		{
			width = w;
			height = h;

			inverse = ininverse;

			m_roomGridCreator = roomGridCreator;
		}

		public void StockOldPos(Vector3 inpos)
		{
			m_oldPos = inpos;
		}

		public void RestoreSelects()
		{
			foreach (var select in m_SelectGrids)
			{
				select.RestoreUseFlag();
				select.RestoreColor();
			}

			m_SelectGrids.Clear();

			m_ErrorSelect = false;
		}

		public void ResetSelectAndUseFlag()
		{
			foreach (var select in m_SelectGrids)
			{
				select.RestoreUseFlag();
				select.RestoreColor();
				select.SetUseFlag(true);
			}

			m_SelectGrids.Clear();

			m_ErrorSelect = false;
		}

		public bool CheckError()
		{
			return m_ErrorSelect;
		}
	}
}
