// Stand-in for the SocialWorker sharing plugin (SWorker): no app can share here, so a share's result would be NotAvailable.
namespace SWorker
{
	public enum SocialWorkerResult
	{
		Success = 0,
		NotAvailable = 1,
		Error = 2,
	}
}
