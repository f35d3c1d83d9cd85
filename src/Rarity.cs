/// <summary>
/// レア度 (rare). サーバーは 1 = N, 2 = R, 3 = SR.
/// </summary>
public enum Rarity
{
	None = 0,
}
