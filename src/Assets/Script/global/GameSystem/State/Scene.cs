/*
 * Drives scene changes from an Arbor state machine. Each state that carries a Scene behaviour
 * loads its Unity scene when the state begins, through the SceneLoad coroutine, and records the
 * loaded scene so it can be unloaded later. GotoNext picks a linked state and stamps it with the
 * scene to return to. GotoBack copies that earlier scene's param entries back into the
 * DontDestroyClass parameter table and transitions to it. The caller of a transition sets the
 * isLoad and isBack flags on the target, and SceneLoad reads them once when that state begins,
 * resetting isBack afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Arbor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.State
{
	public sealed class Scene : StateBehaviour
	{
        public delegate void StateDelegate();

        /// <summary>
        /// Key under which SceneLoad stores this behaviour in the parameter table.
        /// </summary>
        public const string STATE_BEHAVIOUR = "StateBehaviour";

        [SerializeField]
        string	m_SceneName;

        [SerializeField]
        internal LoadSceneMode	m_Mode;

        [SerializeField]
        StateLink[] m_NextStates;

        /// <summary>
        /// 実行中のステート用のパラメータ
        /// </summary>
        public Dictionary<string, object> param       { get; private set; }
        public Scene                      oldScene    { get; set; }
        public bool                       isLoad { get; set; }
        public bool                       isBack { get; set; }

        /// <summary>
        /// 実行中のステートのシーンビヘイビア
        /// </summary>
        public SceneBehaviour             sceneBehaviour { get; set; }

        /// <summary>
        /// Keeps its default value, with isLoaded false, until SceneLoaded records the first scene
        /// loaded after SceneLoad subscribes.
        /// </summary>
        UnityEngine.SceneManagement.Scene m_LoadedScene;

        public StateDelegate              onStateBack;
        public StateDelegate              onStateBegin;
        public StateDelegate              onStateEnd;

        public string sceneName  { get { return m_SceneName;  } }
        public LoadSceneMode mode        { get { return m_Mode;       } }
        public StateLink[] nextStates { get { return m_NextStates; } }

        /// <summary>
        /// Unloads this behaviour's scene if it is still loaded when the component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (m_LoadedScene.isLoaded)
            {
                SceneManager.UnloadSceneAsync(m_LoadedScene);
            }
        }

        public override void OnStateAwake()
        {
        }

        public override void OnStateBegin()
        {
            // Copies the parameter table before SceneLoad runs. StartCoroutine runs the coroutine
            // up to its first yield right away, so the STATE_BEHAVIOUR entry that SceneLoad adds
            // is not in this copy unless it was already there.
            param = new Dictionary<string, object>(DontDestroyClass.ParamTable(this));
            StartCoroutine(SceneLoad());
        }

        public override void OnStateEnd()
        {
            if (onStateEnd != null) { onStateEnd(); }
        }

        void SceneLoaded(UnityEngine.SceneManagement.Scene scene,UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
        {
            m_LoadedScene = scene;
            // The handler unsubscribes itself, so only the first scene loaded after subscription
            // is recorded.
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        IEnumerator SceneLoad()
        {
            // キー名が被るとやっかいなことになるので予約しとく
            DontDestroyClass.ParamTable(this, STATE_BEHAVIOUR, this);
            // Loads only when there is no earlier scene or a transition asked for a load, and only
            // if this scene is not already loaded. A GotoBack from an Additive scene sets isLoad
            // false, so the earlier scene, which is still loaded, is reused.
            if (((oldScene == null) || isLoad) && (m_LoadedScene.isLoaded == false))
            {
                GameSystem.UI.Loading.StartLoading();
                SceneManager.sceneLoaded += SceneLoaded;
                if (Main.Instance != null)
                {
                    // Buttons are locked only around the LoadScene call itself.
                    Main.Instance.LockBottons();
                    SceneManager.LoadScene(m_SceneName, m_Mode);
                    Main.Instance.UnLockBottons();
                }
                else
                {
                    SceneManager.LoadScene(m_SceneName, m_Mode);
                }

                // Waits one frame so that LoadScene has finished before the loading display is
                // hidden.
                yield return null;
                GameSystem.UI.Loading.EndLoading();
            }
            else
            {
                DontDestroyClass.ParamTable(this).Clear();
            }

            // onStateBack fires only on a return set up by GotoBack, and it fires before
            // onStateBegin.
            if ((onStateBack != null) && isBack)
            { onStateBack(); }

            if (onStateBegin != null) { onStateBegin(); }

            // Clears the back flag, so a later begin of this state counts as a forward entry
            // unless GotoBack sets the flag again.
            isBack = false;
        }

        /// <summary>
        /// Transitions to the first linked state whose Scene behaviour has the given scene name.
        /// Links with stateID 0 and states without a Scene are skipped, and nothing happens if no
        /// link matches. With backEarlir true, the target inherits this scene's oldScene, so going
        /// back from it skips the current scene. Otherwise the current state's Scene becomes its
        /// return point.
        /// </summary>
        public void GotoNext(string sceneName, bool backEarlir)
        {
            var link = m_NextStates.FirstOrDefault((s) =>
            {
                if (s.stateID == 0) { return false; }
                var state = stateMachine.GetStateFromID(s.stateID);
                var scene = state.GetBehaviour<Scene>();

                if (scene == null) { return false; }

                if (scene.sceneName.Equals(sceneName)) { return true; }
                return false;
            });

            if (link != null)
            {
                var scene = stateMachine.GetStateFromID(link.stateID).GetBehaviour<Scene>();

                if (backEarlir)
                {
                    scene.oldScene = oldScene;
                }
                else
                {
                    var oldScene = stateMachine.currentState.GetBehaviour<Scene>();
                    scene.oldScene = oldScene;
                }

                scene.isLoad = true;
                scene.isBack = false;
                stateMachine.Transition(link);
                return;
            }
        }

        /// <summary>
        /// Works like the name-based overload but picks the link by position. An index outside
        /// m_NextStates throws, and a target state without a Scene is ignored.
        /// </summary>
        public void GotoNext(int index, bool backEarlir = false)
        {
            var n = m_NextStates[index];
            var scene = stateMachine.GetStateFromID(n.stateID).GetBehaviour<Scene>();
            if (null != scene)
            {
                if (backEarlir)
                {
                    scene.oldScene = oldScene;
                }
                else
                {
                    var oldScene = stateMachine.currentState.GetBehaviour<Scene>();
                    scene.oldScene = oldScene;
                }

				scene.isLoad = true;
                scene.isBack = false;
                stateMachine.Transition(n);
                return;
            }
        }

        /// <summary>
        /// Returns to oldScene after copying its saved param entries into the table, and does
        /// nothing when oldScene is null. A Single-mode scene replaced the earlier one, so the
        /// earlier one must load again. An Additive scene left it loaded, so this scene's own scene
        /// is unloaded after the transition instead.
        /// </summary>
        public void GotoBack()
        {
            if (null != oldScene)
            {
                foreach(var kv in oldScene.param)
                {
                    DontDestroyClass.ParamTable(this, kv.Key, kv.Value);
                }
				oldScene.isLoad = (m_Mode == LoadSceneMode.Single);
                oldScene.isBack = true;
				stateMachine.Transition(oldScene.state);
                if (m_Mode == LoadSceneMode.Additive)
                {
                    SceneManager.UnloadSceneAsync(m_LoadedScene);
                }
                return;
            }
        }
	}

    /// <summary>
    /// Calls OnStateEnd when the component is destroyed, so end-of-state logic also runs on
    /// teardown.
    /// </summary>
    public class StateBehaviourEx : StateBehaviour
    {
        public void OnDestroy()
        {
            OnStateEnd();
        }
    }
}
