/*
 * Shows a dialogue balloon that types one or more sentences into a Text one character at a time
 * and pages long text, waiting for a tap between pages. Execute resets all state, measures how
 * many lines fit and starts the first sentence. AnalyticsTag inserts the user's name, pulls
 * <%motion_…%> and <%newline%> tags into a queue keyed by visible-character position, strips them
 * and hyphenates the text. SentenceCoroutine reveals the text, plays motions on the avatar and
 * stops a page at a newline tag or at the line limit, keeping the rest in m_RemainingSentence.
 * OnTap either hurries the page through Skip or continues through Next, and Update animates the
 * continue arrow while a page waits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using Spine;
using Game.Avatar;
using GameSystem;
using GameSystem.Pattern;
using Game.Asset;


namespace Game.Common.UI
{
    public class Balloon : MonoBehaviour
    {
        /// <summary>
        /// Target of the reveal; LineMaxCount also fills and clears it to measure how many lines
        /// fit.
        /// </summary>
        [SerializeField] Text m_Text;
        [SerializeField] HyphenationJpn m_Hyphenation;
        [SerializeField] Text m_Arrow;
        [SerializeField] Game.Avatar.Avatar m_Avatar;

        public enum TagType
        {
            Motion,
            Newline,
        }

        /// <summary>
        /// txtcount is the number of visible characters (tags and CR/LF excluded) that come before
        /// the tag in the sentence, and it is compared with m_TextCount during the reveal; param
        /// holds only the motion name, e.g. "wave" for &lt;%motion_wave%&gt;.
        /// </summary>
        public class Tag
        {
            public TagType type;
            public int txtcount;
            public string param;
        }

        /// <summary>
        /// Index into m_Sentences of the sentence on screen; Next leaves it equal to the array
        /// length once every sentence is done.
        /// </summary>
        int m_SentenceCnt;
        string[] m_Sentences;
        /// <summary>
        /// Text of the current sentence not yet shown; non-empty after a page break, which makes
        /// Next resume it instead of moving on.
        /// </summary>
        string m_RemainingSentence;
        float m_WaitTime;
        /// <summary>
        /// Delay in effect for the current page: Skip sets it to 0 and the end of each page
        /// restores it from m_WaitTime.
        /// </summary>
        float m_TmpWaitTime;
        Coroutine m_Coroutine;
        System.Action m_EndCallback;
        /// <summary>
        /// m_IsEnd means a page is fully shown and waiting for a tap; m_IsComplete means the last
        /// page was tapped away, so taps are ignored.
        /// </summary>
        bool m_IsEnd;
        bool m_IsComplete;

        /// <summary>
        /// Arrow animation phase in radians, kept within 0..π by Update.
        /// </summary>
        float m_ArrowDelta;
        Vector2 m_ArrowPos;

        Queue<Tag> m_Tags;
        /// <summary>
        /// Visible characters revealed so far in the current sentence; it is not reset when a page
        /// continues, so tag positions stay aligned across pages.
        /// </summary>
        int m_TextCount;
        int m_LineMax;


        void Awake()
        {
            // Rest position of the arrow, which Update bobs around.
            m_ArrowPos = m_Arrow.rectTransform.anchoredPosition;
        }

        void Update()
        {
            if (m_IsEnd)
            {
                // Alpha follows sin(phase) and the offset 20·cos(phase/2), e.g. phase π/2 gives
                // alpha 1 and about 14.1 units above rest; at phase 0 the arrow is invisible at
                // +20.
                m_Arrow.color = new Color(0f, 0f, 0f, Mathf.Sin(m_ArrowDelta));
                m_Arrow.rectTransform.anchoredPosition = m_ArrowPos + new Vector2(0f, 20f * Mathf.Cos(m_ArrowDelta / 2f));

                // Advances π per second, so one fade cycle lasts one second before wrapping.
                m_ArrowDelta += Mathf.PI * Time.deltaTime;
                if (m_ArrowDelta > Mathf.PI)
                {
                    m_ArrowDelta -= Mathf.PI;
                }
            }
            else
            {
                m_Arrow.color = Color.clear;
            }
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
            // Stops the reveal and detaches MotionComplete so no handler stays on the avatar's
            // animation state while disabled.
            if (null != m_Coroutine)
            {
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }

            if (null != m_Avatar)
            {
                m_Avatar.skeletonAnimation.state.Complete -= MotionComplete;
            }
        }

        public void OnTap()
        {
            if (!gameObject.activeSelf) return;
            if (m_IsComplete) return;

            // With a finished page, Next starts either the rest of this sentence or the next one;
            // false means nothing is left.
            if (m_IsEnd)
            {
                if (Next())
                {
                    m_IsEnd = false;
                }
                else
                {
                    // After the last page the arrow is hidden, the callback runs once and
                    // m_IsComplete makes every later tap return early.
                    m_Arrow.gameObject.SetActive(false);
                    if (null != m_EndCallback) m_EndCallback();
                    m_IsComplete = true;
                }
            }
            else
            {
                // A tap mid-page only drops the delay, so the rest of the page appears in one step
                // of the coroutine.
                Skip();
            }

            // Plays for every accepted tap, the final one included.
            Audios.PlaySe(Audios.Se.OK);
        }

        public void SetAvatar(Game.Avatar.Avatar avatar)
        {
            m_Avatar = avatar;
        }

        public void Execute(string sentence, float waitTime, System.Action End)
        {
            Execute(new string[] { sentence }, waitTime, End);
        }

        public void Execute(string[] sentences, float waitTime = 0.1f, System.Action End = null)
        {
            // Stops an earlier reveal so two coroutines never write into m_Text at once.
            if (null != m_Coroutine)
            {
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }

            m_SentenceCnt = 0;
            m_Sentences = sentences;
            m_WaitTime = waitTime;
            m_TmpWaitTime = m_WaitTime;
            m_EndCallback = End;
            m_IsEnd = false;
            m_IsComplete = false;
            m_ArrowDelta = 0f;
            m_Arrow.color = Color.clear;
            m_Arrow.gameObject.SetActive(true);

            m_TextCount = 0;
            // Measured on each Execute from the Text's current rect, before any text is written.
            m_LineMax = LineMaxCount();

            // m_Sentences must hold at least one entry, since index 0 is read without a check.
            StartSentence(AnalyticsTag(m_Sentences[m_SentenceCnt]));
        }


        //--------------------------------------------------------
        // Private
        //--------------------------------------------------------

        /// <summary>
        /// 残りの文章、または次の文章を開始する
        /// </summary>
        /// <returns>開始した場合はtrue.</returns>
        bool Next()
        {
            // A resumed remainder was already processed by AnalyticsTag, so its queued tags and
            // m_TextCount are kept.
            string sentence = string.Empty;
            if (m_RemainingSentence.Length > 0)
            {
                sentence = m_RemainingSentence;
            }
            else
            {
                m_SentenceCnt++;
                if (m_SentenceCnt >= m_Sentences.Length)
                {
                    return false;
                }

                sentence = AnalyticsTag(m_Sentences[m_SentenceCnt]);
                // The new sentence's tags count from zero, so the visible-character count restarts
                // with it.
                m_TextCount = 0;
            }

            StartSentence(sentence);
            return true;
        }

        /// <summary>
        /// 文章中のアナリティクスタグを整理する
        /// </summary>
        /// <returns>アナリティクスタグを除去した文章.</returns>
        /// <param name="sentence">元の文章.</param>
        string AnalyticsTag(string sentence)
        {
            // A fresh queue per sentence drops any unused tags left from the previous one.
            m_Tags = new Queue<Tag>();

            // ニックネームの置換
            sentence = Regex.Replace(sentence, "<%you%>", GameManager.Instance.userData.userbase.name, RegexOptions.IgnoreCase);

            // タグを除いた文章
            string removetag = Regex.Replace(sentence, "[\r\n]", string.Empty);
            // Scans a copy with CR/LF removed so textcnt counts exactly what the reveal counts;
            // e.g. "ab<%motion_wave%>c" queues a Motion tag with txtcount 2 and param "wave".
            int textcnt = 0;
            while (removetag.Length > 0)
            {
                // A "<%" with no closing "%>", or a tag that is neither motion nor newline, falls
                // through and is counted one character at a time like plain text.
                if (removetag.IndexOf("<%") == 0)
                {
                    var tagend = removetag.IndexOf("%>");
                    if (tagend >= 0)
                    {
                        // アナリティクスタグ
                        var tagtxt = removetag.Substring(0, tagend + 2);
                        // モーション
                        if (Regex.Match(tagtxt, "motion_", RegexOptions.IgnoreCase).Success)
                        {
                            Tag tag = new Tag();
                            tag.type = TagType.Motion;
                            tag.txtcount = textcnt;
                            tag.param = tagtxt.Replace("<%motion_", string.Empty).Replace("%>", string.Empty);

                            m_Tags.Enqueue(tag);

                            removetag = removetag.Remove(0, tagtxt.Length);
                            continue;
                        }

                        // 改行
                        if (Regex.Match(tagtxt, "newline", RegexOptions.IgnoreCase).Success)
                        {
                            Tag tag = new Tag();
                            tag.type = TagType.Newline;
                            tag.txtcount = textcnt;

                            m_Tags.Enqueue(tag);

                            removetag = removetag.Remove(0, tagtxt.Length);
                            continue;
                        }
                    }
                }

                // 次の文字へ
                removetag = removetag.Remove(0, 1);
                textcnt++;
            }

            // モーションタグを除去する
            sentence = Regex.Replace(sentence, "<%motion_[^%>]*%>", string.Empty, RegexOptions.IgnoreCase);
            // 改行タグを除去する
            sentence = Regex.Replace(sentence, "<%newline%>", string.Empty, RegexOptions.IgnoreCase);

            // ハイフネーション
            m_Hyphenation.SetText(sentence);
            // ハイフネーション済み文章
            sentence = m_Hyphenation._Text.text;

            return sentence;
        }


        void StartSentence(string sentence)
        {
            // The handle is kept so Execute, Skip and OnDisable can tell whether a page is still
            // being revealed.
            m_Coroutine = StartCoroutine(SentenceCoroutine(sentence));
        }


        IEnumerator SentenceCoroutine(string sentence)
        {
            m_Text.text = string.Empty;

            m_RemainingSentence = sentence;

            // 先頭の改行の除去
            m_RemainingSentence = Regex.Replace(m_RemainingSentence, "^[\r\n]*", string.Empty);

            if (null != m_Avatar)
            {
                m_Avatar.Play(Game.Avatar.Avatar.AnimationTrack.Talk, "talk", true);
            }

            int lineCount = 0;
            while (m_RemainingSentence.Length > 0)
            {
                var c = m_RemainingSentence[0];
                // CR and LF are appended but skip the tag checks and do not advance m_TextCount.
                if (c != '\r' && c != '\n')
                {
                    // The motion check runs before the newline check, so a motion and a page break
                    // at the same position both take effect.
                    if (m_Tags.Count > 0)
                    {
                        Tag tag = m_Tags.Peek();

                        // モーション
                        if (tag.type == TagType.Motion && tag.txtcount == m_TextCount)
                        {
                            if (m_Avatar != null)
                            {
                                m_Avatar.skeletonAnimation.state.ClearTrack((int)Avatar.Avatar.AnimationTrack.StepTalk);
                                // Removing before adding keeps exactly one subscription however
                                // many motion tags fire.
                                m_Avatar.skeletonAnimation.state.Complete -= MotionComplete;
                                m_Avatar.skeletonAnimation.state.Complete += MotionComplete;
                                m_Avatar.Play(Game.Avatar.Avatar.AnimationTrack.Motion, tag.param, false);
                                m_Avatar.Add(Game.Avatar.Avatar.AnimationTrack.Motion, "stay", true);
                            }

                            // Dequeued even without an avatar, so later tags in the queue are
                            // still reached.
                            m_Tags.Dequeue();
                        }
                    }

                    if (m_Tags.Count > 0)
                    {
                        Tag tag = m_Tags.Peek();

                        // 改行
                        if (tag.type == TagType.Newline && tag.txtcount == m_TextCount)
                        {
                            m_Tags.Dequeue();
                            // Breaks before this character is appended and before m_TextCount
                            // advances, so the next page starts with it and the dequeued tag does
                            // not break again.
                            break;
                        }
                    }

                    m_TextCount++;
                }

                // テキスト
                m_Text.text += c;
                m_RemainingSentence = m_RemainingSentence.Remove(0, 1);

                // 行数
                if (c == '\n')
                {
                    lineCount++;
                    if (lineCount >= m_LineMax)
                    {
                        if (m_Tags.Count > 0)
                        {
                            Tag tag = m_Tags.Peek();
                            // A newline tag at the same position is dropped, since honouring it
                            // would make the next page end before showing anything.
                            if (tag.type == TagType.Newline && tag.txtcount == m_TextCount)
                            {
                                m_Tags.Dequeue();
                            }
                        }

                        break;
                    }
                }

                // The delay applies to each character, line breaks included; at 0 the loop
                // finishes without yielding.
                if (m_TmpWaitTime > 0f)
                {
                    yield return new WaitForSeconds(m_TmpWaitTime);
                }
            }

            yield return null;

            if (null != m_Avatar)
            {
                m_Avatar.skeletonAnimation.state.ClearTrack((int)Avatar.Avatar.AnimationTrack.StepTalk);
            }

            // Restores the normal delay for the next page; m_IsEnd lets Update show the arrow and
            // the next tap call Next.
            m_TmpWaitTime = m_WaitTime;
            m_Coroutine = null;
            m_IsEnd = true;
            m_ArrowDelta = 0f;
        }


        /// <summary>
        /// Reacts only to the end of the Motion track, detaches itself so it runs once per motion
        /// tag, and resumes talking only while a page is still being typed.
        /// </summary>
        void MotionComplete(TrackEntry entry)
        {
            if (entry.trackIndex == (int)Game.Avatar.Avatar.AnimationTrack.Motion)
            {
                m_Avatar.skeletonAnimation.state.Complete -= MotionComplete;
                if (!m_IsEnd)
                {
                    m_Avatar.Play(Game.Avatar.Avatar.AnimationTrack.Talk, "talk", true);
                }
            }
        }

        /// <summary>
        /// Has an effect only while a reveal coroutine is running.
        /// </summary>
        void Skip()
        {
            if (m_Coroutine != null)
            {
                m_TmpWaitTime = 0f;
            }
        }

        /// <summary>
        /// Appends one-character lines until the Text's preferred height reaches its rect height,
        /// so the count includes the line that first reaches it; e.g. 40 units per line in a
        /// 130-unit rect stops at 160 with 4.
        /// </summary>
        int LineMaxCount()
        {
            var cnt = 0;
            m_Text.text = string.Empty;
            while (m_Text.preferredHeight < m_Text.rectTransform.rect.height)
            {
                m_Text.text += "あ\r\n";
                cnt++;
            }
            m_Text.text = string.Empty;
            return cnt;
        }
    }
}
