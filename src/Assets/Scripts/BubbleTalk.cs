/*
 * Shows another user's speech bubble. On start it asks the server for two of that user's flags,
 * profile bubble and talk bubble, then downloads the profile text and every page of talk entries
 * for one body id, then runs a display loop. The loop waits 2 seconds, shows the profile text once
 * if its flag is set, and if talk is on, shows a random talk every 27 seconds with no end. Every
 * wait and fade is measured with m_Timer, which Update advances only after setup and while not
 * paused. Each toast shows the plate at its original alpha for 2 seconds, then fades it over 1
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{

    public class BubbleMessageControl : MonoBehaviour
    {
        private string max_message = "プロフィールのメッセージを書";
        /// <summary>
        /// Character and line limits passed to SetText2 for each talk message; the profile text is
        /// assigned to the Text directly and does not use them.
        /// </summary>
        [SerializeField]
        public int MaxMoji = 70;
        [SerializeField]
        public int RetCount = 5;

        [SerializeField]
        public GameObject m_MyMessage;
        [SerializeField]
        public GameObject m_OtherMessage;

        // 再帰表示に使う
        [HideInInspector]
        public GameObject m_BubblePlate;

        // ユーザーIDでデータ取得できるし
        public int m_UserID = -1;
        /// <summary>
        /// Only talk entries whose body_id equals this value are kept.
        /// </summary>
        public int m_bodyid = 0;

        private Text m_MessageText;
        private Image m_MessageImage;
        /// <summary>
        /// Starting alphas captured in Start; each toast restores them and FadeOut scales them
        /// down.
        /// </summary>
        private float m_ImageAlpha;
        private float m_TextAlpha;

        private bool m_Init = false;
        private bool m_ProfileOnOff = false;
        private bool m_TalkOnOff = false;
        private string m_ProfileText;
        private float nowfadetime;
        List<string> m_TimeLineStrings = new List<string>();
        /// <summary>
        /// Public; while true, Update stops advancing m_Timer, which freezes every wait and fade.
        /// Start and RestartSetupFlag set it back to false.
        /// </summary>
        [HideInInspector]
        public bool m_Pause = false;
        private float m_Timer = 0;
        private Coroutine m_SetupflagGet = null;
        private Coroutine m_TextDataGet = null;
        private Coroutine m_UpdatePlate = null;
        private HyphenationJpn m_TextScr = null;

        // Use this for initialization
        IEnumerator Start()

        {
            // Without a plate nothing happens, and with m_UserID -1 the plate is only hidden. The
            // Text, its HyphenationJpn and the plate Image are found and their alphas saved before
            // the plate is hidden. Flags and then texts must finish loading before UpdatePlate
            // starts and m_Init lets Update run the timer.
            if (m_BubblePlate != null)
            {
                // テキスト探す
                m_MessageText = m_BubblePlate.GetComponentInChildren<Text>(true);
                m_TextScr = m_MessageText.GetComponent<HyphenationJpn>();

                // 台座
                m_MessageImage = m_BubblePlate.GetComponent<Image>();

                m_ImageAlpha = m_MessageImage.color.a;
                m_TextAlpha = m_MessageText.color.a;

                m_BubblePlate.SetActive(false);
                m_Init = false;

                if (m_UserID != -1)
                {
                    yield return StartCoroutine("SetupflagGet");
                    yield return StartCoroutine("TextDataGet");
                    m_UpdatePlate = StartCoroutine("UpdatePlate");
                    m_Init = true;

                    // データ取れているはずなので、停止解除
                    m_Pause = false;
                }
            }
        }

        /// <summary>
        /// Stops every coroutine on this component, including a running display loop or fade, and
        /// reruns Start from the beginning, which fetches the flags and texts again.
        /// </summary>
        public void RestartSetupFlag()
        {
            if (!m_Init)
            {
                StopAllCoroutines();
                StartCoroutine("Start");
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine("Start");
            }
            m_Pause = false;
        }

        /// <summary>
        /// Two requests to userflag/get.json, with key 5 and then key 6, run one after the other; a
        /// nonzero flag turns the profile bubble and then the talk bubble on. Each step waits until
        /// its callback clears NextStepFlag.
        /// </summary>
        private IEnumerator SetupflagGet()
        {
            bool NextStepFlag = true;
            // ここで自分設置しているかどうか
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("key", 5);
            wwwform.AddField("user_id", m_UserID);
            Game.Network.Apis.WebRequest<FlagCode>("userflag/get.json", wwwform, result =>
            {
                m_ProfileOnOff = (result.data.flag == 0) ? false : true;
                NextStepFlag = false;
            }, true);

            yield return new WaitUntil(() => NextStepFlag == false);
            NextStepFlag = true;

            // 吹き出し起動してるかどうか
            wwwform = new WWWForm();
            wwwform.AddField("key", 6);
            wwwform.AddField("user_id", m_UserID);
            Game.Network.Apis.WebRequest<FlagCode>("userflag/get.json", wwwform, result =>
            {
                m_TalkOnOff = (result.data.flag == 0) ? false : true;
                NextStepFlag = false;
            }, true);

            yield return new WaitUntil(() => NextStepFlag == false);
            NextStepFlag = true;

            m_SetupflagGet = null;
        }

        /// <summary>
        /// Fetches the profile text, then requests talk/finelist.json page by page. Clearing the
        /// list after the profile request leaves only talk entries in m_TimeLineStrings, and the
        /// profile text is kept in m_ProfileText.
        /// </summary>
        private IEnumerator TextDataGet()
        {
            bool NextStepFlag = true;

            // プロフィールメッセージ取得
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("user_id", m_UserID);
            Game.Network.Apis.WebRequest<OtherUserData>("user/getotherdata.json", wwwform, result =>
            {
                m_ProfileText = result.data.userbase.profile;
                m_TimeLineStrings.Add(m_ProfileText);
                NextStepFlag = false;
            }, true);

            yield return new WaitWhile(() => NextStepFlag == true);
            NextStepFlag = true;

            m_TimeLineStrings.Clear();

            int page = 1;
            do
            {
                // 他のトークパートが含まれているので、ここで調整
                wwwform = new WWWForm();
                wwwform.AddField("user_id", m_UserID);
                wwwform.AddField("page", page);
                Game.Network.Apis.WebRequest<TimelineData>("talk/finelist.json", wwwform, result =>
                {
                    if (result.status == 0)
                    {
                        foreach (var tData in result.data.timeline)
                        {
                            if (tData.body_id == m_bodyid)
                            {
                                // 吹き出しデータとしてリストに入れる
                                m_TimeLineStrings.Add(tData.talk);
                            }
                        }

                        NextStepFlag = false;
                        // Paging example: with three pages, the callback moves page from 1 to 2 to
                        // 3, and page 3 reporting next_page 0 sets page to -1, which ends the
                        // loop. A nonzero status also ends it.
                        page++;

                        // 次のページ所定確認
                        if (result.data.next_page == 0)
                        {
                            page = -1;
                        }
                    }
                    else
                    {
                        page = -1;
                        NextStepFlag = false;
                    }
                }, true);

                yield return new WaitWhile(() => NextStepFlag == true);
                NextStepFlag = true;

            } while (page != -1);

            m_TextDataGet = null;
        }

        void Update()
        {
            if (!m_Init)
                return;

            if (m_Pause)
                return;

            // Only this line advances m_Timer.
            m_Timer += Time.deltaTime;
        }

        /// <summary>
        /// Resets the shared m_Timer and waits until it exceeds the given seconds, so only unpaused
        /// time counts. Any other coroutine that resets m_Timer restarts this wait.
        /// </summary>
        IEnumerator WaitTimer(float second)
        {
            m_Timer = 0;
            yield return new WaitUntil(() => m_Timer > second);
        }

        IEnumerator UpdatePlate()
        {
            yield return StartCoroutine("WaitTimer", 2);

            if (m_ProfileOnOff == false && m_TalkOnOff == false)
            {
                // 何もすることなし
            }
            else 
            {
                // プロフィールで起動
                if (m_ProfileOnOff)
                {

                    m_MessageText.text = m_ProfileText;
                    // 吹き出して非表示
                    yield return StartCoroutine("ToastMessage");
                }

                // 延々とトークで起動
                if (m_TalkOnOff)
                {

                    int randomType = UnityEngine.Random.Range(0, 1);

                    // Runs until the coroutine is stopped; each cycle waits 27 seconds and shows a
                    // talk only if at least one was loaded.
                    while (1==1)
                    {
                        yield return StartCoroutine("WaitTimer", 27);

                        if (m_TimeLineStrings.Count > 0)
                        {
                            // 吹き出しだして、メッセージ出して、戻す
                            int playnum = UnityEngine.Random.Range(0, m_TimeLineStrings.Count);

                            // Random.Range with int arguments excludes the upper bound, so playnum
                            // is a valid index from 0 to Count-1.
                            m_TextScr.SetText2(m_TimeLineStrings[playnum], true, MaxMoji, RetCount);

                            yield return StartCoroutine("ToastMessage");
                        }
                    }
                }
            }

            // Reached only when talk is off, because the talk loop does not exit.
            m_UpdatePlate = null;
        }

        /// <summary>
        /// Shows the plate at its saved alphas, so a bubble left faded by an earlier toast appears
        /// at full strength again. It holds for 2 seconds, fades out over 1 second, then hides.
        /// </summary>
        IEnumerator ToastMessage()
        {
            m_BubblePlate.SetActive(true);

            var color = m_MessageImage.color;
            color.a = m_ImageAlpha;
            m_MessageImage.color = color;

            color = m_MessageText.color;
            color.a = m_TextAlpha;
            m_MessageText.color = color;
            nowfadetime = 0f;

            yield return StartCoroutine("WaitTimer", 2);
            yield return StartCoroutine("FadeOut", 1f);

            m_BubblePlate.SetActive(false);
        }

        /// <summary>
        /// Linear fade: scale is elapsed m_Timer divided by time, capped at 1, and both alphas
        /// become original × (1 − scale). For example, with time 1 and 0.25 seconds elapsed, an
        /// image alpha of 0.8 becomes 0.6. The loop yields once per frame and ends on the frame
        /// that scale reaches 1, leaving both fully transparent.
        /// </summary>
        IEnumerator FadeOut(float time)
        {
            var scale = 1.0f;
            m_Timer = 0;
            do
            {
                nowfadetime = m_Timer;
                if (nowfadetime < time)
                {
                    scale = nowfadetime / time;
                }
                else
                {
                    scale = 1.0f;
                }

                var color = m_MessageImage.color;
                color.a = m_ImageAlpha * (1.0f - scale);
                m_MessageImage.color = color;

                color = m_MessageText.color;
                color.a = m_TextAlpha * (1.0f - scale);
                m_MessageText.color = color;

                yield return null;

            } while (scale < 1.0f);
        }
    }
}
