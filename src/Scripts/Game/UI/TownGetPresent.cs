/*
 * Plays the reward effect for one received item and removes itself when done. StartAnimation
 * stores the present box, prefabs, camera and item info, then returns the running coroutine so a
 * caller can yield on it. GetPresent opens the box and pops the item icon into view. For coins and
 * consumables it also floats a "+count" plate on the UI canvas that tracks the icon's world point.
 * Finally it flies the icon toward the matching status display or button and destroys it.
 * Disabling the object destroys it, and OnDestroy removes the icon and plate and hides the box.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using Game.Asset;
using Game.UI;

namespace Game
{
    public class TownGetPresent : MonoBehaviour
    {
        /// <summary>
        /// Supplied by the caller; this object never destroys it, only deactivates it.
        /// </summary>
        SkeletonAnimation m_PresentBox = null;
        GameObject m_IconPrefab = null;
        GameObject m_Icon = null;
        CanvasGroup m_PlatePrefab = null;
        CanvasGroup m_Plate = null;
        Camera m_Camera = null;

        CommonData.ItemInfo m_Info = null;

        void OnDisable()
        {
            // Disabling ends the effect at once; OnDestroy then cleans up what was spawned.
            Destroy(gameObject);
        }
        void OnDestroy()
        {
            if(null != m_Icon)
            {
                Destroy(m_Icon);
            }
            if(null!= m_Plate)
            {
                Destroy(m_Plate.gameObject);
            }
            if(null != m_PresentBox)
            {
                m_PresentBox.gameObject.SetActive(false);
            }
        }

        public YieldInstruction StartAnimation(SkeletonAnimation presentBox, GameObject iconPrefab,CanvasGroup platePrefab,Camera cam, CommonData.ItemInfo itemInfo)
        {
            m_PresentBox = presentBox;
            m_IconPrefab = iconPrefab;
            m_PlatePrefab = platePrefab;
            m_Camera = cam;
            m_Info = itemInfo;
            return StartCoroutine(GetPresent());
        }

        IEnumerator GetPresent()
        {
            bool isEnd = false;
            bool isNum = false;
            // Spawned as a child of the box so it opens with it; its sprite is loaded
            // asynchronously by IconLoader below.
            var icon = m_Icon = Instantiate(m_IconPrefab, m_PresentBox.transform);
            SpriteRenderer iconsprite = icon.GetComponentInChildren<SpriteRenderer>();
            Vector3 iconpos = Vector3.zero;

            icon.transform.localPosition = new Vector3(0, 1.1f, 0);
            icon.transform.localScale = new Vector3(1, 1, 1);

            // Picks the icon loader and fly-to target for each item type. Avatar and room items go
            // to the bottom of Button4; consumables go to their ticket display or else Button4;
            // coins go to the coin display. An unlisted type keeps iconpos at zero and no plate.
            switch (m_Info.item_type)
            {
                case ItemType.Avatar:
                    {
                        IconLoader.Instance.LoadAvatarPartsIcon(iconsprite, m_Info.id);
                        iconpos = Main.Instance.GetBottomWorldPos("Button4", m_Camera);
                    }
                    break;
                case ItemType.Room:
                    {
                        IconLoader.Instance.LoadRoomIcon(iconsprite, m_Info.id);
                        iconpos = Main.Instance.GetBottomWorldPos("Button4", m_Camera);
                    }
                    break;
                case ItemType.Consume:
                    {
                        IconLoader.Instance.LoadItemIcon(iconsprite, m_Info.item_id);
                        switch ((ItemId)m_Info.item_id)
                        {
                            case ItemId.WordTicket:
                                {
                                    iconpos = Main.Instance.GetParamWorldPos(eStatusParam.eStatusTypes.e_Ticket, m_Camera);
                                    break;
                                }
                            case ItemId.GachaTicket:
                                {
                                    iconpos = Main.Instance.GetParamWorldPos(eStatusParam.eStatusTypes.e_GachaTicket, m_Camera);
                                    break;
                                }
                            default:
                                {
                                    iconpos = Main.Instance.GetBottomWorldPos("Button4", m_Camera);
                                    break;
                                }
                        }
                        // Consumables and coins are counted items, so they get the "+count" plate.
                        isNum = true;
                    }
                    break;
                case ItemType.Coin:
                    {
                        IconLoader.Instance.LoadCoinIcon(iconsprite);
                        iconpos = Main.Instance.GetParamWorldPos(eStatusParam.eStatusTypes.e_Coin, m_Camera);
                        isNum = true;
                    }
                    break;
            }

            Audios.PlaySe("se_071");
            // A nonzero rare_flag picks the RARE_all animation, otherwise NORMAL_all; it plays
            // once without looping.
            m_PresentBox.state.SetAnimation(0, m_Info.rare_flag != 0 ? "RARE_all" : "NORMAL_all", false);
            m_PresentBox.state.Complete += entry =>
            {
                // On completion the icon is moved from the box to this object, keeping its world
                // position, so hiding the box does not hide the icon.
                icon.transform.SetParent(transform, true);
                m_PresentBox.gameObject.SetActive(false);
            };

            while (!isEnd)
            {
                // Waits until the icon is still inactive and its sprite has finished loading, then
                // pops it in once. It grows from scale 0 to 1 over 0.5 s with OutBack; the loop
                // ends when that tween completes.
                if (icon.activeSelf == false && iconsprite.sprite != null)
                {
                    yield return new WaitForSeconds(0.3f);
                    Audios.PlaySe("se_072");
                    icon.SetActive(true);
                    iconsprite.transform.localScale = Vector3.zero;

                    DOTween.To(() => { return iconsprite.transform.localScale; },
                    (scale) => { iconsprite.transform.localScale = scale; },
                    Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
                    {
                        isEnd = true;
                    });
                }
                yield return null;
            }
            if (isNum)
            {
                var canvas = m_PlatePrefab.transform.parent.GetComponent<Canvas>();
                // Converts the icon's world position to screen space and then to the canvas's
                // local space, so the plate starts over the icon.
                var screen=m_Camera.WorldToScreenPoint(m_Icon.transform.position);
                Vector2 localpos = Vector2.zero;

                m_Plate = Instantiate(m_PlatePrefab, canvas.transform);

                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvas.rectTransform(),
                    screen,
                    canvas.worldCamera,
                    out localpos);


                m_Plate.transform.localPosition =localpos;
                m_Plate.gameObject.SetActive(true);

                m_Plate.GetComponentInChildren<UnityEngine.UI.Text>().text = "+"+ m_Info.count;

                if (m_Info.item_type == ItemType.Coin)
                {
                    Audios.PlaySe("se_075");
                }
                else
                {
                    Audios.PlaySe("se_"+(m_Info.rare_flag != 0 ? "074" : "073"));
                }

                // Fades the plate to alpha 0 over 1 s while it rises 50 units; it is destroyed at
                // the end of the rise.
                DOTween.To(() => { return m_Plate.alpha; },
                (alpha) => { m_Plate.alpha = alpha; },
                0, 1).SetEase(Ease.Linear);
                float yy = m_Plate.transform.localPosition.y+50f;
                m_Plate.transform.DOLocalMoveY(yy, 1f).SetEase(Ease.Linear).OnComplete(delegate
                {
                    Destroy(m_Plate.gameObject);
                });


                // Keeps the plate's x over the icon's starting world point while the tween drives
                // its y.
                StartCoroutine(PresentNumPlate(m_Icon.transform.position, m_Plate));
            }
            {
                float tweentime = 1;
                isEnd = false;
                // The icon shrinks to half size and flies to iconpos over 1 s. X moves linearly
                // and y uses InBack, so it dips slightly before rising; the y tween's end destroys
                // the icon and releases the wait.
                var scaletween=DOTween.To(() => { return iconsprite.transform.localScale; },
                (scale) => { iconsprite.transform.localScale = scale; },Vector3.one*0.5f, tweentime);
                scaletween.SetEase(Ease.Linear);

                var xtween = DOTween.To(() => { return m_Icon.transform.position.x; },
                    (x) => { Vector3 pos = m_Icon.transform.position; pos.x = x; m_Icon.transform.position = pos; },
                    iconpos.x, tweentime);
                xtween.SetEase(Ease.Linear);
                var ytween = DOTween.To(() => { return m_Icon.transform.position.y; },
                    (y) => { Vector3 pos = m_Icon.transform.position; pos.y = y; m_Icon.transform.position = pos; },
                    iconpos.y, tweentime);
                ytween.SetEase(Ease.InBack);
                ytween.OnComplete(delegate
                {
                    Destroy(m_Icon);
                    isEnd = true;
                });

                yield return new WaitWhile(() => { return isEnd == false; });
            }
            Destroy(gameObject);
        }
        /// <summary>
        /// Runs each frame until the plate is destroyed; Unity's overloaded null check turns true
        /// after Destroy. Pos is a copied Vector3, so the plate follows a fixed world point as the
        /// camera moves.
        /// </summary>
        IEnumerator PresentNumPlate(Vector3 pos, CanvasGroup plate)
        {
            var canvas = m_Plate.transform.parent.GetComponent<Canvas>();
            while (plate != null)
            {
                var screen = m_Camera.WorldToScreenPoint(pos);
                Vector2 localpos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvas.rectTransform(),
                    screen,
                    canvas.worldCamera,
                    out localpos);

                // Keeps the plate's current y so the rise tween is not undone, e.g. at y 120
                // during the rise only x is replaced.
                localpos.y = plate.transform.localPosition.y;
                plate.transform.localPosition = localpos;
                yield return null;
            }
        }
    }
}
