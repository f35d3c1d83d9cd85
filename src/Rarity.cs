/// <summary>
/// Rarity of an avatar part or a furniture (rare); the server sends 1 = N, 2 = R, 3 = SR.
/// </summary>
public enum Rarity
{
	None = 0,
}
