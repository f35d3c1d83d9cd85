using System;

namespace GameSystem
{
	/// <summary>
	/// スクリプトの実行順 (named by the tutorial's pages; nothing reads it).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
	}
}
