/*
 * Gives Debug.Log-style static methods with empty bodies. Each one is marked Conditional on
 * LOG_ENABLE, so the calls and the evaluation of their arguments are removed at compile time
 * unless that symbol is defined. Even when it is defined, nothing is output.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// デバック用クラス
/// </summary>
class Debug
{
    #region Method

	[Conditional("LOG_ENABLE")]
    public static void Log( object msg , params object[] values )
    {
    }
	[Conditional("LOG_ENABLE")]
    public static void LogError( object msg , params object[] values )
    {
    }
	[Conditional("LOG_ENABLE")]
    public static void LogWarning( object msg , params object[] values )
    {
    }
	[Conditional("LOG_ENABLE")]
    public static void LogFormat( object msg , params object[] values )
    {
    }
	[Conditional("LOG_ENABLE")]
    public static void LogErrorFormat( object msg , params object[] values )
    {
    }
	[Conditional("LOG_ENABLE")]
    public static void LogWarningFormat( object msg , params object[] values )
    {
    }

    #endregion
}
