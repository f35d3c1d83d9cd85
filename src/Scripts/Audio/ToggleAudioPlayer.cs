/*
 * Plays one sound effect when its Toggle turns on and another when it turns off. The off sound
 * plays only when the toggle has no ToggleGroup in itself or its parents.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Audio
{
    /// <summary>
    /// トグルボタンを操作した際にSEを再生する
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    [DisallowMultipleComponent]
    public class ToggleAudioPlayer : MonoBehaviour
    {
        ToggleGroup group;
        Toggle toggle;

        [SerializeField]
        Audios.Se se = Audios.Se.OK;

        [SerializeField]
        Audios.Se offSe = Audios.Se.Cancel;

        void Awake()
        {
            group = this.GetComponentInParent<ToggleGroup>();
            toggle = this.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(a => PlaySe(toggle));
        }

        /// <summary>
        /// Inside a group, turning another toggle on turns this one off. Skipping the off sound
        /// means one click plays only the on sound.
        /// </summary>
        void PlaySe(Toggle changed)
        {
            if (changed.isOn)
            {
                // 変更されたトグルがOn
                Audios.PlaySe(se);
            }
            else if (group == null)
            {
                // 他の項目がOff判定の場合、変更されたトグルがOffになるが
                // その時はSEを鳴らす必要はない
                Audios.PlaySe(offSe);
            }
        }
    }
}
