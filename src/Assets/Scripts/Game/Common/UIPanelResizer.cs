using GameSystem;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Common
{
    /// <summary>
    /// Widgetをリサイズ
    /// </summary>
    public class UIPanelResizer : MonoBehaviour
    {
        private BoxCollider2D m_BoxCollider;
        // Use this for initialization
        void Awake()
        {
            m_BoxCollider = GetComponent<BoxCollider2D>();
            if (m_BoxCollider != null)
            {
                // Sets the collider to the screen size in pixels, once in Awake. Without a
                // BoxCollider2D nothing changes.
                m_BoxCollider.size = new Vector2(Screen.width, Screen.height);
            }
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {           
        }
    }
}
