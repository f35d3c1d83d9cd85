/*
 * Hides the listed objects on wake and shows the image once the tutorial navigation flag reaches
 * 999. It then polls every frame until all configured quest flags are set, and at that point
 * destroys itself and reactivates the hidden objects.
 */
using System.Collections;

using UnityEngine;

namespace Game
{
	public class QMark : MonoBehaviour
	{
		[SerializeField]
		private TutorialQuestFlag[] m_QFlag;
		[SerializeField]
		private GameObject m_Image;

		[SerializeField]
		private GameObject[] m_OffObjs;

		private void Awake()
		{
			foreach(var gobj in m_OffObjs) {
				gobj.SetActive(false);
			}

		}

		private IEnumerator Start()
		{
			var tmgr = GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance;
			while(true) {
				var active = (int)tmgr.Flag >= 999;
				if (active != m_Image.activeSelf) {
					m_Image.SetActive(active);
				}
				if (m_Image.activeSelf) {
					break;
				}
				yield return null;
			}

			while(true) {
				TutorialQuestFlag qflag = TutorialQuestFlag.None;
				foreach(var flag in m_QFlag) {
					qflag |= flag;
				}
				// Passes only when each bit of the combined mask is also set in the manager's
				// flags; extra bits on the manager's side don't matter.
				if( (qflag & tmgr.QFlag) == qflag) {
					Destroy(gameObject);
					foreach(var gobj in m_OffObjs) {
						gobj.SetActive(true);
					}
				}
				yield return null;
			}
		}
	}
}
