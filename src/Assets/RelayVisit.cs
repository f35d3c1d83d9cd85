/*
 * Reads the other and otherUserData parameters in Awake and writes them back in Start before
 * moving to MyPage. MyPage therefore receives the same two values that were handed to this relay.
 */
using UnityEngine;
using Game;

namespace Game
{
	/// <summary>
	/// マイ画面と共通化するため、中継処理.
	/// </summary>
	public class RelayVisit : SceneBehaviour
	{
		private object	m_Other;

		private object	m_OtherData;

		#region プロトタイプ
		private void Awake()
		{
			base.Awake();

			m_Other		= DontDestroyClass.ParamTable<object>(this, "other");
			m_OtherData = DontDestroyClass.ParamTable<object>(this, "otherUserData");
		}

		private void Start()
		{
			DontDestroyClass.ParamTable(this, "other"			, m_Other);
			DontDestroyClass.ParamTable(this, "otherUserData"	, m_OtherData);

			GotoNext("MyPage");
		}
		#endregion
	}
}
