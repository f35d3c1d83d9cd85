/*
 * Furniture categories whose values are the sub-category ids; they run from 0 to 20, then skip to
 * 22 for DecoWall, so 21 has no name here.
 */
namespace Game.FurnitureShop
{
	/// <summary>
	/// 家具のカテゴリ (値はサブカテゴリの category_id).
	/// </summary>
	public enum Category
	{
		None			= 0,
		RommScreen		= 1,
		RoomBathtub		= 2,
		RoomBed			= 3,
		RoomCahir		= 4,
		RoomCarpet		= 5,
		RoomCushion		= 6,
		RoomDesk		= 7,
		RoomElectro		= 8,
		RoomGoods		= 9,
		RoomLight		= 10,
		RoomPlushball	= 11,
		RoomShelf		= 12,
		RoomTv			= 13,
		HouseBase		= 14,
		HouseDiary		= 15,
		DecoBack		= 16,
		DecoFrame		= 17,
		DecoEffect		= 18,
		SystemWear		= 19,
		SystemFavorite	= 20,
		DecoWall		= 22,
	}
}
