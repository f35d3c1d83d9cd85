// Stand-in for UnityEngine.ISerializationCallbackReceiver: what a serialized class implements to be told before it is written and after it is read.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
