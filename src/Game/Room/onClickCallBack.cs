using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 編集の決定ボタンのコールバック.
	/// 置けない場所ならretcodeをfalseにする.
	/// </summary>
	public delegate void onClickCallBack(GameObject button, ref bool retcode);
}
