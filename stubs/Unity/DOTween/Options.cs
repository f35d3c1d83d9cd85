// Stand-in for DOTween's getter/setter delegates and plug-in option types: the names src declares its tweens with.
namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
	/// <summary>The options of a Vector2 or Vector3 tween; the stand-in keeps none.</summary>
	public struct VectorOptions
	{
	}

	/// <summary>The options of a float tween; the stand-in keeps none.</summary>
	public struct FloatOptions
	{
	}

	/// <summary>The options of a Color tween; the stand-in keeps none.</summary>
	public struct ColorOptions
	{
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	/// <summary>Only so that the namespace exists for src's `using` line; no path tweens run.</summary>
	internal sealed class PathPlaceholder
	{
	}
}
