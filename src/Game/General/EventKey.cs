namespace Game.General
{
	/// <summary>
	/// ユーザーフラグのキー (userflag/get.json, userflag/set.json の key).
	/// </summary>
	public enum EventKey
	{
		Talk = 6,
	}
}
