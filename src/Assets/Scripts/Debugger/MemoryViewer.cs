/*
 * Shows memory figures on optional labels. Every frame, the managed heap size from
 * GC.GetTotalMemory and Unity's reserved memory from the Profiler are shown in whole megabytes.
 * The app memory label is updated only every 60th frame and only on Android, through a Java plugin
 * object created in Start. UnloadAssets and Collect are public methods that free unused assets and
 * force a garbage collection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

namespace GameSystem.Debugger
{
    using Text = UnityEngine.UI.Text;
    public class MemoryViewer : MonoBehaviour
    {
        #region SerializeField
        [SerializeField]
        private Text monoMemoryLabel;

        [SerializeField]
        private Text unityMemoryLabel;

        [SerializeField]
        private Text appMemoryLabel;

        #endregion

        #region Field

        AndroidJavaObject plugin;

        #endregion

        #region MonoBehaviour

        void Start()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                plugin = new AndroidJavaObject("com.sandlot.android.plugin.AppMemorySize");
            }
        }

        int count;
        void Update()
        {
            if (monoMemoryLabel)
            {
                monoMemoryLabel.text = ((int)(System.GC.GetTotalMemory(false) / 1024.0f / 1024.0f)).ToString();
            }

            if (unityMemoryLabel)
            {
                unityMemoryLabel.text = ((int)(Profiler.GetTotalReservedMemoryLong() / 1024.0f / 1024.0f)).ToString();
            }

            // The first app memory update happens on the 60th frame, and later ones follow every
            // 60 frames, about once a second at 60 fps.
            count++;
            if (count < 60)
            {
                return;
            }
            count = 0;

            if (appMemoryLabel)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    appMemoryLabel.text = ((int)(plugin.CallStatic<long>("getUsedMemorySize") / 1024L)).ToString();
                }
            }
        }
        #endregion

        public void UnloadAssets()
        {
            Resources.UnloadUnusedAssets();
        }

        public void Collect()
        {
            System.GC.Collect();
        }
    }
}
