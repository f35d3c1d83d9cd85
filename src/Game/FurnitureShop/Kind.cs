namespace Game.FurnitureShop
{
	/// <summary>
	/// Kind of a furniture (unity_category_id of its sub category); the value is the number of its asset folder (1_room, 3_house ...).
	/// </summary>
	public enum Kind
	{
		Room	= 1,
		Wall	= 2,
		House	= 3,
		Deco	= 4,
		Frame	= 5,
		Pet		= 6,
	}
}
