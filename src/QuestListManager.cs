/*
 * Singleton holding the quest list. OnInitialize fetches quest/list.json and marks the manager
 * initialized when the response arrives, whatever its status. A status of 0 replaces list with the
 * rows sorted by sort_num and raises onQuestUpdate. Find, Remove and Cleared work on that list by
 * id, and Remove and Cleared raise the event again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// クエスト一覧の管理
/// </summary>
public class QuestListManager : GameSystem.Pattern.Singleton<QuestListManager>
{
    public delegate void QuestEvent(List<QuestListData.Quest> list);

    private bool _initializd;

    public List<QuestListData.Quest> list
    {
        get;
        private set;
    }

    public override bool initialized
    {
        get { return _initializd; }
    }

    public event QuestEvent onQuestUpdate;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        _initializd = false;
        Request(result =>
        {
            // Set on any response, so initialized does not mean list was loaded.
            _initializd = true;
        });
    }

    public void Request(Action<QuestListData> action)
    {
        var form = new WWWForm();
        Game.Network.Apis.WebRequest<QuestListData>("quest/list.json", form, result =>
        {
            if (result.status == 0)
            {
                list = result.data.list.OrderBy(q => q.sort_num).ToList();
                if (onQuestUpdate != null)
                {
                    onQuestUpdate(list);
                }
            }
            // The caller's action runs after the event, and also on failure, with list left
            // unchanged.
            action(result);
        }, true, false);
    }

    public QuestListData.Quest Find(QuestListData.Quest quest)
    {
        return Find(quest.id);
    }

    public QuestListData.Quest Find(int id)
    {
        // Null until the first successful response.
        return list == null ? null : list.FirstOrDefault(q => q.id == id);
    }

    public void Remove(QuestListData.Quest quest)
    {
        Remove(quest.id);
    }

    public void Remove(int id)
    {
        var quest = Find(id);
        if (quest != null)
        {
            list.Remove(quest);
            if (onQuestUpdate != null)
            {
                onQuestUpdate(list);
            }
        }
    }

    public void Cleared(int id)
    {
        var quest = Find(id);
        if (quest != null)
        {
            // Marks the quest clear locally, making isClear true without another request.
            quest.score = quest.requirements;
            if (onQuestUpdate != null)
            {
                onQuestUpdate(list);
            }
        }
    }
}
