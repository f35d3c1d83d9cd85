/*
 * Response data for registering a talk. After JsonUtility fills Data, OnAfterDeserialize sets
 * tutorial_quest to the first quest whose tutorial_flag is nonzero, or to null when no quest is
 * flagged.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class RegistTalkData : ErrorCode
{
	public Data data;

	[Serializable]
    public class Quest
    {
        public QuestListData.Quest quest_info;
    }

    [Serializable]
    public class Data : ISerializationCallbackReceiver
    {
        public int        word_id;
        public LevelInfo  level_info;

        public QuestListData.Quest[] quest;

        public QuestListData.Quest tutorial_quest;

        public void OnAfterDeserialize()
        {
            tutorial_quest = quest.FirstOrDefault(q => q.tutorial_flag != 0);
        }

        public void OnBeforeSerialize() { }
    }
}
