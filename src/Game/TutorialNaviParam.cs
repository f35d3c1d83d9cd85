/*
 * Holds the scene-side data shared by the navi states: the root, the m_Sotai coordinator that
 * TutorialNaviInit clones, the left and right slots, the end events, and the clerk-to-coordinator
 * map.
 */
namespace Game {
    using System.Collections.Generic;
    using Common.UI;
    using Master.Clerk;
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialNaviParam : MonoBehaviour {
        public enum Place {
            Left, Right,
        }

        [System.Serializable]
        public class NaviChara {
            public Transform m_Pos;
            public Balloon m_Balloon;
        }

        public Transform m_Root;
        public Avatar.AvatarCoordinator m_Sotai;
        public NaviChara m_Left;
        public NaviChara m_Right;

        public UnityEvent m_EndEvents = new UnityEvent();
        
        public Dictionary<ClerkID, Avatar.AvatarCoordinator> coordinators { get; private set; }

        private void Awake () {
            // The map is created in Awake, so it is null if read before this object's Awake runs.
            this.coordinators = new Dictionary<ClerkID, Avatar.AvatarCoordinator>();
        }
    }
}
