// Stand-in for UnityEngine.AndroidJavaObject: a Java object; there is no Java here, so calls do nothing and answer default.
namespace UnityEngine
{
	/// <summary>
	/// Calls answer default(T), except that a call answering a Java object answers an inert one of this kind,
	/// so chains of calls (intent.Call, activity.Call) run through and do nothing.
	/// </summary>
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }

		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }

		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }

		static T Answer<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) { return (T)(object)new AndroidJavaObject(name); }
			return default(T);
		}
	}
}
