/*
 * Shared helpers: GlobalWorks finds or creates a single FadeControl object named "FadeControl" and
 * caches it, and Utilty makes a deep copy through a BinaryFormatter round trip.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CaldeLin
{
    public static class GlobalWorks
    {
        private static FadeControl mFadeControl;
        public static void Init()
        {
            GetFadeControl();
        }

        public static FadeControl GetFadeControl()
        {
            // Unity's == reports destroyed objects as null, so the cache is refilled after the
            // component is destroyed. An existing scene object named "FadeControl" is reused
            // before a new one is made.
            if (mFadeControl == null)
            {
                var fadeCont = UnityEngine.GameObject.Find("FadeControl");
                if (fadeCont == null)
                {
                    fadeCont = new UnityEngine.GameObject("FadeControl", typeof(FadeControl));
                }

                if (fadeCont != null)
                {
                    fadeCont.layer = UnityEngine.LayerMask.NameToLayer("fade");
                    fadeCont.transform.parent = null;
                    mFadeControl = fadeCont.GetComponent<FadeControl>();
                }
            }
            return mFadeControl;
        }
    }

    public static class Utilty
    {
        // DeepCopyで流用
        public static T Clone<T>(T target)
        {
            object obj = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();

                // Serialize throws for types not marked serializable. Position is reset to 0 so
                // Deserialize reads from the start.
                formatter.Serialize(memoryStream, target);

                memoryStream.Position = 0;

                obj = formatter.Deserialize(memoryStream);
            }
            return (T)obj;
        }
    }
}
