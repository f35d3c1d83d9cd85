/*
 * Shows Unity's asset-bundle cache figures on up to three optional UI labels and refreshes them
 * every frame. Each byte count from the Caching API is divided by 1024 twice and cut down to whole
 * megabytes. A label left unassigned in the Inspector is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.Debugger
{
    using Text = UnityEngine.UI.Text;
    public class CacheViewer : MonoBehaviour
    {
        #region SerializeField

        [SerializeField]
        private Text spaceOccupiedLabel;

        [SerializeField]
        private Text spaceFreeLabel;

        [SerializeField]
        private Text cacheMaxmumSizeLabel;

        #endregion

        #region MonoBehaviour

        void Update()
        {
            if (spaceOccupiedLabel)
            {
                // Example: 5,767,168 bytes / 1024 / 1024 = 5.5, and the int cast shows 5.
                spaceOccupiedLabel.text = ((int)(Caching.spaceOccupied / 1024.0f / 1024.0f)).ToString();
            }

            if (spaceFreeLabel)
            {
                spaceFreeLabel.text = ((int)(Caching.spaceFree / 1024.0f / 1024.0f)).ToString();
            }

            if (cacheMaxmumSizeLabel)
            {
                cacheMaxmumSizeLabel.text = ((int)(Caching.maximumAvailableDiskSpace / 1024.0f / 1024.0f)).ToString();
            }
        }

        #endregion
    }
}
