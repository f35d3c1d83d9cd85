namespace Game
{
	/// <summary>
	/// 他のユーザーとのフレンド状態 (user/getotherdata.json の friend).
	/// </summary>
	public enum FriendStatus
	{
		None		= 0,
		Request		= 1,
		Friend		= 2,
		Release		= 3,
		Cancel		= 4,
		Deny		= 5,
		Received	= 6,
		Block		= 7,
	}
}
