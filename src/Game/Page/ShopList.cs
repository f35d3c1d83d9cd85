namespace Game.Page
{
	/// <summary>
	/// ショップ一覧.
	/// The shop list's keys: KEY_COORDEROOMCALL marks a shop opened from the dressing room or the room editor.
	/// </summary>
	public class ShopList
	{
		public static string KEY_COORDEROOMCALL = "CoordeRoomCall";
	}
}
