using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 編集の決定ボタンのコールバック.
	/// The decide button of the editor: a handler sets retcode false when the item can't be put where it stands.
	/// </summary>
	public delegate void onClickCallBack(GameObject button, ref bool retcode);
}
