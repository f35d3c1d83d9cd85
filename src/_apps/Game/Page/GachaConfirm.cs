/*
 * Fills a gacha confirmation panel from the theme, info, type and times that the base class's
 * Awake loads. It shows the banner, name, type label, and the ticket and coin cost for the chosen
 * times. The discount marker is switched on when the latest price differs from the plain price,
 * and the rare-up marker whenever times is not Tanpatsu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameSystem.UI;
using GameSystem.NetWork;
using GameSystem.Pattern;

namespace Game.Page {
  public class GachaConfirm : GachaExecute {
    [SerializeField] private RawImage m_Banner;
    [SerializeField] private Text m_GachaName;
    [SerializeField] private Text m_GachaType;
    [SerializeField] private Text m_TicketNum;
    [SerializeField] private Text m_CoinNum;
    [SerializeField] private GameObject m_Discount;
    [SerializeField] private GameObject m_Rareup;

    public GachaConfirm() { }
    void Start() {
      SingletonMonoBehaviour<IconDownloader>.Instance.CacheOrDownload(m_Theme.banner_url, m_Banner);
      m_GachaName.text = m_Theme.name;
      m_GachaType.text = Texts.get(Texts.Category.Gacha, Texts.Family.UI, m_Type == Gacha.Type.Fashion? 1 : 2);
      // The ticket cost is ticket_num times the byte value of m_Times. For example, 2 tickets with
      // a times value of 5 shows 10.
      m_TicketNum.text = string.Format("{0}", m_Info.ticket_num * (byte)m_Times);
      m_CoinNum.text = string.Format("{0}", m_Info.latest_price((byte)m_Times));
      // For example, with price 100 and times 5 the plain cost is 500, so a latest price of 450
      // turns the marker on.
      if (m_Info.latest_price((byte)m_Times) != m_Info.price * (byte)m_Times) {
        m_Discount.SetActive(true);
      }else{ 
        m_Discount.SetActive(false);
      }
      if (m_Times != Gacha.Times.Tanpatsu) {
        m_Rareup.SetActive(true);
      }else{
        m_Rareup.SetActive(false);
      }

      //チュートリアル対応
      if ( SingletonMonoBehaviour<TutorialNavi5>.isInstance && (Singleton<TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.GachaInfo) == 0 ) {
        // The flag is only set in memory here; it is not saved.
        Singleton<TutorialNaviManager>.Instance.QFlag |= TutorialQuestFlag.GachaInfo;
      }
    }
  }
}
