/// <summary>
/// Type of a gacha (gacha/getgachalist.json gacha_type); the client reads no member of it.
/// </summary>
public enum GachaType
{
}
