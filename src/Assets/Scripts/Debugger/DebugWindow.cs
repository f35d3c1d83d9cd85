/*
 * Runs a debug console that stays alive across scenes. Unity log messages reach a newest-first
 * master list through Application.logMessageReceived. Update rebuilds a filtered copy whenever a
 * flag is set, and the ListScrollRect reads its rows from that copy through the IContentFiller
 * methods. Typed commands are split into key/value pairs and posted to a debug web API, with a
 * history list and a preset list for recall. A swipe sequence tracked through EasyTouch events
 * shows the top debug button and uploads the whole log to another web endpoint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Network;
using GameSystem.Pattern;
using HedgehogTeam.EasyTouch;

namespace GameSystem.Debugger
{
    using Text = UnityEngine.UI.Text;
    /// <summary>
    /// デバックウインドウ
    /// </summary>
    public class DebugWindow : SingletonMonoBehaviour<DebugWindow> , IContentFiller
    {
        #region SerializeField

        [SerializeField]
        private Text logItem;

        [SerializeField]
        private ListScrollRect listScroll;

        [SerializeField]
        private InputField commandInputField;

        [SerializeField]
        private List<string> commandPresetList;

        [SerializeField]
        private Text m_SW;

        [SerializeField]
        private Text m_SH;

        [SerializeField]
        private Text m_FW;

        [SerializeField]
        private Text m_FH;

        [SerializeField]
        private Text m_Index;

        [SerializeField]
        private InputField				m_Fillter;

        [SerializeField]
        private GameObject				m_DebugTopButton;

        [SerializeField]
        private GameSystemStatic m_setting;

        #endregion

        #region Field

        /// <summary>
        /// ログリスト
        /// </summary>
        private List<string> loglist = new List<string>();

        /// <summary>
        /// オリジナルログリスト
        /// </summary>
        private List<string> logoriglist = new List<string>();

        /// <summary>
        /// 最大ログ件数
        /// </summary>
        private static int maxLineSize = 2000;

        /// <summary>
        /// カラー書式
        /// </summary>
        private static string colorFormat = "<color={0}>{1}</color>";

        /// <summary>
        /// ログ更新フラグ
        /// </summary>
        private bool logupdate;

        /// <summary>
        /// ログカウント
        /// </summary>
        private int m_logcount;

        /// <summary>
        /// フィルター管理
        /// </summary>
        bool			m_filterflag;


        /// <summary>
        /// プリセットカウント
        /// </summary>
        private int presetCound;

        /// <summary>
        /// ヒスタリー
        /// </summary>
        private int historyCound;

        /// <summary>
        /// コマンドヒストリー
        /// </summary>
        private List<string> commandHistory = new List<string>();

        /// <summary>
        /// デバック起動ボタンを押した時に呼ばれるコールバック
        /// </summary>
        public System.Action		m_OpenButtonCallBack;

        /// <summary>
        /// デバック終了ボタンを押した時に呼ばれるコールバック
        /// </summary>
        public System.Action		m_CloseButtonCallBack;


        /// <summary>
        /// Static switch that Update reads every frame. Once it is true, the top debug button is
        /// activated. It is never used to hide the button.
        /// </summary>
        public static bool			m_DebugOnOff;

        /// <summary>
        /// デバックスワイプ開始フラグ
        /// </summary>
        private bool				m_DebugSwipe;

        /// <summary>
        /// デバックスワイプオンフラグ
        /// </summary>
        private bool				m_DebugSwipeOn;

        /// <summary>
        /// 最新のコマンドインデックス
        /// </summary>
        private int					m_latestComIndex;

        /// <summary>
        /// 起動コマンドのリストを提供する
        /// </summary>
        private EasyTouch.SwipeDirection[]		m_commandlist = new EasyTouch.SwipeDirection[]{EasyTouch.SwipeDirection.Down,EasyTouch.SwipeDirection.Up,EasyTouch.SwipeDirection.Right,EasyTouch.SwipeDirection.Left};

        #endregion

        #region MonoBehaviour

        void Awake()
        {
            // Keeps this window, and the logs collected so far, alive across scene loads.
            DontDestroyOnLoad(this);
            // Capacity only preallocates memory. The real limit is maxLineSize, which OnLogAdded
            // enforces.
            loglist.Capacity = 1000;
            logoriglist.Capacity = 1000;

            // These values are written only here, so later changes to resolution or orientation
            // are not shown.
            m_SW.text = Screen.width.ToString();
            m_SH.text = Screen.height.ToString();
            m_FW.text = Screen.safeArea.width.ToString();
            m_FH.text = Screen.safeArea.height.ToString();

            // The button stays hidden until m_DebugOnOff becomes true or the swipe sequence is
            // completed.
            m_DebugTopButton.SetActive(false);
            EasyTouch.On_SwipeStart += OnSwipeStart;
            EasyTouch.On_SwipeEnd += OnSwipeEnd;
            // Unity passes the message, then the stack trace, then the type. The lambda reorders
            // them for OnLogAdded and drops the stack trace.
            Application.logMessageReceived += (log, stackTrace, logType) => OnLogAdded(logType, log);
        }

        void OnDestroy()
        {
        }

        void Update()
        {
            //WebAPIの起動状態が変更したらONに変更する
            if (!m_DebugTopButton.activeSelf && m_DebugOnOff )
            {
                m_DebugTopButton.SetActive( true );
            }

            // Because of the flag, the list is rebuilt at most once per frame, however many logs
            // arrived since the last frame.
            if ( logupdate )
            {
                loglist.Clear();

                m_filterflag = false;
                //
                //	こいつでフィルタをかけます。
                //
                if (!string.IsNullOrEmpty(m_Fillter.text))
                {
                    m_filterflag = true;
                }
                foreach( var wrk in logoriglist)
                {
                    bool	write = false;
                    if (m_filterflag)
                    {
                        if ( wrk.Contains(m_Fillter.text))
                        {
                            write = true;
                        }
                    }
                    else
                    {
                        write = true;
                    }

                    if ( write )
                    {
                        loglist.Add(wrk);
                    }
                }
                // The list reads its rows through GetItemCount and GetListItem, so it is refreshed
                // only after loglist is complete.
                listScroll.RefreshContent();
                logupdate = false;
            }
        }


        /// <summary>
        /// スクロールを更新してビューを移動する
        /// </summary>
        public void ResetScrollPosition()
        {
            // A normalized position of 1 is the top of the scroll view. Since the list is newest
            // first, this shows the latest logs.
            listScroll.verticalNormalizedPosition = 1.0f;
        }


        /// <summary>
        /// Inserting at index 0 keeps the newest entry first. Each entry is wrapped in a rich-text
        /// color tag with a three-character level prefix, and Error, Assert and Exception share the
        /// red [Err] style.
        /// </summary>
        private void OnLogAdded(LogType logType, string log)
        {
            switch (logType)
            {
                case LogType.Log:
                    logoriglist.Insert(0,string.Format(colorFormat, "white" , "[   ]" + log));
                    break;

                case LogType.Warning:
                    logoriglist.Insert(0, string.Format(colorFormat, "yellow", "[War]" + log)); 
                    break;

                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    logoriglist.Insert(0, string.Format(colorFormat, "red", "[Err]" + log));
                    break;

                default:
                    logoriglist.Insert(0, log);
                    break;
            }

            // Example: after an insert brings the count to 2001, this calls RemoveRange(1999, 1),
            // which leaves 2000 entries.
            if (logoriglist.Count > maxLineSize)
            {
                logoriglist.RemoveRange(maxLineSize-1 , logoriglist.Count - maxLineSize );
                logupdate = true;
            }

            logupdate = true;
        }

        /// <summary>
        /// Forces a rebuild. Editing the filter text alone does not set logupdate, so a new filter
        /// is applied only after this call or the next log.
        /// </summary>
        public void OnClickLogUpdate()
        {
            logupdate = true;
        }

        /// <summary>
        /// 送信クリック処理
        /// </summary>
        public void OnSendClicked()
        {
            // Resets both recall positions, so the next Prev shows the newest command and the next
            // Preset starts from the first entry.
            historyCound = 0;
            presetCound = 0;

            // The "command" prefix becomes the first key, and the first typed word becomes its
            // value. Example: "add gold 100" is sent as the fields command=add and gold=100.
            SendCommand("command " + commandInputField.text);

            // History is stored newest first, and empty input is recorded too.
            commandHistory.Insert(0 , commandInputField.text );
            commandInputField.text = string.Empty;
        }

        /// <summary>
        /// コマンドを送信する
        /// </summary>
        private void SendCommand(string commandString)
        {
            // Splitting on single spaces leaves empty tokens where spaces repeat, and the loop
            // skips those. Tokens are then taken in pairs, and a trailing key with no value is
            // dropped.
            var list = commandString.Split(' ');

            WWWForm form = new WWWForm();
            string key = null;
            string val = null;
            foreach (var s in list)
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(key))
                {
                    key = s;
                }
                else if (string.IsNullOrEmpty(val))
                {
                    val = s;
                    form.AddField(key, val);
                    key = null;
                    val = null;
                }
            }

            // The response callback is empty, so the result of the command is ignored.
            Apis.WebRequest<ErrorCode>("debug/command.json", form, (ErrorCode data) =>
            {

            }
            , true, true);
        }

        /// <summary>
        /// Moves from the newest command to the oldest and then stays on the oldest. Example with
        /// three entries: successive clicks show indexes 0, 1, 2, 2.
        /// </summary>
        public void OnPrevClicked()
        {
            if ( commandHistory.Count <= 0 )
                return;

            commandInputField.text = commandHistory[historyCound];
            historyCound++;
            if (commandHistory.Count == historyCound)
            {
                historyCound = commandHistory.Count - 1;
            }

        }

        /// <summary>
        /// プリセットクリックされた時
        /// </summary>
        public void OnPresetClicked()
        {
            historyCound = 0;

            // Presets cycle and wrap around. Example with two presets: clicks show indexes 0, 1,
            // 0.
            commandInputField.text = commandPresetList[presetCound];
            presetCound++;
            if (commandPresetList.Count == presetCound)
            {
                presetCound = 0;
            }
            
        }

        #region IContentFiller

        /// <summary>
        /// When obj is null, a new row is cloned from the logItem template. Otherwise the Text on
        /// the given object is reused. index must be below GetItemCount.
        /// </summary>
        public GameObject GetListItem(int index, int itemType, GameObject obj)
        {
            var logtext = loglist[index];

            Text used = null;
            if (obj == null)
            {
                used = GameObject.Instantiate(logItem);
            }
            else
            {
                used = obj.GetComponent<Text>();
            }

            used.text = logtext;
            return used.gameObject;
        }

        public int GetItemCount()
        {
            return loglist.Count;
        }


        /// <summary>
        /// Every row uses the same single item type, 0.
        /// </summary>
        public int GetItemType(int index)
        {
            return 0;
        }

        #endregion

        /// <summary>
        ///	デバック設定を変更したい場合
        /// </summary>
        public void		OnClickDebugSW(bool flag)
        {
            if ( flag && m_OpenButtonCallBack != null)
            {
                m_OpenButtonCallBack();
            }
            else if (!flag  && m_CloseButtonCallBack != null)
            {
                m_CloseButtonCallBack();
            }
            if (!flag && m_DebugSwipeOn)
            {
                m_DebugSwipeOn = false;
                m_DebugTopButton.SetActive( false );
            }
        }
        /// <summary>
        /// ヘッダーの右上に位置を表示する
        /// </summary>
        /// <param name="value"></param>
        public void		SetIndex( string value )
        {
            m_Index.text = value;
        }

        #endregion
        #region for ver check

        /// <summary>
        /// スワイプが開始された時
        /// スワイプを開始する
        /// </summary>
        /// <param name="gesture"></param>
        private void		OnSwipeStart(Gesture gesture)
        {
            // OnSwipeEnd counts a swipe only after this start flag has been set.
            m_DebugSwipe = true;
        }

        /// <summary>
        /// スワイプが終了した時。
        /// 
        /// </summary>
        /// <param name="gesture"></param>
        private void		OnSwipeEnd(Gesture gesture)
        {
            // m_latestComIndex moves forward only when a swipe matches the next expected
            // direction, and a wrong swipe does not reset progress. Example: Down, Left, Up,
            // Right, Left still completes Down, Up, Right, Left. While unlocked, swipes are
            // ignored.
            if (m_DebugSwipe)
            {
                if (!m_DebugSwipeOn)
                {
                    if ( m_commandlist[m_latestComIndex] == gesture.swipe)
                    {
                        m_latestComIndex ++;
                        if (m_commandlist.Length == m_latestComIndex)
                        {
                            // Once the full sequence is matched, the button is shown, progress
                            // returns to 0 and the log is uploaded.
                            m_DebugSwipeOn = true;
                            m_DebugTopButton.SetActive( true );
                            m_latestComIndex = 0;
                            LogOutWeb();
                        }
                    }
                }
            }
            else
            {

            }
            m_DebugSwipe = false;
        }
        /// <summary>
        /// ログをウェブに送信する
        /// </summary>
        void LogOutWeb()
        {

            // Builds the payload by string concatenation. Each entry keeps its color tag and is
            // quoted and followed by a comma, the last one included. Example: entries a and b give
            // { log : ["a","b",] }.
            string	logdata = "{ log : [";

            for(int i = 0; i < logoriglist.Count; i++)
            {
                logdata += "\""+ logoriglist[i] +"\",";
            }
            logdata += "] }";

            WWWForm form = new WWWForm();
            form.AddField("gamedata" , logdata);

            Game.Network.Apis.WebRequest<ErrorCode>("gamedata/setdata.json", form, (ErrorCode indata) => 
            {
                // When a non-null response arrives and the setting's edit version is not
                // UserDebug, the button is hidden and the unlock is reset. In that case the button
                // stays visible only until the upload completes.
                if (indata != null)
                {
                    //バージョンアッフした場合に非表示にする受信時点。

                    if ((int)m_setting.m_EditVersion != (int)eSettingEditVersion.UserDebug)
                    {
                        m_DebugSwipeOn = false;
                        m_DebugTopButton.SetActive( false );
                    }
                }
                else
                {
                    //受信したデータがおかしかった時
                }
            }
            , true, false);

        }
        #endregion
    }
}
