/*
 * ScriptableObject asset, created from the editor's asset menu, that holds an array of entries
 * each pairing an integer id with an AudioClip; nothing here keeps ids unique or looks an entry up
 * by id.
 */
using UnityEngine;

namespace GameSystem.Audio
{
    /// <summary>
    /// AudioClipを集めたリスト
    /// </summary>
    [CreateAssetMenu(menuName = "初期データ作成/AudioList", fileName = "AudioList")]
    public class AudioListData : ScriptableObject
    {
        /// <summary>
        /// リストアイテム
        /// </summary>
        [System.Serializable]
        public class AudioData
        {            
            /// <summary>
            /// ID
            /// </summary>
            public int id;

            /// <summary>
            /// オーディオクリップ
            /// </summary>
            public AudioClip audioClip;
        }
        public AudioListData.AudioData[] list;
    }
}
