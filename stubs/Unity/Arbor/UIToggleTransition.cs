// Stand-in for Arbor's built-in UIToggleTransition: a state's behaviour that moves its FSM when a UI Toggle is switched (a page's tabs).
using UnityEngine;
using UnityEngine.UI;

namespace Arbor
{
	/// <summary>
	/// While its state is current, listens to the Toggle: switched on, it transitions to _ChangeTrueState. In the scene table:
	/// { "$type": "Arbor.UIToggleTransition", "_Toggle": "@Page/Tabs/Fine", "_ChangeTrueState": { "stateID": 2 } }.
	/// </summary>
	public class UIToggleTransition : StateBehaviour
	{
		[SerializeField] Toggle _Toggle;
		[SerializeField] StateLink _ChangeTrueState = new StateLink();

		public override void OnStateBegin()
		{
			if (_Toggle != null) { _Toggle.onValueChanged.AddListener(OnValueChanged); }
		}

		public override void OnStateEnd()
		{
			if (_Toggle != null) { _Toggle.onValueChanged.RemoveListener(OnValueChanged); }
		}

		void OnValueChanged(bool isOn)
		{
			if (isOn) { Transition(_ChangeTrueState); }
		}
	}
}
