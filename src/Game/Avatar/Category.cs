/*
 * Avatar part categories whose values are the server's category ids; the numbers are sparse, not a
 * run.
 */
namespace Game.Avatar
{
	/// <summary>
	/// アバターパーツのカテゴリ (値はサーバーの category_id, 名前の2文字目からがアセットのフォルダ).
	/// </summary>
	public enum Category
	{
		None			= 0,
		_14_eyebrow		= 14,
		_15_hair		= 15,
		_19_cheek		= 19,
		_23_ear			= 23,
		_24_top			= 24,
		_25_bottom		= 25,
		_38_skin		= 38,
		Logo			= 39,
		SystemWear		= 40,
		SystemFavorite	= 41,
	}
}
