using UnityEngine;

namespace Game
{
	/// <summary>
	/// 他のユーザーのプロフィール (OtherProfile)のチュートリアルナビ.
	/// </summary>
	public class TutorialNavi6 : TutorialNaviScene<TutorialNavi6>
	{
		protected override void Awake()
		{
			base.Awake();

			// 訪問先 (RelayVisit, MyPage)でも残す
			DontDestroyOnLoad(gameObject);
		}

		public override void OnEnd()
		{
			Destroy(gameObject);
		}
	}
}
