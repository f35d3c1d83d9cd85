/*
 * Scene behaviour for the gacha screen. On Start it registers itself in the parameter table under
 * GACHA and adopts the previous scene's active list. When the state is returned to, it passes the
 * scene parameters to onStateBackDelegate.
 */
using System;
using System.Collections.Generic;

namespace Game.Page
{
    public class Gacha : SceneBehaviour
    {
        public delegate void OnStateBackDelegate(Dictionary<string, object> param);

        public const string GACHA = "GACHA";

        public enum Type : byte
        {
            Fashion,
            Interior
        }

        public enum Times : byte
        {
            Tanpatsu = 1,
            Renzoku = 5
        }

        public OnStateBackDelegate onStateBackDelegate
        {
            get;
            set;
        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            Audios.PlayBgm(8, true);
        }

        public override void OnStateBack()
        {
            // onStateBackDelegate must be assigned before this runs, because it is called without
            // a null check.
            onStateBackDelegate((Dictionary<string, object>)scene.param);
        }

        private void Start()
        {
            DontDestroyClass.ParamTable(this, GACHA, this);
            AddActiveList(scene.oldScene.sceneBehaviour.activeList);
        }
    }
}
