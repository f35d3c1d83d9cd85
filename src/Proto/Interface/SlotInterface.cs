namespace Proto.Interface
{
	/// <summary>
	/// お気に入りスロット (着せ替えか部屋の配置): 名前と画像のアドレス.
	/// </summary>
	public interface SlotInterface
	{
		string GetName();
		string GetUrl();
	}
}
