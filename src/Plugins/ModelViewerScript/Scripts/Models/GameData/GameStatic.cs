/*
 * Editor-created Unity asset that holds the build's release mode, package identifiers and version
 * strings as data rather than code.
 */
using GameSystem.Pattern;
using UnityEngine;

namespace GameSystem
{
	[CreateAssetMenu(menuName = "GameStaticDatas/作成", fileName = "GameSystemStatic")]
	[System.Serializable]
	public class GameSystemStatic : ScriptableObject
	{
		/// <summary>
		/// Picks the server hosts and the R, B or D version-text suffix; any mode other than
		/// release or beta counts as alpha.
		/// </summary>
		[SerializeField] public eReleaseMode m_EditVersion;
		[SerializeField] public string m_DevelopPackageName = "jp.velreza.hoshitomodevel";
		[SerializeField] public string m_ReleasePackageName = "jp.cysavio.hoshitomo";
		[SerializeField] string gameVersion = "100";
		public string GameVersion { get { return gameVersion; } set { gameVersion = value; } }
		[SerializeField] string appVersion = "1.00";
		public string AppliVersion { get { return appVersion; } set { appVersion = value; } }
	}
}
