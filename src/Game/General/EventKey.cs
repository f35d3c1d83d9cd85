namespace Game.General
{
	/// <summary>
	/// Key of a user flag (userflag/get.json, userflag/set.json key).
	/// </summary>
	public enum EventKey
	{
		Talk = 6,
	}
}
