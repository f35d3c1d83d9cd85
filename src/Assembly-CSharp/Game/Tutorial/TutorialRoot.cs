using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameSystem;
using Game.Asset;
using Game.App;

namespace Game
{
	/// <summary>
	/// チュートリアルのルート
	/// </summary>
	public class TutorialRoot : SceneBehaviour
	{
	}
}
