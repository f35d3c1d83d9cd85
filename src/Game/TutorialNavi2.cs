namespace Game
{
	/// <summary>
	/// マイページ (MyPage)のチュートリアルナビ.
	/// </summary>
	public class TutorialNavi2 : TutorialNaviScene<TutorialNavi2>
	{
	}
}
