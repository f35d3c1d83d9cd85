/*
 * Holds tutorial progress as a singleton and syncs it with the server's user flags. Key 100 stores
 * Flag, compared by order in the transition states. Key 101 stores QFlag, tested bit by bit. Local
 * values change only inside the request callbacks, after the server answers.
 */
namespace Game {
    using System;
    using GameSystem.Pattern;
    using Game.Network;
    using UnityEngine;

    public class TutorialNaviManager : Singleton<TutorialNaviManager> {
        public TutorialFlag Flag { get; set; }
        public TutorialQuestFlag QFlag { get; set; }
        public TutorialQuestFlag SavedQFlag { get; private set; }

        public void SaveFlag (TutorialFlag flag, System.Action endCallback) {
            var form = new WWWForm();
            form.AddField("key", 100);
            form.AddField("value", (int)flag);

            Apis.WebRequest<StatusCode>("userflag/set.json", form, result => {
                // Flag is updated and the callback runs whatever result the request returns.
                this.Flag = flag;
                endCallback();
            });
        }
        public void LoadFlag (Int32 userId, System.Action endCallback) {
            var form = new WWWForm();
            form.AddField("key", 100);
            form.AddField("user_id", userId);

            Apis.WebRequest<FlagCode>("userflag/get.json", form, result => {
                this.Flag = (TutorialFlag)result.data.flag;
                endCallback();
            });
        }

        public void SaveQFlag (TutorialQuestFlag qflag, System.Action endCallback) {
            // New bits are OR-ed onto those already saved. For example, saved 0b01 plus qflag 0b10
            // sends 3, so earlier bits are never cleared by a save.
            var tmp = this.SavedQFlag | qflag;
            var form = new WWWForm();
            form.AddField("key", 101);
            form.AddField("value", (int)tmp);

            Apis.WebRequest<StatusCode>("userflag/set.json", form, result => {
                this.SavedQFlag = tmp;
                // QFlag is OR-ed rather than replaced, so bits set locally but not yet saved are
                // kept.
                this.QFlag |= this.SavedQFlag;
                endCallback();
            });
        }
        public void LoadQFlag (Int32 userId, System.Action endCallback) {
            var form = new WWWForm();
            form.AddField("key", 101);
            form.AddField("user_id", userId);

            Apis.WebRequest<FlagCode>("userflag/get.json", form, result => {
                this.QFlag = (TutorialQuestFlag)result.data.flag;
                // After a load, SavedQFlag matches the server value, which is the base later
                // SaveQFlag calls add bits to.
                this.SavedQFlag = this.QFlag;
                endCallback();
            });
        }
    }
}
