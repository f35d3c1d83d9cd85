// Stand-in for UnityEngine.AndroidJavaClass: a Java class for static calls; there is no Java here, see AndroidJavaObject.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
