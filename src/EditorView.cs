/*
 * Runs the on-screen editing panel for placing room items: Init chooses which group of editor
 * controls is visible, slides the panels into view with DOTween and blocks double taps on the
 * pinch camera. Button handlers either clear that block and raise the decision or cancel events,
 * or simply forward the clicked button's GameObject to whoever subscribed. Inactive reverses Init:
 * it puts the drag handles back where Awake found them, hides every editor control and slides the
 * panels out. Awake must run before Inactive, because Inactive writes back the positions Awake
 * stored. The restore button stays hidden until RestoreButtonOn is called.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Room
{
    public class EditorView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform root;
        [SerializeField]
        private RectTransform m_ItemTrans;
        [SerializeField]
        private RectTransform m_BaseTrans;
        [SerializeField]
        private RectTransform m_SideTrans;
        [SerializeField]
        private QuickDrag m_RoomQDrag;
        [SerializeField]
        private QuickDrag m_DecoQDrag;
        [SerializeField]
        private GameObject m_ReStoreButton;

        /// <summary>
        /// Init sets m_BlockDoubleTap to true on this camera, and the decision and cancel handlers
        /// set it back to false.
        /// </summary>
        [SerializeField]
        private EditPinchCamera mEditCam;
        /// <summary>
        /// Init uses this value to pick which list of editor objects is shown; the other list is
        /// hidden.
        /// </summary>
        public enum Type
        {
            Room,
            Deco,
        }

        /// <summary>
        /// Awake records the world and local positions of both drag handles so that Inactive can
        /// undo any dragging done during an edit.
        /// </summary>
        Vector3 m_RoomQDrag_pos;
        Vector3 m_RoomQDrag_localPos;
        Vector3 m_DecoQDrag_pos;
        Vector3 m_DecoQDrag_localPos;
        bool m_UIDetect;

        [SerializeField]
        private List<GameObject> m_RoomEditors = new List<GameObject>();
        [SerializeField]
        private List<GameObject> m_DecoEditors = new List<GameObject>();

        /// <summary>
        /// OpenEditor tweens the base panel's anchored Y to 0, and CloseEditor tweens it to this
        /// value.
        /// </summary>
        [SerializeField]
        private float m_BaseTransCloseOffsetY = -128f;

        /// <summary>
        /// OpenEditor adds this value to the side panel's current anchored X and CloseEditor
        /// subtracts it, so the two calls must alternate for the panel to return to its start.
        /// </summary>
        [SerializeField]
        private float m_SideTransCloseOffsetX = 128f;

        /// <summary>
        /// The z of the incoming point is replaced with root's own z, so only x and y follow the
        /// caller and the panel keeps its depth.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            pos.z = root.transform.position.z;
            root.transform.position = pos;
        }

        void Awake()
        {
            m_RoomQDrag_pos = m_RoomQDrag.transform.position;
            m_RoomQDrag_localPos = m_RoomQDrag.transform.localPosition;
            m_DecoQDrag_pos = m_DecoQDrag.transform.position;
            m_DecoQDrag_localPos = m_DecoQDrag.transform.localPosition;
        }

        void Start()
        {
        }

        void Update()
        {

        }

        void OnDisable()
        {
        }

        /// <summary>
        /// Shows this view, enables only the editor list that matches type and opens the panels. It
        /// then hides the restore button until RestoreButtonOn, passes true to TopScreenOutCheck
        /// and blocks double taps. A type that is neither Room nor Deco leaves both lists as they
        /// were.
        /// </summary>
        public void Init(Type type)
        {
            gameObject.SetActive(true);

            if (type == Type.Room)
            {
                foreach (GameObject item in m_RoomEditors) { item.SetActive(true); }
                foreach (GameObject item in m_DecoEditors) { item.SetActive(false); }
            }
            else if (type == Type.Deco)
            {
                foreach (GameObject item in m_RoomEditors) { item.SetActive(false); }
                foreach (GameObject item in m_DecoEditors) { item.SetActive(true); }
            }
            OpenEditor();

            if (m_ReStoreButton != null)
            {
                m_ReStoreButton.SetActive(false);
            }

            // The closing handlers pass false here, so Init and close form a pair.
            Main.Instance.TopScreenOutCheck(true);

            mEditCam.m_BlockDoubleTap = true;
        }

        /// <summary>
        /// Writes back the handle positions stored by Awake, hides both editor lists and slides the
        /// panels closed.
        /// </summary>
        public void Inactive()
        {
            m_RoomQDrag.transform.position = m_RoomQDrag_pos;
            // The local position is written after the world one, so the stored local value is the
            // one that stays.
            m_RoomQDrag.transform.localPosition = m_RoomQDrag_localPos;

            m_DecoQDrag.transform.position = m_DecoQDrag_pos;
            m_DecoQDrag.transform.localPosition = m_DecoQDrag_localPos;

            foreach (GameObject item in m_RoomEditors) { item.SetActive(false); }
            foreach (GameObject item in m_DecoEditors) { item.SetActive(false); }

            CloseEditor();
        }

        /// <summary>
        /// The subscriber sets the ref bool to report whether the decision was accepted; it stays
        /// false when nobody subscribes.
        /// </summary>
        public event onClickCallBack OnClickDecisionButtonCallback;
        public event Action<GameObject> onClickRestore;
        public event Action<GameObject> onClickCancelButton;
        public event Action<GameObject> onClickInverseButton;
        public event Action<GameObject> onClickScaleButton;
        public event Action<GameObject, bool> onClickRotateButton;

        /// <summary>
        /// Called from code rather than from a button. It passes null as the button and returns the
        /// flag the handler set, or false when there is no handler.
        /// </summary>
        public bool OnClickDecisionButton()
        {
            Main.Instance.TopScreenOutCheck(false);
            mEditCam.m_BlockDoubleTap = false;

            if (m_ReStoreButton != null)
            {
                m_ReStoreButton.SetActive(false);
            }

            var retcode = false;
            if (OnClickDecisionButtonCallback != null)
            {
                OnClickDecisionButtonCallback(null, ref retcode);
            }
            return retcode;
        }

        /// <summary>
        /// The overload for button presses. It passes the button's GameObject, or null if there is
        /// no button, but discards the result and leaves the restore button as it is.
        /// </summary>
        public void OnClickDecisionButton(Button button)
        {
            Main.Instance.TopScreenOutCheck(false);
            mEditCam.m_BlockDoubleTap = false;

            var retcode = false;
            if (OnClickDecisionButtonCallback != null)
            {
                GameObject obj = null;
                if (button != null) { obj = button.gameObject; }
                OnClickDecisionButtonCallback(obj, ref retcode);
            }
        }

        /// <summary>
        /// Dereferences button, so this and the other forwarding handlers below need a non-null
        /// Button whenever a subscriber exists.
        /// </summary>
        public void OnClickRestore(Button button)
        {
            if (onClickRestore != null)
            {
                onClickRestore(button.gameObject);
            }
        }

        public void OnClickCancelButton(Button button)
        {
            Main.Instance.TopScreenOutCheck(false);
            mEditCam.m_BlockDoubleTap = false;

            if (m_ReStoreButton != null)
            {
                m_ReStoreButton.SetActive(false);
            }

            if (onClickCancelButton != null)
            {
                onClickCancelButton(button.gameObject);
            }
        }

        public void OnClickInverseButton(Button button)
        {
            if (onClickInverseButton != null)
            {
                onClickInverseButton(button.gameObject);
            }
        }

        public void OnClickScaleButton(Button button)
        {
            if (onClickScaleButton != null)
            {
                onClickScaleButton(button.gameObject);
            }
        }

        /// <summary>
        /// The rotate event carries true for left and false for right.
        /// </summary>
        public void OnClickRotateLeftButton(Button button)
        {
            if (onClickRotateButton != null)
            {
                onClickRotateButton(button.gameObject, true);
            }
        }

        public void OnClickRotateRightButton(Button button)
        {
            if (onClickRotateButton != null)
            {
                onClickRotateButton(button.gameObject, false);
            }
        }

        /// <summary>
        /// With a 300-tall item panel, the panel tweens to Y = -300 over 0.5 s while the base panel
        /// rises to 0.
        /// </summary>
        public void OpenEditor()
        {
            m_ItemTrans.DOAnchorPosY(-m_ItemTrans.rect.height, 0.5f);
            m_BaseTrans.DOAnchorPosY(0, 0.5f);

            if (m_SideTrans != null)
            {
                // The target is relative to the current X. If the panel sits at 0 and the offset
                // is 128, it moves to 128, and CloseEditor brings it back to 0.
                var endPos = m_SideTrans.anchoredPosition.x + m_SideTransCloseOffsetX;
                m_SideTrans.DOAnchorPosX(endPos, 0.5f);
            }
        }

        /// <summary>
        /// Raises the cancel event with a null GameObject and leaves TopScreenOutCheck, the
        /// double-tap block and the restore button as they are.
        /// </summary>
        public void CloseEditorMenu()
        {
            if (onClickCancelButton != null)
            {
                onClickCancelButton(null);
            }
        }

        public void CloseEditor()
        {
            var baseTransCloseOffsetY = m_BaseTransCloseOffsetY;
            // This reverses OpenEditor: the item panel returns to 0 and the base panel drops to
            // the close offset (-128 by default).
            m_ItemTrans.DOAnchorPosY(0, 0.5f);
            m_BaseTrans.DOAnchorPosY(baseTransCloseOffsetY, 0.5f);

            if (m_SideTrans != null)
            {
                var endPos = m_SideTrans.anchoredPosition.x - m_SideTransCloseOffsetX;
                m_SideTrans.DOAnchorPosX(endPos, 0.5f);
            }
        }

        /// <summary>
        /// RoomEditor calls this after a drag ends, so the user can move the item back to its
        /// stored position.
        /// </summary>
        public void RestoreButtonOn()
        {
            if (m_ReStoreButton != null)
            {
                m_ReStoreButton.SetActive(true);
            }
        }

    }
}
