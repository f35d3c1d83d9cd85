/// <summary>
/// クエストのタブ (quest/list.json の kind). トグル名はメンバー名.
/// </summary>
public enum QuestKind
{
	Daily = 1,
}
