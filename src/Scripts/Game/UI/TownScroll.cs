/*
 * Scrolls a parallax layer and wraps its direct children around so the layer seems endless.
 * ScrollSetup must run first to collect the children; ScrollUpdate then moves the layer each call
 * and shifts any child past either edge by the full strip width.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class TownScroll : MonoBehaviour
    {
        [SerializeField]
        private float m_DataOffset = 640;
        [SerializeField]
        private float m_AdjustScroll = 0;
        [SerializeField]
        private float m_AutoScroll = 0;
        List<GameObject> m_Children = null;

        public void ScrollSetup()
        {
            m_Children = new List<GameObject>();
            GameObject[] children = gameObject.GetChildren();
            foreach (var ch in children)
            {
                // GetChildren may return deeper descendants, so only direct children are kept for
                // wrapping.
                if (ch.transform.parent == transform)
                {
                    m_Children.Add(ch);
                }
            }
        }

        public void ScrollUpdate(float scrollSpeed)
        {
            //スクロール
            Vector3 pos = transform.position;
            // The net move is scrollSpeed*(m_AdjustScroll-1)+m_AutoScroll. For example, speed 10
            // with adjust 0.5 and auto 0 moves x by -5; with adjust 1 the layer stays still.
            float moveVal = scrollSpeed * m_AdjustScroll + m_AutoScroll;
            pos.x += moveVal - scrollSpeed;
            transform.position = pos;

            //左右端に達したら最初に戻す
            foreach (var ch in m_Children)
            {
                pos = ch.transform.position;
                // With 4 children and offset 640, the limit is 1280. A child at x ≤ -1280 moves
                // right by 2560, and one at x ≥ 1280 moves left by 2560.
                if (-pos.x >= (m_Children.Count - 2) * m_DataOffset)
                {
                    pos.x += m_Children.Count * m_DataOffset;
                }
                else if (pos.x >= (m_Children.Count - 2) * m_DataOffset)
                {
                    pos.x -= m_Children.Count * m_DataOffset;
                }
                ch.transform.position = pos;
            }
        }
    }
}
