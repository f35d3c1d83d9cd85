namespace Game
{
	/// <summary>
	/// 占い結果の項目 (talk/getfortune.json の category_id).
	/// </summary>
	public enum FortuneCategory
	{
		Total	= 1,
		Love	= 2,
		Money	= 3,
		Work	= 4,
	}
}
