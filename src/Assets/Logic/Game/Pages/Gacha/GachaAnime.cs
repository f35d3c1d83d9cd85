/*
 * Plays the result sequence for a finished draw. Awake reads the theme, info, results, type and
 * times from the parameter table. The Start coroutine then builds one preview per result, either
 * avatar outfit data or furniture skeletons, waiting on each load callback in turn. Next it picks
 * the single or multi-result intro skeleton, prepares a core skeleton per result, and plays the
 * intro at the highest rarity. Each Complete event of that skeleton, and each enabled skip click,
 * calls ResultCount, which shows the next result and plays its animation. Once every result has
 * been shown it hides the page, and HideComplete hands the parameters back to the previous scene.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using GameSystem.UI;
using Game.Avatar;
using Master.FurnitureShop;


namespace Game.Page
{
    public class GachaAnime : PageBehaviour
    {
        [SerializeField]
        private SkeletonAnimation m_Tanpatsu = null;
        [SerializeField]
        private SkeletonAnimation m_Renzoku = null;
        /// <summary>
        /// Core skeleton assets indexed by a result's rarity cast to int; they are used only when
        /// there is more than one result.
        /// </summary>
        [SerializeField]
        private SkeletonDataAsset[] m_CoreDatas = null;
        /// <summary>
        /// One core skeleton per result slot, shown and hidden by the star_start and star_end
        /// animation events.
        /// </summary>
        [SerializeField]
        private SkeletonAnimation[] m_Cores = null;
        [SerializeField]
        private GameObject m_ResultRoot = null;
        [SerializeField]
        private GameObject m_Interior = null;
        /// <summary>
        /// Template that stays inactive; ResultCount shows a fresh clone of it for each outfit
        /// result.
        /// </summary>
        [SerializeField]
        private AvatarCoordinator m_Mannequin = null;

        private GachaThemeData.Theme m_Theme;
        private GachaListData.GachaInfo m_Info;
        private GachaItemListData.ItemInfo[] m_Results;
        private Gacha.Type m_Type;
        private Gacha.Times m_Times;

        /// <summary>
        /// Holds, per result, the skeleton renderers returned by the furniture loader; a Deco item
        /// adds five entries, a Room, House, Frame or Pet item adds one.
        /// </summary>
        private List<SkeletonRenderer>[] m_InteriorDatas;
        /// <summary>
        /// Copies of the current result's renderers placed under m_Interior; the list is cleared
        /// and refilled for each interior result.
        /// </summary>
        private List<SkeletonRenderer> m_InteriorSkeletons;
        private CoordeData[] m_CoordeDatas;
        private AvatarCoordinator m_MannequinClone;
        /// <summary>
        /// The intro skeleton in use, m_Tanpatsu or m_Renzoku; the result animations are played on
        /// its track 0 as well.
        /// </summary>
        private SkeletonAnimation m_Anime;
        /// <summary>
        /// Index of the next result to show; it equals m_Results.Length once all have been shown,
        /// and the next call then hides the page.
        /// </summary>
        private int m_ResultCount;
        /// <summary>
        /// Stays false until the first ResultCount, so the skip button does nothing while the intro
        /// plays.
        /// </summary>
        private bool m_IsEnableSkip;
        /// <summary>
        /// Pop-in tween on m_ResultRoot, kept so that a new result can kill one that is still
        /// running.
        /// </summary>
        private Tweener m_Tweening;

        /// <summary>
        /// Intro animation names indexed by the highest rarity cast to int; this table serves a
        /// single result, and RENZOKU_ANIME serves several.
        /// </summary>
        private readonly string[] TANPATSU_ANIME = new string[] { "none", "1-1", "1-10", "1-16" };
        private readonly string[] RENZOKU_ANIME = new string[] { "none", "1-1", "1-5", "1-5" };
        /// <summary>
        /// Result animation names, indexed by the shown result's own rarity cast to int.
        /// </summary>
        private readonly string[] RESULT_ANIME = new string[] { "none", "normal", "rare", "Srare" };

        private void Awake()
        {
            base.Awake();
            // Reads the values the calling scene stored under these keys; HideComplete writes the
            // same values back to the previous scene.
            m_Theme = DontDestroyClass.ParamTable<GachaThemeData.Theme>(this, "gacha_theme");
            m_Info = DontDestroyClass.ParamTable<GachaListData.GachaInfo>(this, "gacha_info");
            m_Results = DontDestroyClass.ParamTable<GachaItemListData.ItemInfo[]>(this, "gacha_results");
            m_Type = DontDestroyClass.ParamTable<Gacha.Type>(this, "gacha_type");
            m_Times = DontDestroyClass.ParamTable<Gacha.Times>(this, "gacha_times");

            // The mannequin template and the interior root start hidden; ResultCount activates
            // only the one matching the type.
            m_Mannequin.gameObject.SetActive(false);
            m_Interior.SetActive(false);
        }

        private IEnumerator Start()
        {
            // Paired with the false calls in HideComplete.
            Main.Instance.TopScreenOutCheck(true);
            Main.Instance.BottomScreenOutCheck(true);
            m_Tanpatsu.gameObject.SetActive(false);
            m_Renzoku.gameObject.SetActive(false);
            // Resets the sequence so the first ResultCount shows result 0 and skipping stays off
            // during the intro.
            m_ResultCount = 0;
            m_IsEnableSkip = false;
            switch (m_Type)
            {
                case Gacha.Type.Fashion:
                    m_CoordeDatas = new CoordeData[m_Results.Length];

                    for (int cnt = 0; cnt < m_Results.Length; cnt++)
                    {
                        bool iscoorde = false;
                        m_CoordeDatas[cnt] = new CoordeData();
                        // The callback's data argument is ignored; only the flag it sets is used.
                        m_CoordeDatas[cnt].AttachAvatarItem(m_Results[cnt].category_id, 0, m_Results[cnt].id, m_Results[cnt].prefab_name, 0, (data) => { iscoorde = true; });

                        // Waits for this item's callback before starting the next one, so items
                        // load one at a time in result order.
                        yield return new WaitWhile(() => { return !iscoorde; });
                    }
                    break;
                case Gacha.Type.Interior:
                    m_InteriorDatas = new List<SkeletonRenderer>[m_Results.Length];

                    for (int cnt = 0; cnt < m_Results.Length; cnt++)
                    {
                        bool isroom = false;
                        // Converts the result's category id into the kind and category the
                        // furniture loader takes.
                        var kind = FurnitureShopSubCategorysMasterData.ConvertKind(m_Results[cnt].category_id);
                        var category = FurnitureShopSubCategorysMasterData.ConvertCategory(m_Results[cnt].category_id);
                        m_InteriorDatas[cnt] = new List<SkeletonRenderer>();

                        // The callback reads cnt directly; it gets the right index only because
                        // the loop waits for the callback before advancing.
                        Game.Room.Utility.CreateItem(m_Results[cnt].prefab_name, new Proto.Room.FurnitureCodeItem() { id = 0, furniture_id = m_Results[cnt].id }, kind, category, false, 0, (data, code, nocheckattachf) =>
                        {
                            // Pulls the renderers out of the item detail by kind; a kind not
                            // listed here adds nothing, which leaves that result with an empty
                            // list.
                            switch (data.kind)
                            {
                                case Game.FurnitureShop.Kind.Room:
                                    var _roomitem = (Game.Room.RoomItemData)data.detail;
                                    m_InteriorDatas[cnt].Add(_roomitem.skeletonObject);
                                    break;
                                case Game.FurnitureShop.Kind.House:
                                    var _houseitem = (Game.Room.HouseItemData)data.detail;
                                    m_InteriorDatas[cnt].Add(_houseitem.skeletonRenderer);
                                    break;
                                case Game.FurnitureShop.Kind.Deco:
                                    var _decoitem = (Game.Room.DecoItemData)data.detail;
                                    m_InteriorDatas[cnt].Add(_decoitem.skeletonRenderer0);
                                    m_InteriorDatas[cnt].Add(_decoitem.skeletonRenderer1);
                                    m_InteriorDatas[cnt].Add(_decoitem.skeletonRenderer2);
                                    m_InteriorDatas[cnt].Add(_decoitem.skeletonRenderer3);
                                    m_InteriorDatas[cnt].Add(_decoitem.skeletonRenderer4);
                                    break;
                                case Game.FurnitureShop.Kind.Frame:
                                    var _frameitem = (Game.Room.FrameItemData)data.detail;
                                    m_InteriorDatas[cnt].Add(_frameitem.skeletonRenderer);
                                    break;
                                case Game.FurnitureShop.Kind.Pet:
                                    var _petitem = (Game.Room.PetItemData)data.detail;
                                    m_InteriorDatas[cnt].Add(_petitem.skeletonRenderer);
                                    break;
                            }

                            isroom = true;
                        });

                        yield return new WaitWhile(() => { return !isroom; });
                    }

                    break;
            }

            {
                // One result, or none, selects the single-result table and skeleton; two or more
                // select the multi-result ones.
                var animenos = m_Results.Length <= 1 ? TANPATSU_ANIME : RENZOKU_ANIME;
                // Finds the highest rarity by int value; for example, rarities cast to 1, 3 and 2
                // leave 3, so a multi-result intro plays "1-5".
                var rarity = Rarity.None;
                foreach(var results in m_Results)
                    if ((int)results.rare > (int)rarity)
                        rarity = results.rare;

                if (m_Results.Length <= 1)
                {
                    m_Anime = m_Tanpatsu;
                }
                else
                {
                    // Core animation names indexed by rarity cast to int; for example, a result
                    // cast to 2 loads m_CoreDatas[2] and loops "R".
                    var corenos = new string[] { string.Empty, "N", "R", "SR" };

                    m_Anime = m_Renzoku;
                    for (int cnt = 0; cnt < m_Results.Length; cnt++)
                    {
                        // After the data asset is swapped, Initialize(true) rebuilds the skeleton
                        // before an animation is set on it.
                        m_Cores[cnt].skeletonDataAsset = m_CoreDatas[(int)m_Results[cnt].rare];
                        m_Cores[cnt].Initialize(true);
                        m_Cores[cnt].AnimationState.SetAnimation(0, corenos[(int)m_Results[cnt].rare], true);
                        // Cores stay hidden until a star_start event names their index.
                        m_Cores[cnt].gameObject.SetActive(false);
                    }
                }

                m_Anime.gameObject.SetActive(true);
                // Fires when a non-looping animation on this skeleton ends, both the intro and
                // each result animation, which chains the results one after another.
                m_Anime.state.Complete += (entry) =>
                {
                    ResultCount();
                };

                // Spine events drive the cores: star_start shows the core at index e.Int, star_end
                // hides them all, and SE plays the sound named by e.String.
                m_Anime.state.Event += (entry, e) =>
                {
                    switch (e.Data.Name)
                    {
                        case "star_start":
                            m_Cores[e.Int].gameObject.SetActive(true);
                            break;
                        case "star_end":
                            foreach (var cores in m_Cores)
                                cores.gameObject.SetActive(false);
                            break;
                        case "SE":
                            Audios.PlaySe(e.String);
                            break;
                    }
                };

                // The intro is not looped, so its end raises Complete and starts the first result.
                m_Anime.AnimationState.SetAnimation(0, animenos[(int)rarity], false);
            }

            // Loading ends only after all previews are built and the intro has started.
            Loading.EndLoading();
            Audios.PlayBgm(9, true);
        }

        /// <summary>
        /// Neither direction has a transition; both complete at once.
        /// </summary>
        protected override void Show()
        {
            ShowComplete();
        }

        protected override void Hide()
        {
            HideComplete();
        }

        /// <summary>
        /// Hands the draw back to the previous scene through its param table, with gacha_is_anime
        /// set to false.
        /// </summary>
        protected override void HideComplete()
        {
            Main.Instance.TopScreenOutCheck(false);
            Main.Instance.BottomScreenOutCheck(false);
            scene.oldScene.param["gacha_is_anime"] = false;
            scene.oldScene.param["gacha_results"] = m_Results;
            scene.oldScene.param["gacha_theme"] = m_Theme;
            scene.oldScene.param["gacha_type"] = m_Type;
            scene.oldScene.param["gacha_info"] = m_Info;
            scene.oldScene.param["gacha_times"] = m_Times;
            base.HideComplete();
        }

        /// <summary>
        /// A skip takes the same step as the Complete event and jumps straight to the next result.
        /// </summary>
        public void OnSkipClicked()
        {
            if (m_IsEnableSkip)
                ResultCount();
        }

        /// <summary>
        /// Shows the result at m_ResultCount, or hides the page when none remain, then pops
        /// m_ResultRoot in and advances the counter.
        /// </summary>
        private void ResultCount()
        {
            m_ResultRoot.transform.localScale = Vector3.one;
            if (m_ResultCount >= m_Results.Length)
            {
                Hide();
            }
            else
            {
                switch (m_Type)
                {
                    case Gacha.Type.Fashion:
                        // Only the previous clone is destroyed; the template itself is never
                        // shown.
                        if (m_ResultCount > 0)
                            GameObject.DestroyImmediate(m_MannequinClone.gameObject);

                        // Cloned under the template's parent so the copy keeps the template's
                        // placement.
                        m_MannequinClone = GameObject.Instantiate(m_Mannequin, m_Mannequin.transform.parent);
                        m_MannequinClone.AttachCoorde(m_CoordeDatas[m_ResultCount], null);
                        m_MannequinClone.gameObject.SetActive(true);
                        m_MannequinClone.Avatar.skeletonAnimation.AnimationState.SetAnimation(0, "stay", true);

                        break;
                    case Gacha.Type.Interior:
                        m_Interior.SetActive(true);
                        // From the second result on, the previous result's objects are destroyed;
                        // the first call creates the list instead.
                        if (m_ResultCount > 0)
                        {
                            foreach (var gameobj in m_Interior.GetChildren())
                                GameObject.DestroyImmediate(gameobj.gameObject);
                            m_InteriorSkeletons.Clear();
                        }
                        else
                        {
                            m_InteriorSkeletons = new List<SkeletonRenderer>();
                        }

                        // A container at unit scale holds the copies, so a single scale set on it
                        // below fits the whole group into the circle.
                        var scalegameobj = new GameObject("InteriorScale");
                        scalegameobj.transform.SetParent(m_Interior.transform, false);
                        scalegameobj.transform.localPosition = Vector3.zero;
                        scalegameobj.transform.localScale = Vector3.one;

                        // Largest bounding-box diagonal among the copies, used as the spacing of
                        // the layout below; for example, a 3 by 4 box gives 5.
                        var limit = -1f;
                        for (int cnt = 0; cnt < m_InteriorDatas[m_ResultCount].Count; cnt++)
                        {
                            if (cnt >= m_InteriorDatas[m_ResultCount].Count)
                            {
                                m_InteriorSkeletons[cnt].gameObject.SetActive(false);
                                continue;
                            }
                            // Null entries are skipped, so m_InteriorSkeletons can hold fewer
                            // items than the source list.
                            if (m_InteriorDatas[m_ResultCount][cnt] == null)
                                continue;
                            var obj = GameObject.Instantiate(m_InteriorDatas[m_ResultCount][cnt]);
                            var slot = obj.Skeleton.FindSlot("collider");
                            if (slot != null)
                            {
                                // Adds a 2D collider built from the collider slot's bounding box,
                                // offset to where its bone sits in skeleton space, so that its
                                // bounds can be measured.
                                var collider = SkeletonUtility.AddBoundingBoxAsComponent(slot.attachment as Spine.BoundingBoxAttachment, slot, obj.gameObject, false);
                                collider.offset = slot.bone.GetSkeletonSpacePosition();

                                var box = collider.bounds;
                                var dist = Mathf.Sqrt(Mathf.Pow(box.size.y, 2) + Mathf.Pow(box.size.x, 2));
                                if (dist > limit)
                                    limit = dist;

                                // Moves the copy so its box centre lands on the origin; for
                                // example, a centre at (1, 2) puts the copy at (-1, -2).
                                var temppos = Vector3.zero;
                                temppos.x -= box.center.x;
                                temppos.y -= box.center.y;

                                obj.transform.position = temppos;
                            }
                            // With worldPositionStays false, the centring offset set above becomes
                            // the copy's local position under the container.
                            obj.transform.SetParent(scalegameobj.transform, false);
                            m_InteriorSkeletons.Add(obj);
                        }

                        // Spreads the copies around the origin by count, using limit as the
                        // spacing; a single copy, or more than five, keeps its centred position.
                        switch (m_InteriorSkeletons.Count)
                        {
                            case 2:
                                m_InteriorSkeletons[0].transform.localPosition += new Vector3(-limit * 0.5f, 0f);
                                m_InteriorSkeletons[1].transform.localPosition += new Vector3(limit * 0.5f, 0f);
                                break;
                            case 3:
                                // Forms a triangle: the first copy sits limit/2 below, and the
                                // others are (0, limit) turned 30° either way and moved down
                                // limit/2. With limit 2, the second copy lands near (-1, 0.73).
                                m_InteriorSkeletons[0].transform.localPosition += new Vector3(0f, -limit * 0.5f);

                                m_InteriorSkeletons[1].transform.localPosition += (Quaternion.Euler(0f, 0f, 30f) * (new Vector3(0f, limit))) + new Vector3(0f, -limit * 0.5f);
                                m_InteriorSkeletons[2].transform.localPosition += (Quaternion.Euler(0f, 0f, -30f) * (new Vector3(0f, limit))) + new Vector3(0f, -limit * 0.5f);
                                break;
                            case 4:
                                // A 2 by 2 grid, with each copy limit/2 from the origin on both
                                // axes.
                                m_InteriorSkeletons[0].transform.localPosition += new Vector3(-limit * 0.5f, -limit * 0.5f);
                                m_InteriorSkeletons[1].transform.localPosition += new Vector3(limit * 0.5f, -limit * 0.5f);
                                m_InteriorSkeletons[2].transform.localPosition += new Vector3(-limit * 0.5f, limit * 0.5f);
                                m_InteriorSkeletons[3].transform.localPosition += new Vector3(limit * 0.5f, limit * 0.5f);
                                break;
                            case 5:
                                // A pentagon of radius limit, with one copy every 72° starting on
                                // the positive x axis.
                                m_InteriorSkeletons[0].transform.localPosition += new Vector3(limit, 0f);
                                m_InteriorSkeletons[1].transform.localPosition += (Quaternion.Euler(0f, 0f, 72f) * (new Vector3(limit, 0f)));
                                m_InteriorSkeletons[2].transform.localPosition += (Quaternion.Euler(0f, 0f, 144f) * (new Vector3(limit, 0f)));
                                m_InteriorSkeletons[3].transform.localPosition += (Quaternion.Euler(0f, 0f, 216f) * (new Vector3(limit, 0f)));
                                m_InteriorSkeletons[4].transform.localPosition += (Quaternion.Euler(0f, 0f, 288f) * (new Vector3(limit, 0f)));
                                break;
                        }

                        // Starting both corners at zero keeps the origin inside the measured area.
                        var max_pos = Vector2.zero;
                        var min_pos = Vector2.zero;
                        foreach (var interiors in m_InteriorSkeletons)
                        {
                            var slot = interiors.Skeleton.FindSlot("collider");
                            if (slot != null)
                            {
                                // Measures the group from each copy's unscaled bounding-box size
                                // around its local position.
                                var box = SkeletonUtility.GetBoundingBoxBounds(slot.attachment as Spine.BoundingBoxAttachment);
                                var pos = interiors.transform.localPosition;
                                var size = box.size / 2;
                                min_pos.x = Mathf.Min(min_pos.x, pos.x - size.x);
                                min_pos.y = Mathf.Min(min_pos.y, pos.y - size.y);
                                max_pos.x = Mathf.Max(max_pos.x, pos.x + size.x);
                                max_pos.y = Mathf.Max(max_pos.y, pos.y + size.y);
                            }
                        }
                        // The circle's diameter is the space the group must fit. For example,
                        // radius 1.5 gives 3, and a 6 by 4 group is scaled by 3/6 = 0.5; a group
                        // that already fits keeps scale 1.
                        var circleCollider = m_Interior.GetComponent<CircleCollider2D>();
                        var scale = circleCollider.radius * 2f;

                        var isize = max_pos - min_pos;
                        if (scale < isize.x || scale < isize.y)
                        {
                            var dist = isize.x > isize.y ? isize.x : isize.y;
                            scalegameobj.transform.localScale = new Vector3(scale / dist, scale / dist, 1f);
                        }

                        break;
                }

                // Plays the current result's animation; its completion calls this method again for
                // the next result.
                m_Anime.AnimationState.SetAnimation(0, RESULT_ANIME[(int)m_Results[m_ResultCount].rare], false);
            }

            // Kills a pop-in that is still running, so two tweens never write the scale at once.
            if (m_Tweening != null && !m_Tweening.IsComplete())
                m_Tweening.Kill();
            // Grows m_ResultRoot from 0 to 1 over 0.3 seconds with an overshooting ease.
            m_Tweening = DOTween.To((float scale) =>
             {
                 m_ResultRoot.transform.localScale = new Vector3(scale, scale, 1f);
             }, 0f, 1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
             {
                 m_Tweening = null;
             });
            m_IsEnableSkip = true;
            // Incremented after use, so the Complete events and skips walk the results in order.
            m_ResultCount++;
        }
    }
}
