// Stand-in for UnityEngine.MeshRenderer: the renderer of a mesh (a Spine skeleton's); only its sorting is used.
namespace UnityEngine
{
	public sealed class MeshRenderer : Renderer
	{
	}
}
