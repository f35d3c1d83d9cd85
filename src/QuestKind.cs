/// <summary>
/// Tab a quest belongs to (quest/list.json kind); toggles are named after the members.
/// </summary>
public enum QuestKind
{
	Daily = 1,
}
