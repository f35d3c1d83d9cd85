// Stand-in for Spine.Unity's inspector attributes (SpineAnimation, SpineSlot, SpineBone): they only mark fields; nothing reads them.
using System;

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field)]
	public abstract class SpineAttributeBase : Attribute
	{
		/// <summary>The field (on the same object) holding the skeleton whose names the marked field picks from.</summary>
		public string dataField = "";
	}

	public sealed class SpineAnimation : SpineAttributeBase
	{
		public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
		{
			this.dataField = dataField;
		}
	}

	public sealed class SpineSlot : SpineAttributeBase
	{
		public bool containsBoundingBoxes;

		public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false, bool includeNone = true, bool fallbackToTextField = false)
		{
			this.dataField = dataField;
			this.containsBoundingBoxes = containsBoundingBoxes;
		}
	}

	public sealed class SpineBone : SpineAttributeBase
	{
		public SpineBone(string startsWith = "", bool includeNone = true, string dataField = "", bool fallbackToTextField = false)
		{
			this.dataField = dataField;
		}
	}
}
