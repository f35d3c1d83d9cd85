/*
 * Acts as the quest scene root: it plays BGM 2 when its state begins, and on Start registers
 * itself under QUEST_PARENT so QuestList can find it and call GotoBack.
 */
using UnityEngine;
/// <summary>
/// クエストページコントローラー
/// </summary>
namespace Game.Page
{
    public class Quest : SceneBehaviour
    {
        /// <summary>クエスト親クラス</summary>
        public const string QUEST_PARENT = "QUEST_PARENT";

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            Audios.PlayBgm(2);
        }

        // Use this for initialization
        void Start()
        {
            //親クラスをノンデストに展開
            DontDestroyClass.ParamTable(this, QUEST_PARENT, this);
        }
    }
}
