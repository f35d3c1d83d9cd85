// Stand-in for Arbor's built-in UIButtonTransition: a state's behaviour that moves its FSM when a UI Button is clicked (a page's write or reply button).
using UnityEngine;
using UnityEngine.UI;

namespace Arbor
{
	/// <summary>
	/// While its state is current, listens to the Button: clicked, it transitions to _NextState. In the scene table:
	/// { "$type": "Arbor.UIButtonTransition", "_Button": "@Page/Write", "_NextState": { "stateID": 2 } }.
	/// </summary>
	public class UIButtonTransition : StateBehaviour
	{
		[SerializeField] Button _Button;
		[SerializeField] StateLink _NextState = new StateLink();

		public override void OnStateBegin()
		{
			if (_Button != null) { _Button.onClick.AddListener(OnClick); }
		}

		public override void OnStateEnd()
		{
			if (_Button != null) { _Button.onClick.RemoveListener(OnClick); }
		}

		void OnClick()
		{
			Transition(_NextState);
		}
	}
}
