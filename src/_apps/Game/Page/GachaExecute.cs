/*
 * Abstract base page that runs a gacha draw from parameters handed over by the previous scene. The
 * ticket and coin handlers check the player's balance. When the balance is short they offer a
 * redirect to the shop; otherwise they confirm and post an execute request tagged with a fresh
 * order id. A successful response stores the results, adds the items to inventory and hides the
 * page. Hiding then writes the results and draw context back into the previous scene's params.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSystem;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.Model;

namespace Game.Page {
  public abstract class GachaExecute : PageBehaviour {
    public const string GACHA_IS_ANIME = "gacha_is_anime";
    public const string GACHA_THEME = "gacha_theme";
    public const string GACHA_INFO = "gacha_info";
    public const string GACHA_TYPE = "gacha_type";
    public const string GACHA_TIMES = "gacha_times";
    public const string GACHA_RESULTS = "gacha_results";
    protected GachaThemeData.Theme m_Theme;
    protected GachaListData.GachaInfo m_Info;
    protected Gacha.Type m_Type;
    protected Gacha.Times m_Times;
    protected bool m_IsTicket;
    protected GachaItemListData.ItemInfo[] m_Results;

    protected GachaExecute() { }
    /// <summary>
    /// base.Awake runs before the params are read. GACHA_RESULTS is optional, and a null m_Results
    /// means no draw has happened.
    /// </summary>
    protected new void Awake() {
      base.Awake();
      m_Theme = DontDestroyClass.ParamTable<GachaThemeData.Theme>(this, GACHA_THEME);
      m_Info = DontDestroyClass.ParamTable<GachaListData.GachaInfo>(this, GACHA_INFO);
      m_Type = DontDestroyClass.ParamTable<Gacha.Type>(this, GACHA_TYPE);
      m_Times = DontDestroyClass.ParamTable<Gacha.Times>(this, GACHA_TIMES);
      if (DontDestroyClass.ParamTable(this).ContainsKey(GACHA_RESULTS)) {
        m_Results = DontDestroyClass.ParamTable<GachaItemListData.ItemInfo[]>(this, GACHA_RESULTS);
      } else {
        m_Results = null;
      }
    }
    override public void OnStateBegin() {
      base.OnStateBegin();
      Audios.PlayBgm(8, true);
    }
    /// <summary>
    /// Clearing the results makes HideComplete remove GACHA_IS_ANIME instead of passing results
    /// back.
    /// </summary>
    public void OnCloseClicked() {
      m_Results = null;
      Hide();
    }
    public void OnTicketClicked() {
      int ticket_num = GameManager.Instance.GetGachaTikectNumber();
      // The required tickets are ticket_num times the byte value of m_Times. If the player has
      // fewer, Yes stores SHOP_COIN_TYPE and moves to ShopCoin, while No does nothing.
      int target_num = m_Info.ticket_num * (byte)m_Times;
      if (target_num > ticket_num) {
        PopupManager.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Common, Texts.Family.Etc, 4),
        () => { DontDestroyClass.ParamTable(this, "SHOP_COIN_TYPE", ShopCoin.eShopCoinType.eShopGachaTicket); GotoNext("ShopCoin", false); },
        () => { });
      } else {
        // A ticket_flag of 1 marks a ticket payment, and it also sets m_IsTicket once the request
        // is sent.
        GachaExec(string.Format(Texts.get(Texts.Category.Gacha, Texts.Family.UI, 11), target_num), 1);
      }
    }
    public void OnCoinClicked() {
      int have_coin = GameManager.Instance.userData.coindata.coin;
      // latest_price is the same value the confirm panel shows and the value GachaResults later
      // deducts.
      int need_coin = m_Info.latest_price((byte)m_Times);
      if (need_coin > have_coin) {
        PopupManager.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Common, Texts.Family.Etc, 3),
        () => { DontDestroyClass.ParamTable(this, "SHOP_COIN_TYPE", ShopCoin.eShopCoinType.eShopCoinApplo); GotoNext("ShopCoin", false); },
        () => { });
      } else {
        // A ticket_flag of 0 marks a coin payment.
        GachaExec(string.Format(Texts.get(Texts.Category.Gacha, Texts.Family.UI, 10), need_coin, Texts.getCoinString()), 0);
      }
    }
    /// <summary>
    /// Yes starts loading and posts to the endpoint that matches m_Times, using a new GUID order id
    /// for each confirmation. m_IsTicket is set in the same callback, and GachaResults reads it to
    /// pick the payment path.
    /// </summary>
    void GachaExec(string message, int ticket_flag) {
      PopupManager.Instance.OpenYesNoDialogBox(message,
      () => {
        Loading.StartLoading();
        WWWForm sender = new WWWForm();
        sender.AddField("gacha_id", m_Info.gacha_id);
        sender.AddField("order_id", Guid.NewGuid().ToString());
        sender.AddField("ticket_flag", ticket_flag);
        switch (m_Times) {
          case Gacha.Times.Tanpatsu: Game.Network.Apis.WebRequest<GachaExecuteData>("gacha/gachaexecute.json", sender, GachaEnd, true, true); break;
          case Gacha.Times.Renzoku: Game.Network.Apis.WebRequest<Gacha5ExecuteData>("gacha/gacha5execute.json", sender, Gacha5End, true, true); break;
        }
        m_IsTicket = ticket_flag != 0;
      },
      () => { });
    }
    /// <summary>
    /// A non-zero status leaves m_Results untouched. The single item is wrapped in a one-element
    /// array so both endpoints share GachaResults. During the tutorial, the results wait for the
    /// SaveQFlag callback.
    /// </summary>
    void GachaEnd(GachaExecuteData result) {
      if (result.status == 0) {
        if (SingletonMonoBehaviour<TutorialNavi5>.isInstance && ((Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Gacha) == 0)) {
          Singleton<TutorialNaviManager>.Instance.SaveQFlag(TutorialQuestFlag.Gacha,()=>{ GachaResults(new GachaItemListData.ItemInfo[] { result.data.info }); });
        } else {
          GachaResults(new GachaItemListData.ItemInfo[] { result.data.info });
        }
      }
    }
    void Gacha5End(Gacha5ExecuteData result) {
      if (result.status == 0) {
        GachaResults(result.data.info);
      }
    }
    /// <summary>
    /// The results are stored first so HideComplete can forward them. The action adds each item to
    /// the inventory for the current type, with source 3 and the theme name, and then hides the
    /// page. A ticket draw refreshes the item list and runs the action only on success. A coin draw
    /// deducts the latest price locally, bumps the matching count and runs the action straight
    /// away.
    /// </summary>
    void GachaResults(GachaItemListData.ItemInfo[] results) {
      m_Results = results;
      Action action = () => {
        switch (m_Type) {
          case Gacha.Type.Fashion: Singleton<Avatar.Coorde.CoordeModel>.Instance.AddInventory(results.Select(r => new CommonData.BuyIDs() { id = r.inventory_info.id, item_id = r.id }).ToArray(), 3, m_Theme.name); break;
          case Gacha.Type.Interior: Singleton<Room.RoomServerDataModel>.Instance.AddInventory(results.Select(r => new CommonData.BuyIDs() { id = r.inventory_info.id, item_id = r.id }).ToArray(), 3, m_Theme.name); break;
        }
        Hide();
      };
      if (m_IsTicket) {
        GameManager.Instance.GetItemList((success) => {
          if (success)
            action();
        });
      } else {
        GameManager.Instance.AddCoin(-m_Info.latest_price((byte)m_Times), true);
        if (m_Times == Gacha.Times.Tanpatsu) {
          ++m_Info.gacha_normal_count;
        } else {
          ++m_Info.gacha_5execute_count;
        }

        action();
      }
    }
    /// <summary>
    /// These keys match the ones Awake reads, so the previous scene gets back its full context
    /// along with the results. Without results, only GACHA_IS_ANIME is removed. base.HideComplete
    /// runs last.
    /// </summary>
    protected override void HideComplete() {
      if (null != m_Results) {
        scene.oldScene.param[GACHA_IS_ANIME] = true;
        scene.oldScene.param[GACHA_RESULTS] = m_Results;
        scene.oldScene.param[GACHA_THEME] = m_Theme;
        scene.oldScene.param[GACHA_INFO] = m_Info;
        scene.oldScene.param[GACHA_TYPE] = m_Type;
        scene.oldScene.param[GACHA_TIMES] = m_Times;
      } else {
        scene.oldScene.param.Remove(GACHA_IS_ANIME);
      }
      base.HideComplete();
    }
  }

  /// <summary>
  /// Response shapes: the single draw wraps one item and the Renzoku draw wraps an array, with
  /// status inherited from ErrorCode.
  /// </summary>
  [Serializable]
  public class GachaExecuteData : ErrorCode {
    [Serializable]
    public class Data {
      public GachaItemListData.ItemInfo info;
    }
    public Data data;
  }
  [Serializable]
  public class Gacha5ExecuteData : ErrorCode {
    [Serializable]
    public class Data {
      public GachaItemListData.ItemInfo[] info;
    }
    public Data data;
  }
}
