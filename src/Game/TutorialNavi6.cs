namespace Game
{
	/// <summary>
	/// 他のユーザーのプロフィール (OtherProfile)のチュートリアルナビ.
	/// </summary>
	public class TutorialNavi6 : TutorialNaviScene<TutorialNavi6>
	{
	}
}
