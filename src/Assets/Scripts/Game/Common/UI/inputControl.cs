/*
 * Drives a text-input dialog: Active sets the message and button labels, stores the decide and
 * cancel callbacks and shows the input object. InputDecide and InputCancel hide it first and then
 * call the matching callback, passing the field's current text on decide. The callbacks are called
 * without a null check, so Active must have set both before either button handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Avatar;
using GameSystem;
using GameSystem.Pattern;
using Game.Asset;

namespace Game.Common.UI
{
    public class inputControl : MonoBehaviour
    {

        [SerializeField] private GameObject m_InputGameObject;

        [SerializeField] private Text m_MessageText;
        [SerializeField] private InputField m_InputField;

        /// <summary>
        /// Labels of the decide and cancel buttons, replaced on every Active call.
        /// </summary>
        [SerializeField] private Text m_Decide;
        [SerializeField] private Text m_Cancel;

        private System.Action<string> m_DecideAction;
        private System.Action m_CancelAction;

        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {
        }

        public void Active(string message, string decidetext, System.Action<string> decideaction, string canceltext, System.Action cancelaction)
        {
            m_MessageText.text = message;
            m_Decide.text = decidetext;
            m_Cancel.text = canceltext;
            m_DecideAction = decideaction;
            m_CancelAction = cancelaction;
            m_InputGameObject.SetActive(true);
        }

        public void InActive()
        {
            m_InputGameObject.SetActive(false);
        }
        public void InputDecide()
        {
            InActive();
            // InActive only deactivates the object, so the typed text is still in the field;
            // Active never clears it, so it also carries over to the next opening.
            var text = m_InputField.text;
            m_DecideAction(text);
        }
        public void InputCancel()
        {
            InActive();
            m_CancelAction();
        }
    }
}
