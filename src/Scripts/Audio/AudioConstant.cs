/*
 * Static front end over the AudioManager singleton. The enums name sound-effect and BGM ids, and
 * the Play methods cast them to int, or pass a name, and forward the call. Init copies the saved
 * volumes into the manager, scaled from hundredths to fractions.
 */
namespace Game
{
    /// <summary>
    /// 再生できるSEの種類
    /// </summary>
    public static class Audios
    {
        /// <summary>
        /// Each value is the id passed to AudioManager.PlaySe, so changing a number changes which
        /// sound plays. Declaration order does not matter.
        /// </summary>
        public enum Se
        {
            OK = 1,
            Cancel = 2,
            Pet = 11,
            Diary_First = 12,
            Diary = 13,
            Favorite = 66,
            Coin_Small = 75,
            Coin_Large = 76,
            Stamp = 14,
        }

        /// <summary>
        /// 再生できるBGMの種類
        /// </summary>
        public enum Bgm
        {
            TopPage = 1,
            Mypage = 3,
            UserEdit = 6,
        }

        public enum BgmId
        {
            BGM_Menu = 2,
        }

        public enum Music
        {
            オプション_ガチャ景品表示モーダル = 10,
        }

        public static void PlaySe(Se se)
        {
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe((int)se);
        }

        /// <summary>
        /// Plays an effect by name. SkeletonAudioEventPlayer passes Spine event names through here.
        /// </summary>
        public static void PlaySe(string se)
        {
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe(se);
        }

        public static void PlayBgm(int id, bool loop = true)
        {
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlayBgm(id, loop);
        }

        public static void PlayBgm(Bgm id, bool loop = true)
        {
            PlayBgm((int)id, loop);
        }

        /// <summary>
        /// Music values share the same integer BGM id space as Bgm values once cast.
        /// </summary>
        public static void PlayBgm(Music id, bool loop = true)
        {
            PlayBgm((int)id, loop);
        }

        /// <summary>
        /// 各種音声の音量初期化
        /// </summary>
        public static void Init()
        {
            // For example, a saved bgm_volume of 80 becomes 0.8. The 100.0f literal makes the
            // division floating-point.
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.bgmVolume = GameSystem.GameManager.Instance.saveData.bgm_volume / 100.0f;
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.seVolume = GameSystem.GameManager.Instance.saveData.se_volume / 100.0f;
        }
    }
}
