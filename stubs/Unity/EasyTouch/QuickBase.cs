// Stand-in for HedgehogTeam.EasyTouch.QuickBase: the base of the Quick* components, with the axes they act along.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class QuickBase : MonoBehaviour
	{
		/// <summary>The axes a quick component moves its object along (values as in EasyTouch).</summary>
		public enum AffectedAxesAction
		{
			X = 0,
			Y = 1,
			XY = 3,
		}

		public AffectedAxesAction axesAction = AffectedAxesAction.XY;
	}
}
