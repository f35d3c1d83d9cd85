/*
 * Asks the server for the footprints on the user's page when the page starts, adds each one to the
 * content filler, then refreshes it.
 */
using UnityEngine;

namespace Game.Page
{
	/// <summary>
	/// 足跡リスト (マイページに来た人).
	/// </summary>
	public class VisitersList : PageBehaviour
	{
		#region フィールド
		[SerializeField]
		private VisitersListContentFiller	m_ContentFiller		= null;
		#endregion

		#region プロトタイプ
		private void Start()
		{
			GetFootstamp();
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 足跡を取得する.
		/// </summary>
		private void GetFootstamp()
		{
			Network.Apis.WebRequest<FootstampData>("userfine/getfootstamp.json", new WWWForm(), (result)=>{

				if (result != null && result.status == 0)
				{
					foreach(var footstamp in result.data.footstamp)
					{
						m_ContentFiller.AddItem(footstamp);
					}
				}
				// Refreshes even when the request fails, so the list is still drawn, empty if
				// nothing was added.
				m_ContentFiller.RefleshContent();
			});
		}
		#endregion
	}
}
