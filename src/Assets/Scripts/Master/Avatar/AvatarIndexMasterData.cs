/*
 * Keeps a singleton cache of avatar master entries. OnInitialize clears the dictionary and
 * requests avatarshopnologin/index.json. The callback keys each entry by id, keeps the array in
 * response order and only then sets the initialized flag, which stays false until that callback
 * has run. Lookups by id go through the dictionary, CheckKey tests whether an id is present, and
 * avatarArray returns the array.
 */
using System.Collections.Generic;

using Game.Network;
using GameSystem.Pattern;

namespace Master.Avatar
{
    public class AvatarIndexMasterData : Singleton<AvatarIndexMasterData>
    {
        Dictionary<int, AvatarIndex.Avatar> dict = new Dictionary<int, AvatarIndex.Avatar>();

        private AvatarIndex.Avatar[] array;

        public override bool initialized
        {
            get
            {
                // Becomes true only in AvatarIndexEnd, after the dictionary and array are filled.
                return _initializd;
            }
        }

        bool _initializd = false;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            dict.Clear();
            Apis.WebRequest<AvatarIndex>(
                "avatarshopnologin/index.json",
                new UnityEngine.WWWForm(),
                (AvatarIndex data) =>
                {
                    for (int i = 0, max = data.data.avatar.Length; i < max; i++)
                    {
                        // Dictionary.Add throws on a repeated id, which stops the loop before
                        // initialized is set.
                        dict.Add(data.data.avatar[i].id, data.data.avatar[i]);
                    }
                    array = data.data.avatar;
                    AvatarIndexEnd();
                });
           

        }

        /// <summary>
        /// Only the dictionary is cleared; the array and the flag keep their values.
        /// </summary>
        protected override void OnDispose()
        {
            dict.Clear();
            base.OnDispose();
        }

        void AvatarIndexEnd()
        {
            _initializd = true;
        }

        /// <summary>
        /// Avatarマスターを取得
        /// </summary>
        public AvatarIndex.Avatar this[int id]
        {
            get
            {
                // An unknown id throws KeyNotFoundException; CheckKey tests for it first.
                return dict[id];
            }
        }

        public bool CheckKey(int id)
        {
            return dict.ContainsKey(id);
        }

        public AvatarIndex.Avatar[] avatarArray
        {
            get { return array; }
        }

    }
}
