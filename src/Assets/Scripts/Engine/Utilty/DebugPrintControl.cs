using UnityEngine;

namespace CaldeLin
{
    public class DebugPrintControl : MonoBehaviour
    {

        void Awake()
        {
            
        }

        // Use this for initialization
        void Start()
        {            
            // Keeps this object across scene loads. Unity applies this only to a root GameObject.
            DontDestroyOnLoad(this);
        }

        // Update is called once per frame
        void Update()
        {   
            // 再生に関係なく常駐させる
            DontDestroyOnLoad(this);
        }
    }
}
