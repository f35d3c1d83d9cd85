namespace Game
{
	/// <summary>
	/// Field of a fortune result (talk/getfortune.json category_id).
	/// </summary>
	public enum FortuneCategory
	{
		Total	= 1,
		Love	= 2,
		Money	= 3,
		Work	= 4,
	}
}
