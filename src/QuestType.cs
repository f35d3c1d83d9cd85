/// <summary>
/// What a quest asks the player to do (quest/list.json type).
/// </summary>
public enum QuestType
{
	広告視聴			= 1,
	タイムラインを見る	= 2,
}
