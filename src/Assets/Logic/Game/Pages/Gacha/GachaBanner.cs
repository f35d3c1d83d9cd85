/*
 * Fills one banner from a theme: title, description, first-banner marker, closing time and end
 * image, plus the banner picture fetched by URL through the icon downloader. It then shows or
 * removes the tutorial arrow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class GachaBanner : MonoBehaviour
    {
        [SerializeField]
        private Text m_Title = null;
        [SerializeField]
        private Text m_EndTime = null;
        [SerializeField]
        private Image m_EndImage = null;
        [SerializeField]
        private RawImage m_Banner = null;
        [SerializeField]
        private Text m_Description = null;
        [SerializeField]
        private GameObject m_TutorialArrow = null;
        [SerializeField]
        private GameObject m_FirstBanner = null;

        /// <summary>
        /// Number of days before the end at which the end image appears; for example, 2.5 days left
        /// against 3.0 shows it.
        /// </summary>
        [SerializeField]
        private double EXPIRE_SPAN = 3.0;

        private GachaThemeData.Theme m_Theme;

        public void Initialize(GachaThemeData.Theme theme, bool isTutorial = false,bool firstbanaer = false)
        {
            m_Theme = theme;
            m_Title.text = m_Theme.name;
            m_Description.text = m_Theme.description;
            m_FirstBanner.SetActive(firstbanaer);
            // An end date in year 9999 gets no closing text and no end image.
            if (m_Theme.end_datetime.Year == 9999)
            {
                m_EndTime.text = string.Empty;
                m_EndImage.gameObject.SetActive(false);
            }
            else
            {
                m_EndTime.text = Texts.format(Texts.Category.Gacha, Texts.Family.UI, 20, m_Theme.end_datetime.ToString("yyyy/MM/dd HH:mm"));
                // Measured from local time at setup; the image is not updated afterwards.
                var span = m_Theme.end_datetime - DateTime.Now;
                m_EndImage.gameObject.SetActive(span.TotalDays < EXPIRE_SPAN);
            }

            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.NetWork.IconDownloader>.Instance.CacheOrDownload(theme.banner_url, m_Banner);

            SetTutorial(isTutorial);
        }

        /// <summary>
        /// Passing false destroys the arrow rather than hiding it, so it is gone for good.
        /// </summary>
        public void SetTutorial(bool isTutorial)
        {
            if (isTutorial)
            {
                m_TutorialArrow.SetActive(true);
            }
            else
                Destroy(m_TutorialArrow);
        }
    }
}
