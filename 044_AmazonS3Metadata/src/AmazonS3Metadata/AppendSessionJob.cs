/*
 * Sends one chunk of a file upload as an append at a fixed byte offset. The concurrent uploader
 * creates and queues one per chunk, so chunks may run in any order because each carries its own
 * position.
 */
namespace AmazonS3Metadata
{
	internal sealed class AppendSessionJob : IJob
	{
		private readonly int jobNumber;

		private readonly string url;

		private readonly long position;

		private readonly byte[] data;

		private readonly ConnectionSettings settings;
		public AppendSessionJob(int jobNumber, string url, byte[] data, long position, ConnectionSettings settings)
		{
			this.jobNumber = jobNumber;
			this.url = url;
			this.position = position;
			this.data = data;
			this.settings = settings;
		}
		public void Execute(JobScheduler scheduler)
		{
			new RestClient().SendWithBody(this.settings.GetProperties(), this.url + "?action=append&position=" + this.position + "&timeout=901", this.settings.GetRemoteValue("ADLGen2Account"), "PATCH", null, this.data);
		}
		public string GetName()
		{
			string result = "AzureDataLakeGen2AppendSessionJob-" + this.jobNumber;
			return result;
		}
	}
}
