/*
 * Loads two audio list assets through the Loader singleton, builds id-to-clip tables for sound
 * effects and background music, and plays clips through two AudioSources. Initialize is a
 * coroutine that must be started before anything plays. It loads the SE list and waits for its
 * callback, then does the same for the BGM list, then OnInit fills both dictionaries and sets
 * initialized. Each public play call starts a coroutine that yields one frame at a time until
 * initialized is true, so calls made earlier are delayed rather than lost. Changing the BGM fades
 * the old track out over half a second and the new one in over half a second, both scaled by
 * bgmVolume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSystem.Asset;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.Audio;

namespace GameSystem.Audio
{
    public class AudioManager : SingletonMonoBehaviour<AudioManager>
    {
		[SerializeField]
		private AudioMixerSnapshot defaultSnapshot;

		[SerializeField]
		private AudioSource seSource;

		[SerializeField]
        private AudioSource bgmSource;
        
        /// <summary>
        /// Loaded asset whose list pairs ids with clips; it stays null until the first load
        /// callback in Initialize runs.
        /// </summary>
        private AudioListData seList;

        private AudioListData bgmList;

        /// <summary>
        /// Built by createClipDict in OnInit and keyed by each entry's id.
        /// </summary>
        private Dictionary<int, AudioClip> seClipDict;

        private Dictionary<int, AudioClip> bgmClipDict;

        /// <summary>
        /// Set only by OnInit; every play coroutine polls it before touching the dictionaries.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Last BGM id that got past the duplicate check in _PlayBgm; it starts at 0.
        /// </summary>
        private int prevBgmId;

        private readonly string assetPath = "Audio";

        /// <summary>
        /// Upper limit for the BGM fades, kept apart from bgmSource.volume because the fades drive
        /// that value below it.
        /// </summary>
        private float maxBgmVolume = 1;

		/// <summary>
		/// Writes straight to the source as well, so a change during a fade is overwritten on the
		/// next fade frame, which already uses the new maximum.
		/// </summary>
		public float bgmVolume {
			get { return maxBgmVolume; }
			set { maxBgmVolume = value; bgmSource.volume = value; }
		}

		/// <summary>
		/// Sound effects have no separate maximum, so this reads and writes the SE source volume
		/// directly.
		/// </summary>
		public float seVolume {
			get { return seSource.volume; }
			set { seSource.volume = value; }
		}

		public IEnumerator Initialize()
		{
			// １つずつ読み込む
			var loader = Loader.Instance;
			// Each load callback sets this flag and WaitUntil polls it every frame, so the two
			// loads run one after the other.
			var block = false;
			// SE
			loader.LoadAsync<AudioListData>(assetPath + "/" + "AudioSeList.asset", data => {
				seList = data;
				block = true;
			});
			yield return new WaitUntil(() => block);
			// Reset before the second load so the next WaitUntil waits for the BGM callback
			// instead of passing at once.
			block = false;
			// BGM
			loader.LoadAsync<AudioListData>(assetPath + "/" + "AudioBgmList.asset", data => {
				bgmList = data;
				block = true;
			});
			yield return new WaitUntil(() => block);
			block = false;
			block = false;
			this.OnInit();
        }

        private void OnInit()
        {
            this.seClipDict = this.createClipDict(this.seList);
            this.bgmClipDict = this.createClipDict(this.bgmList);
            this.initialized = true;
        }

        public void PlaySe(string seName)
        {
			StartCoroutine(this._PlaySe(seName));
		}

		private IEnumerator _PlaySe(string seName)
		{
			while (!this.initialized)
			{
				yield return null;
			}
			// Linear search by clip asset name; the id of the first matching clip is then played
			// through the id path.
			var ite = seClipDict.FirstOrDefault(pair => pair.Value.name.Equals(seName));
			// Goes through the public id overload, which starts a second coroutine; initialization
			// is already done, so that coroutine plays without waiting.
			this.PlaySe(ite.Key);
		}

		public void PlaySe(int id)
        {			
			StartCoroutine(this._PlaySe(id));
        }

        private IEnumerator _PlaySe(int id)
        {
            while (!this.initialized)
            {
                yield return null;
            }

            AudioManager.PlayCommon(this.seSource, id, this.seClipDict, "se:{0}がない");
        }

        public void PlayBgm(int id, bool loop=true)
        {
			StartCoroutine(this._PlayBgm(id, loop));
        }

        private IEnumerator _PlayBgm(int id, bool loop)
        {
            while (!this.initialized)
            {
                yield return null;
            }

            // The same id while the track is still playing does nothing, so repeat calls don't
            // restart or refade it; a finished non-looping track can be started again.
            if (this.prevBgmId == id && this.bgmSource.isPlaying)
            {
				yield break;
            }

            this.prevBgmId = id;
			// Fades out only when a clip was assigned before, so the very first BGM starts with
			// the fade-in alone.
			if (bgmSource.clip != null)
			{
				// Fade-out maps time 0.5..0 to volume max..0 through time*2. For example, at 60
				// fps with a max of 0.8, the first frame leaves time at about 0.483 and volume at
				// about 0.773.
				float time = 0.5f;
				while (time > 0)
				{
					time = time - Time.deltaTime;
					bgmSource.volume = time * 2 * maxBgmVolume;
					yield return 0;
				}
			}
			// An unknown id leaves the source without a clip; the fade-in still runs and the
			// source is stopped afterwards.
			bgmSource.clip = this.bgmClipDict.ContainsKey(id) ? this.bgmClipDict[id] : null;
            bgmSource.loop = loop;
			bgmSource.Play();

			// Fade-in mirrors the fade-out; time2 is clamped to 0.5 so the last frame lands
			// exactly on maxBgmVolume.
			float time2 = 0.0f;
			while (time2 < 0.5f)
			{
				time2 = time2 + Time.deltaTime;
				if (time2 > 0.5f)
				{
					time2 = 0.5f;
				}
				bgmSource.volume = time2 * 2 * maxBgmVolume;
				yield return 0;
			}

			if (bgmSource.clip == null)
			{
				bgmSource.Stop();
			}
		}

		/// <summary>
		/// Waits one second, then blends the mixer to the default snapshot over one second.
		/// </summary>
		IEnumerator StartDefaultSnapshotTransitionTo()
		{
			yield return new WaitForSeconds(1.0f);
			defaultSnapshot.TransitionTo(1.0f);
        }

        /// <summary>
        /// Ids missing from clipDict return without sound; other clips go through PlayOneShot, so
        /// they layer over any effect still playing on the same source.
        /// </summary>
        private static void PlayCommon(AudioSource _audioSource, int id, Dictionary<int, AudioClip> clipDict, string error)
        {
            if (!clipDict.ContainsKey(id))
            {
                return;
            }
            _audioSource.PlayOneShot(clipDict[id]);
        }

        /// <summary>
        /// Returns null when the asset or its list is null; entries are added in array order, so a
        /// duplicate id throws from Dictionary.Add.
        /// </summary>
        private Dictionary<int, AudioClip> createClipDict(AudioListData data)
        {
            if (data == null)
            {
                return null;
            }

            if (data.list == null)
            {
                return null;
            }
            AudioListData.AudioData[] tbl = data.list;
            Dictionary<int, AudioClip> map = new Dictionary<int, AudioClip>();

            for (int i = 0, n = tbl.Length; i < n; ++i)
            {
                map.Add(tbl[i].id, tbl[i].audioClip);
            }

            return map;
        }
    }
}
