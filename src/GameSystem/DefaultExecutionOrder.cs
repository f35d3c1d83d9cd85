using System;

namespace GameSystem
{
	/// <summary>
	/// スクリプトの実行順 (チュートリアルで指定されているだけ).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
	}
}
