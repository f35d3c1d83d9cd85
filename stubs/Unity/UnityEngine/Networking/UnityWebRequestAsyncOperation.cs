// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: what SendWebRequest returns, for a coroutine to yield.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; }

		/// <summary>Waits for the request (from the frame after it was sent), then completes.</summary>
		internal override void Settle() { webRequest.Settle(); }
	}
}
