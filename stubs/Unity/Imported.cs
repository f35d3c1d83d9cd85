// Stand-in for namespaces that src/ only imports with `using` (TMPro, UniRx, LitJson, DarkTonic.MasterAudio): each holds one hidden class so that the namespace exists across assemblies.
namespace TMPro
{
	internal static class Namespace
	{
	}
}

namespace UniRx
{
	internal static class Namespace
	{
	}
}

namespace UniRx.Triggers
{
	internal static class Namespace
	{
	}
}

namespace LitJson
{
	internal static class Namespace
	{
	}
}

namespace DarkTonic.MasterAudio
{
	internal static class Namespace
	{
	}
}
