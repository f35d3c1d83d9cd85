namespace Game
{
	/// <summary>
	/// タウン (Town)のチュートリアルナビ.
	/// </summary>
	public class TutorialNavi4 : TutorialNaviScene<TutorialNavi4>
	{
	}
}
