/// <summary>
/// ガチャの種類 (gacha_type). クライアントでは値を見ない.
/// </summary>
public enum GachaType
{
}
