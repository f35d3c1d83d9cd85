/*
 * Displays the frame rate of each frame, computed as 1 / Time.deltaTime, on an optional label with
 * one decimal and on an optional slider ranged 0 to 60. Example: a 0.02 s frame shows 50.0, and
 * any rate above 60 keeps the slider at its maximum.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.Debugger
{
    using Text = UnityEngine.UI.Text;
    public class FpsViewer : MonoBehaviour
    {
        #region SerializeField

        [SerializeField]
        private Text fpsLabel;

        [SerializeField]
        private Slider fpsSlider;

        #endregion

        #region MonoBehaviour

        void Start()
        {
            if (fpsSlider)
            {
                fpsSlider.minValue = 0.0f;
                fpsSlider.maxValue = 60.0f;
            }
        }

        void Update()
        {
            if (fpsLabel)
            {
                fpsLabel.text = (1.0f / Time.deltaTime).ToString("0.0");
            }

            if (fpsSlider)
            {
                fpsSlider.value = 1.0f / Time.deltaTime;
            }
        }

        #endregion
    }
}
