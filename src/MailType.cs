/// <summary>
/// メールの種類 (mailbox/list.json の type). Information は全種類.
/// </summary>
public enum MailType
{
	Information	= 0,
	Normal		= 1,
	Notice		= 2,
	Present		= 3,
	Trade		= 4,
	Friend		= 5,
}
