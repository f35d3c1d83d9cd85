/// <summary>
/// クエストの内容 (quest/list.json の type).
/// </summary>
public enum QuestType
{
	広告視聴			= 1,
	タイムラインを見る	= 2,
}
