namespace Proto.Interface
{
	/// <summary>
	/// お気に入りスロット (a saved outfit or room layout): its name and the address of its picture.
	/// </summary>
	public interface SlotInterface
	{
		string GetName();
		string GetUrl();
	}
}
