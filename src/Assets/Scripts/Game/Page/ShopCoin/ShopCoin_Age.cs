/*
 * Age selection page shown before buying coins. Start clones one button per m_Table row, labels it
 * with the row's range and limit texts, and names it after the age. A click parses that name and
 * hides the page. HideComplete then either passes the shop, age and stock type on to ShopCoinBuy
 * and unloads this scene, or, with no age chosen, sends the shop back.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;
using UnityEngine.SceneManagement;

namespace Game.Page
{
    public class ShopCoinAge : PageBehaviour
    {
        /// <summary>
        /// Each row gives the age code written into the button name and the text IDs for its range
        /// and limit labels.
        /// </summary>
        private class VerifyTable
        {
            public int age;
            public int range;
            public int limit;
        }
        private static readonly VerifyTable[] m_Table =
        {
            new VerifyTable {age=1, range=100, limit=101},
            new VerifyTable {age=2, range=102, limit=103},
            new VerifyTable {age=3, range=104, limit=105},
        };

        [SerializeField] private Transform m_Layout;
        [SerializeField] private Transform m_Obj;
        [SerializeField] private Text m_Desc;
        private ShopCoin m_Shop;

        private int m_SelectedAge;

        ShopCoin.eShopCoinType m_StockType;

        protected override void Awake()
        {
            // The current top and bottom menu states are copied into the screen-out flags before
            // base.Awake runs, so it sees them already set.
            bool scRempInterval = Main.Instance.topMenuEnable;
            bool smRempInterval = Main.Instance.bottomMenuEnable;

            m_ScreenOutTopStatus = scRempInterval;
            m_ScreenOutBottomButtons = smRempInterval;

            base.Awake();
            m_Shop = DontDestroyClass.ParamTable<ShopCoin>(this, ShopCoin.SHOP_COIN);
            if (DontDestroyClass.ParamTable(this).ContainsKey(ShopCoin.SHOP_COIN_TYPE))
            {
                m_StockType = DontDestroyClass.ParamTable<ShopCoin.eShopCoinType>(this, ShopCoin.SHOP_COIN_TYPE);
            }

            // A value of -1 means no age was chosen, which makes HideComplete go back instead of
            // forward.
            m_SelectedAge = -1;

            m_Desc.text = Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 5);
        }

        // Use this for initialization
        void Start()
        {
            foreach (VerifyTable line in m_Table)
            {
                // m_Obj is the template, and it is hidden after all clones exist so only the
                // clones show.
                GameObject obj = (GameObject)Instantiate(m_Obj.gameObject, m_Layout, false);

                Button btn = obj.GetComponentInChildren<Button>();
                Text[] texts = btn.GetComponentsInChildren<Text>();

                foreach (Text text in texts)
                {
                    // Only child Text objects named Range or Limit get text; others keep the
                    // template's.
                    switch (text.gameObject.name)
                    {
                        case "Range":
                            text.text = Texts.get(Texts.Category.Shop, Texts.Family.Dialog, line.range);
                            break;
                        case "Limit":
                            text.text = Texts.get(Texts.Category.Shop, Texts.Family.Dialog, line.limit);
                            break;
                    }
                }

                // The button's name carries the age, such as 2, which OnAgeClicked reads back with
                // int.Parse.
                btn.gameObject.name = line.age.ToString();
                obj.SetActive(true);
            }

            m_Obj.gameObject.SetActive(false);
        }

        protected override void HideComplete()
        {
            if (m_SelectedAge >= 0)
            {
                // The shop, age and type are stored again for ShopCoinBuy before it opens, and
                // this scene is then unloaded.
                DontDestroyClass.ParamTable(this, ShopCoin.SHOP_COIN, m_Shop);
                DontDestroyClass.ParamTable(this, "SELECTED_AGE", m_SelectedAge);
                DontDestroyClass.ParamTable(this, ShopCoin.SHOP_COIN_TYPE, m_StockType);
                Main.Instance.DeleteInfoBar(navigationBar);
                GotoNext("ShopCoinBuy", false);
                SceneManager.UnloadSceneAsync(scene.sceneName);
            }
            else
            {
                m_Shop.GotoBack();
            }

        }

        public void OnAgeClicked(GameObject age)
        {
            // age is the clicked button's GameObject, and int.Parse throws if its name is not a
            // number.
            m_SelectedAge = int.Parse(age.name);
            Hide();
        }

        public void OnCloseClicked()
        {
            Hide();
        }
    }
}
