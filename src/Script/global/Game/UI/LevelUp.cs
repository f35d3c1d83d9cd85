/*
 * Plays the level-up Spine animation. When it finishes, the object either closes or shows a result
 * popup listing the level-up bonus. Closing the popup credits coin bonuses, refills stamina and
 * then calls DestroyFunc, which a subclass can replace. SetLevelInfo must be called before the
 * animation completes, because the completion handler reads m_Info. eStatusParam bundles the UI
 * references and runtime values for one status display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;

namespace Game.UI
{
	public class LevelUp : MonoBehaviour
	{
		[SerializeField]
        SkeletonGraphic m_Skeleton;

        LevelInfo m_Info;

		void Awake()
        {
            // The skeleton is initialized before its AnimationState is used, and the animation
            // plays once on track 0.
            m_Skeleton.Initialize(true);
            m_Skeleton.AnimationState.SetAnimation(0, "levelup", false);

            m_Skeleton.AnimationState.Complete += (entry) =>
            {
                if (m_Info.level_up_bonus != null && m_Info.level_up_bonus.Length > 0)
                {
                    var gamemgr = GameSystem.GameManager.Instance;
                    // The popup is built inside the GetItemList callback, so it appears only after
                    // that call reports back.
                    gamemgr.GetItemList((success) => 
                    {
                        var obj = Instantiate(Resources.Load("Prefab/Result/LevelUpResult")) as GameObject;
                        obj.SetActive(true);

                        var result = obj.GetComponent<Game.UI.ResultBase>();

                        var item = new List<Game.UI.ResultItem.ResultInfo>();
                        foreach (var it in m_Info.level_up_bonus)
                        {
                            var dat = new Game.UI.ResultItem.ResultInfo
                            {
                                item_id = it.item_id,
                                name = it.name,
                                count = it.count,
                                itemtype = it.item_type
                            };
                            item.Add(dat);
                        }

                        // Each bonus entry becomes one ResultInfo row. The popup title is text id
                        // 1 under Common and UI, and the closing callback applies the rewards.
                        result.Initialize(item.ToArray(), Texts.get(Texts.Category.Common, Texts.Family.UI, 1), () =>
                        {
                            foreach (var it in m_Info.level_up_bonus)
                            {
                                // Only coin bonuses are credited here; bonuses of other item types
                                // are only listed in the popup.
                                if (it.item_type == ItemType.Coin)
                                {
                                    gamemgr.AddCoin(it.count, true);
                                }
                            }
							// レベルアップに伴いスタミナは回復させなきゃいけないみたいだ。
							// # レベルアップ時に元のスタミナが最大値未満の場合のみ自動回復
							if (gamemgr.userData.userbase.stamina < gamemgr.userData.userbase.stamina_max)
							{
	                    		gamemgr.SetStamina(gamemgr.userData.userbase.stamina_max, DateTime.Now);
							}
                            DestroyFunc();
                        });
                    });
                }
                else
                {
                    DestroyFunc();
                }
            };
		}

		void Start()
        {
			Audios.PlaySe("se_006");
		}

        public void SetLevelInfo(LevelInfo info)
        {
            m_Info = info;
        }

        /// <summary>
        /// The default close destroys this component's GameObject.
        /// </summary>
        protected virtual void DestroyFunc()
        {
            Destroy(gameObject);
        }
	}

	public class LevelUpWithAlien : LevelUp
	{
		/// <summary>
		/// Calls Main.AddAlien in place of destroying this object.
		/// </summary>
		protected override void DestroyFunc()
		{
			var main = Main.Instance;
			main.AddAlien();
		}
	}

	[Serializable]
	public class eStatusParam
	{
		[Serializable]
		public enum eStatusTypes
		{
			/// <summary>
			/// e_StatusMax has the value 6, one past e_GachaTicket.
			/// </summary>
			e_None = 0
			,e_Coin
			,e_Ticket
			,e_Stamina
			,e_Level
			,e_GachaTicket
			,e_StatusMax
		}

		[SerializeField]
		public eStatusTypes m_Type;

		[SerializeField]
		public Text m_Text;

		[SerializeField]
		public Text m_SubText;

		[SerializeField]
		public SkeletonGraphic m_Icon;
		
		[SerializeField]
		public Image m_Progress;

		[SerializeField]
		public GameObject m_StaminaPlate;

		[SerializeField]
		public Text m_StaminaText;

		[SerializeField]
		public Text m_GachaTicketText;

		[HideInInspector]
		public bool m_Init = false;

		[HideInInspector]
		public int m_OldParam;

		[HideInInspector]
		public int m_NewParam;

		[HideInInspector]
		public int m_BaseNumber;

		[HideInInspector]
		public TimeSpan stamina_latestTime;
        [HideInInspector]
        public DateTime stamina_LatestDateTime;

        [SerializeField]
        public Color m_TextColorStock = Color.black;
		[SerializeField]
		public Color m_TextColorLimitOverStock = Color.red;

		[SerializeField]
		public Color m_SubTextColorStock = Color.black;
	}
}
