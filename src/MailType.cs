/// <summary>
/// Kind of a mailbox message (mailbox/list.json type); Information asks for the list of every kind.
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
