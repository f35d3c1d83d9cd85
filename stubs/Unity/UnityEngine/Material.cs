// Stand-in for UnityEngine.Material: what a renderer draws with; nothing is drawn, so it holds only its name.
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Shader shader) { }
	}
}
