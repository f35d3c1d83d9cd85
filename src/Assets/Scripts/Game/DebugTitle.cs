/*
 * Runs a debug launcher scene. Awake instantiates the GameManager prefab from Resources before
 * Start reads GameManager.Instance to show the build time and version. Buttons load other scenes,
 * wipe local user data, flip the debug window flag, open the store, or log in with a typed user
 * ID. That login sends debuglogin, stores the session key, fetches user data and writes it into a
 * new SaveData before loading Title. The canvas is hidden while a request is pending and shown
 * again on any failure.
 */
using System.Net;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

using Game.Network;
using GameSystem;
using GameSystem.Debugger;
using GameSystem.Pattern;
using Game.Asset;

namespace Game
{
    public class DebugTitle : MonoBehaviour
    {

        [SerializeField]
        Canvas m_Canvas;
        [SerializeField]
        Text m_BuildInfo;
        [SerializeField]
        InputField m_UserID;
        [SerializeField]
        Text m_Version;
        [SerializeField]
        Text m_DebugOnOffText;

        // Use this for initialization
        void Awake()
        {
            Instantiate(Resources.Load("Prefab/GameManager"));
        }

        void Start()
        {
            m_BuildInfo.text = BuildtimeInfo.DateTimeString();
            var gameManager = GameManager.Instance;
            m_Version.text = gameManager.GetVersionText();
        }

        public void OnStartClicked()
        {
            SceneManager.LoadScene("Title");
        }

        public void OnSnsClicked()
        {
            SceneManager.LoadScene("DebugPushControl");
        }

        public void OnWebClicked()
        {
            SceneManager.LoadScene("WebViewTest");
        }

        public void OnUserResetClicked()
        {
            // Removes every file and subdirectory under persistentDataPath while keeping the
            // folder itself, then resets the "Doui" preference to 0 and saves it.
            DeleteDirectory(Application.persistentDataPath, false);
            PlayerPrefs.SetInt("Doui", 0);
            PlayerPrefs.Save();
        }


        public void OnUserIdLoginClicked()
        {
            // An empty ID sends nothing.
            if (string.IsNullOrEmpty(m_UserID.text)) return;

            var form = new WWWForm();

            form.AddField("user_id", m_UserID.text);

            Apis.WebRequest<LoginStatus>("login/debuglogin.json",
                form,
                (LoginStatus indata) =>
                {
                    if (null != indata && indata.status == (int)ErrorCode.Code.Success)
                    {
                        // The session key is stored on Apis before GetUserData is called.
                        Apis.sessionKey = indata.data.session_key;

                        GetUserData();
                    }
                    else
                    {
                        m_Canvas.gameObject.SetActive(true);
                    }
                }, false);

            // Hidden right after sending; the callbacks show it again on failure or leave the
            // scene on success.
            m_Canvas.gameObject.SetActive(false);
        }

        private void GetUserData()
        {
            GameManager.Instance.RequestUserData(
                (UserData indata) =>
                {
                    if (null != indata && indata.status == (int)ErrorCode.Code.Success)
                    {
                        var gamemanager = GameManager.Instance;
                        // A new SaveData replaces the existing one, with Regular_uuid set equal to
                        // uuid, and is written before Title loads.
                        gamemanager.saveData = new SaveData();
                        gamemanager.saveData.uuid = indata.userbase.uuid;
                        gamemanager.saveData.Regular_uuid = gamemanager.saveData.uuid;
                        gamemanager.saveData.user_id = indata.userbase.user_id;
                        gamemanager.WriteSaveData();

                        SceneManager.LoadScene("Title");
                    }
                    else
                    {
                        m_Canvas.gameObject.SetActive(true);
                    }
                });
        }

        //デバッグ用
        private void DeleteDirectory(string targetDirectoryPath, bool deleteSelf)
        {
            //指定したディレクトリがなければ何もしない
            if (!System.IO.Directory.Exists(targetDirectoryPath))
            {
                // A missing folder is not an error; nothing is deleted.
                return;
            }

            //ディレクトリ以外の全ファイルのパスを取得
            string[] filePaths = System.IO.Directory.GetFiles(targetDirectoryPath);

            //それぞれのファイルを削除
            foreach (string filePath in filePaths)
            {
                // Clearing attributes first lets read-only files be deleted, since File.Delete
                // refuses them.
                System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Normal);
                System.IO.File.Delete(filePath);
            }

            //再帰を使って、ディレクトリを順次削除
            string[] directoryPaths = System.IO.Directory.GetDirectories(targetDirectoryPath);
            // Subfolders are handled with deleteSelf true so each is removed once emptied; only
            // the top call keeps its folder.
            foreach (string directoryPath in directoryPaths)
            {
                //再帰を使って、ディレクトリを順次削除
                DeleteDirectory(directoryPath, true);
            }

            //メインで指定されたディレクトリを削除
            if (deleteSelf)
            {
                // The non-recursive Delete works here because every file and subfolder inside was
                // removed above.
                System.IO.Directory.Delete(targetDirectoryPath, false);
            }
        }

        public void OnClickStoreTest()
        {
            UniStoreOpener.OpenStore();
        }

        public void OnClickDebugOnOff()
        {
            // Resets "Doui" like OnUserResetClicked, then flips the static debug flag and updates
            // the label.
            PlayerPrefs.SetInt ( "Doui" ,0 );
            PlayerPrefs.Save ();


            DebugWindow.m_DebugOnOff = !DebugWindow.m_DebugOnOff;
            if(DebugWindow.m_DebugOnOff)
            {
               m_DebugOnOffText.text = "Debug On";
            }
            else
            {
                m_DebugOnOffText.text = "Debug Off";
            }
        }


    }
}
