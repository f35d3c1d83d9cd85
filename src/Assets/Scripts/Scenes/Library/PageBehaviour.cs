/*
 * Base class for menu pages that appear as a popup or a full screen over a scene. Awake reserves a
 * sorting order from Main and lifts the listed canvases above what is already shown. It then
 * usually sets up the navigation bar, which ends by playing the show animation. Pressing back on
 * the bar runs Hide, whose tweens finish in HideComplete and then the base class's back
 * navigation, unless the page is locked. When the page becomes current again, OnStateBack
 * reapplies the bar settings and returns Main to a saved sort order.
 */
namespace Game.Page
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public abstract class PageBehaviour : SceneBehaviour
    {
        #region - Fields -

        /// <summary>
        /// Menu mode handed to Main.SetMenuType to get this page's navigation bar. INFO_NOCHANGE
        /// also hides that bar and makes OnStateBack return to the order that was current before
        /// this page.
        /// </summary>
        [SerializeField]
        private Main.eInfoMode m_MenuType;

        private Main.eInfoMode m_BackType;

        [SerializeField]
        private PageType m_PageType;

        /// <summary>
        /// Used both to look up the SceneTitle text and as the title id passed to the bar.
        /// </summary>
        [SerializeField]
        protected int m_TitleNumber;

        /// <summary>
        /// Copied to the bar in RestoreState each time it runs; the two screen-out flags below go
        /// to Main at the same point.
        /// </summary>
        [SerializeField]
        public bool m_EnableShopButton;

        [SerializeField]
        public bool m_ScreenOutBottomButtons;

        [SerializeField]
        public bool m_ScreenOutTopStatus;


        /// <summary>
        /// Bar background switch, applied together with the back-button switch in RestoreState.
        /// </summary>
        [SerializeField]
        private bool m_EnableBackGround = true;

        [SerializeField]
        public bool m_EnableBackButton = true;

        /// <summary>
        /// When set, Awake reuses the current order instead of creating a new one, so both stored
        /// orders end up equal.
        /// </summary>
        [SerializeField]
        private bool m_NotUpOrder;

        /// <summary>
        /// When set, OnStateBack returns Main to the order from before this page rather than the
        /// page's own order.
        /// </summary>
        [SerializeField]
        private bool m_RestorePrevOrder;

        /// <summary>
        /// Chooses the animation: Popup scales from and to zero, Screen slides in from and out to
        /// the right. Screen also hides or shows the previous additive scene.
        /// </summary>
        public enum PageType
        {
            Popup,
            Screen
        }

        /// <summary>
        /// Duration in seconds of every show and hide tween.
        /// </summary>
        const float FADE_TIME = 0.2f;

        /// <summary>
        /// Main panel. Awake appends it to m_Panels, and when it is not assigned Show skips all
        /// animation and calls ShowComplete at once.
        /// </summary>
        [SerializeField]
        private GameObject m_Panel;

        /// <summary>
        /// Extra objects animated with the panels; on Screen pages they move by the full screen
        /// width instead of a rect width.
        /// </summary>
        [SerializeField]
        private GameObject[] m_GameObjects;

        /// <summary>
        /// Awake adds the page's sorting order to each canvas's own value, which keeps their
        /// relative layering.
        /// </summary>
        [SerializeField]
        private List<Canvas> m_Canvass = new List<Canvas>();

        [SerializeField]
        private List<GameObject> m_Panels = new List<GameObject>();

        /// <summary>
        /// While true, the hide animation still plays but the page does not navigate back.
        /// </summary>
        internal bool m_Lock;

        /// <summary>
        /// Main's order after this page reserved its own; used by OnStateBack.
        /// </summary>
        private int m_StockSortingOrder;

        /// <summary>
        /// Main's order before this page, used for m_RestorePrevOrder and INFO_NOCHANGE pages.
        /// </summary>
        private int m_StockSortingPrevOrder;

        /// <summary>
        /// When false, Awake neither sets up the bar nor plays Show, so InitNavigationBar must be
        /// called later.
        /// </summary>
        public bool m_InitNavigationBar = true;

        #endregion

        #region - API -

        public int GetTitleNumber { get { return m_TitleNumber; } }
        #endregion


        /// <summary>
        /// Bar returned by Main.SetMenuType. It stays null without a Main instance, so each user
        /// checks it first.
        /// </summary>
        public Game.UI.NavigationBar navigationBar
        {
            get;
            private set;
        }

        #region - MonoBehaviour; Event -

        protected override void Awake()
        {
            base.Awake();

            if (m_Panel)
                m_Panels.Add(m_Panel);


            if (Game.Main.Instance)
            {
                // A page loaded as a single scene starts a new stack, so Main's order numbering is
                // reset before it is read.
                if (scene.mode == LoadSceneMode.Single)
                {
                    Main.Instance.ResetSortOrder();
                }

                // Read before CreateNextOrder so the value from before this page can be restored
                // later.
                this.m_StockSortingPrevOrder = Main.Instance.GetNowOrder();
                if (!this.m_NotUpOrder)
                    Main.Instance.CreateNextOrder();

                this.m_StockSortingOrder = Main.Instance.GetNowOrder();
                // Example: a canvas authored at 2 with a current order of 10 ends at 12.
                foreach (Canvas canvas in m_Canvass)
                {
                    canvas.sortingOrder += this.m_StockSortingOrder;
                }
            }

            if(m_InitNavigationBar)
            {
                InitNavigationBar();
            }
        }


        /// <summary>
        /// Gets the bar, titles it and applies Screen settings. It always ends by playing Show,
        /// even when Main is absent.
        /// </summary>
        public void InitNavigationBar()
        {
            if (Main.Instance)
            {
                this.navigationBar = Main.Instance.SetMenuType(m_MenuType, false);
                if (this.navigationBar)
                {
                    // Appending the page's object name keeps each page's bar distinguishable in
                    // the hierarchy.
                    this.navigationBar.name += "::" + gameObject.name;
                    this.navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, m_TitleNumber), m_TitleNumber);

                    if (m_MenuType == Main.eInfoMode.INFO_NOCHANGE)
                    {
                        navigationBar.gameObject.SetActive(false);
                    }
                }
            }

            // Popup pages skip RestoreState here, so their bar keeps its defaults and no Hide
            // handler is pushed at start.
            if (m_PageType == PageType.Screen)
            {
                this.RestoreState();
            }

            Show();
        }

        /// <summary>
        /// Reapplies this page's bar settings and back handler, and does nothing without a bar. It
        /// is called on init for Screen pages and again on every state return or end.
        /// </summary>
        public void RestoreState()
        {
            if (this.navigationBar)
            {
                this.navigationBar.isEnableBackButton = m_EnableBackButton;
                this.navigationBar.isEnableBackGround = m_EnableBackGround;
                this.navigationBar.isEnableShopButton = m_EnableShopButton;

                // Pushing Hide means back now plays the hide animation, which ends by navigating
                // back. Each call pushes it again.
                this.navigationBar.onBackButtonClicked.Push(this.Hide);

                if (Main.Instance)
                {
                    Main.Instance.TopScreenOutCheck(m_ScreenOutTopStatus);
                    Main.Instance.BottomScreenOutCheck(m_ScreenOutBottomButtons);
                }
            }
        }

        protected void OnDestroy()
        {
            // Mirror of ShowComplete: an additive Screen page reactivates the scene beneath it
            // when it goes away.
            if (scene.mode == LoadSceneMode.Additive)
            {
                if (m_PageType == PageType.Screen)
                {
                    if (scene.oldScene)
                    {
                        scene.oldScene.sceneBehaviour.SetActive(true);
                    }
                }
            }

            // Returns the bar to Main before the base teardown.
            if (navigationBar != null && Main.Instance)
                Main.Instance.DeleteInfoBar(navigationBar);
            base.OnDestroy();
        }

        #endregion

        #region - Page Animation -
        /// <summary>
        /// Each tween calls ShowComplete when it finishes, so ShowComplete runs once per animated
        /// object. For example, one panel and two extra objects give three calls.
        /// </summary>
        protected virtual void Show()
        {
            if (m_Panel)
            {
                if (m_PageType == PageType.Popup)
                {
                    foreach (GameObject gpanel in m_Panels)
                    {
                        if (gpanel)
                        {
                            // Popups start collapsed and grow to full size with an overshoot.
                            gpanel.transform.localScale = Vector2.zero;

                            DOTween.To(
                                () => gpanel.transform.localScale.x,
                                (scale) =>
                                {
                                    gpanel.transform.localScale = new Vector2(scale, scale);
                                },
                                1.0f, FADE_TIME
                            ).SetEase(DG.Tweening.Ease.OutBack)
                                .OnComplete(ShowComplete);
                        }
                    }
                    if (m_GameObjects != null)
                    {
                        foreach (GameObject gobj in m_GameObjects)
                        {
                            if (gobj)
                            {
                                gobj.transform.localScale = Vector2.zero;

                                DOTween.To(
                                    () => gobj.transform.localScale.x,
                                    (scale) =>
                                    {
                                        gobj.transform.localScale = new Vector2(scale, scale);
                                    },
                                    1.0f, FADE_TIME
                                ).SetEase(DG.Tweening.Ease.OutBack)
                                    .OnComplete(ShowComplete);
                            }
                        }
                    }
                }
                else
                {
                    foreach (GameObject gpanel in m_Panels)
                    {
                        if (gpanel)
                        {
                            RectTransform trans = gpanel.GetComponent<RectTransform>();

                            // Shifts the panel right by its own width, then slides it to x 0. A
                            // 720-wide panel at x 0 starts at 720.
                            trans.localPosition = new Vector3(trans.localPosition.x + trans.rect.width, trans.localPosition.y, trans.localPosition.z);
                            trans.DOLocalMoveX(0.0f, FADE_TIME)
                                .SetEase(DG.Tweening.Ease.OutCubic)
                                .OnComplete(ShowComplete);
                        }
                    }
                    if (m_GameObjects != null)
                    {
                        foreach (GameObject gobj in m_GameObjects)
                        {
                            if (gobj)
                            {
                                Transform trans = gobj.GetComponent<Transform>();

                                // Extra objects start a full screen width to the right.
                                trans.localPosition = new Vector3(trans.localPosition.x + (float)Screen.width, trans.localPosition.y, trans.localPosition.z);
                                trans.DOLocalMoveX(0.0f, FADE_TIME)
                                    .SetEase(DG.Tweening.Ease.OutCubic)
                                    .OnComplete(ShowComplete);
                            }
                        }
                    }
                }
            }
            else
            {
                ShowComplete();
            }
        }

        protected virtual void ShowComplete()
        {
            // Only additive loads touch the previous scene. A Screen deactivates it; a Popup
            // copies the old scene's active list into this scene's.
            if (scene.mode == LoadSceneMode.Additive)
            {
                if (m_PageType == PageType.Screen)
                {
                    if (scene.oldScene)
                    {
                        scene.oldScene.sceneBehaviour.SetActive(false);
                    }
                }

                if (m_PageType == PageType.Popup)
                {
                    if (scene.oldScene)
                    {
                        scene.sceneBehaviour.AddActiveList(scene.oldScene.sceneBehaviour.activeList);
                    }
                }
            }
        }


        //バック
        protected virtual void Hide()
        {
            // The previous scene is reactivated before the slide-out starts, so it is already in
            // place as this page leaves.
            if (scene.mode == LoadSceneMode.Additive)
            {
                if (m_PageType == PageType.Screen)
                {
                    if (scene.oldScene)
                    {
                        scene.oldScene.sceneBehaviour.SetActive(true);
                    }
                }
            }


            foreach (GameObject gpanel in m_Panels)
            {
                if (gpanel)
                {
                    if (m_PageType == PageType.Popup)
                    {
                        DOTween.To(
                            () => gpanel.transform.localScale.x,
                            (scale) =>
                            {
                                gpanel.transform.localScale = new Vector2(scale, scale);
                            },
                            0.0f, FADE_TIME
                        ).SetEase(DG.Tweening.Ease.InBack)
                            .OnComplete(HideComplete);
                    }
                    else
                    {
                        RectTransform trans = gpanel.GetComponent<RectTransform>();

                        // Slides the panel right by its width, the reverse of Show.
                        trans.DOLocalMoveX(trans.rect.width, FADE_TIME)
                            .SetEase(DG.Tweening.Ease.OutCubic)
                            .OnComplete(HideComplete);
                    }
                }
            }
            if (m_GameObjects != null)
            {
                foreach (GameObject gobj in m_GameObjects)
                {
                    if (gobj)
                    {
                        if (m_PageType == PageType.Popup)
                        {
                            DOTween.To(
                                () => gobj.transform.localScale.x,
                                (scale) =>
                                {
                                    gobj.transform.localScale = new Vector2(scale, scale);
                                },
                                0.0f, FADE_TIME
                            ).SetEase(DG.Tweening.Ease.InBack)
                                .OnComplete(HideComplete);
                        }
                        else
                        {
                            Transform trans = gobj.GetComponent<Transform>();

                            trans.DOLocalMoveX((float)Screen.width, FADE_TIME)
                                .SetEase(DG.Tweening.Ease.OutCubic)
                                .OnComplete(HideComplete);
                        }
                    }
                }
            }
            // With nothing to animate no tween would fire, so HideComplete is called directly.
            if (m_Panels.Count == 0)
            {
                if (m_GameObjects == null || m_GameObjects.Length == 0)
                    HideComplete();
            }
        }

        public void HideCompleteCallBack()
        {
            if (Main.Instance && this.navigationBar)
                Main.Instance.OpenInfoBar(null, navigationBar, false);
        }

        /// <summary>
        /// Runs once per finished hide tween; navigation still waits on m_Lock inside GotoBack.
        /// </summary>
        protected virtual void HideComplete()
        {
            HideCompleteCallBack();


            GotoBack();
        }

        #endregion

        #region - Event Handlers -

        /// <summary>
        /// Public wrapper that forwards to the base class's navigation.
        /// </summary>
        public void GotoNext(string sceneName,bool backEarlir = false)
        {
            base.GotoNext(sceneName, backEarlir);
        }

        /// <summary>
        /// Gate for every back navigation triggered by the hide animation.
        /// </summary>
        private void GotoBack()
        {
            if (!m_Lock)
                base.GotoBack();
        }

        /// <summary>
        /// Example: with a previous order of 10 and an own order of 11, a page using
        /// m_RestorePrevOrder or INFO_NOCHANGE returns Main to 10, and any other page returns it to
        /// 11.
        /// </summary>
        public override void OnStateBack()
        {
            RestoreState();

            if (Game.Main.Instance)
            {
                if (this.m_RestorePrevOrder|| m_MenuType == Main.eInfoMode.INFO_NOCHANGE)
                {
                    Main.Instance.RestoreOrder(this.m_StockSortingPrevOrder);
                    Main.Instance.ChangeMainOrder(this.m_StockSortingPrevOrder);
                }
                else
                {
                    Main.Instance.RestoreOrder(this.m_StockSortingOrder);
                    Main.Instance.ChangeMainOrder(this.m_StockSortingOrder);
                }
            }
            base.OnStateBack();
        }

        public override void OnStateEnd()
        {
            // Bar settings are reapplied when this state ends as well, before the base handling.
            RestoreState();
            base.OnStateEnd();
        }

        private void DestroyCallback()
        {
            if (Game.Main.Instance)
            {
                Main.Instance.RestoreOrder(this.m_StockSortingOrder);
                Main.Instance.ChangeMainOrder(this.m_StockSortingOrder);
            }
        }
        #endregion
    }
}
//!Game.Page
