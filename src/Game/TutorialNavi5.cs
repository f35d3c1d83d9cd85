namespace Game
{
	/// <summary>
	/// ガチャ (Gacha)のチュートリアルナビ.
	/// </summary>
	public class TutorialNavi5 : TutorialNaviScene<TutorialNavi5>
	{
	}
}
