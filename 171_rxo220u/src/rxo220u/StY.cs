/*
 * One append job for the parallel Gen2 upload. It holds a chunk and its byte offset and, when the
 * queue runs it, sends a PATCH action=append at that offset, so chunks may land in any order
 * before the flush. NQ names the job by its index.
 */
namespace rxo220u
{
	internal sealed class StY : JJc
	{
		private readonly int index;
		private readonly string url;
		private readonly long position;
		private readonly byte[] data;
		private readonly Seh connection;

		public StY(int jobIndex, string fileUrl, byte[] chunk, long offset, Seh settings)
		{
			this.index = jobIndex;
			this.url = fileUrl;
			this.position = offset;
			this.data = chunk;
			this.connection = settings;
		}

		public void aa(JcY queue)
		{
			new SMG().E(this.connection.j(), this.url + "?action=append&position=" + this.position + "&timeout=901", this.connection.w("ADLGen2Account"), "PATCH", null, this.data);
		}

		public string NQ()
		{
			return "AzureDataLakeGen2AppendSessionJob-" + this.index;
		}
	}
}
