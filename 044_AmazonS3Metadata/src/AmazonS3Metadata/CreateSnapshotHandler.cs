/*
 * Sends a CREATESNAPSHOT request as a put, with SnapshotName and user.name in the query; after the
 * call Handle makes no further use of the context, so nothing is passed to wh.
 */
namespace AmazonS3Metadata
{
	internal class CreateSnapshotHandler : ActionBase
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.CREATESNAPSHOT);
			string[] names = new string[2]
			{
			"SnapshotName",
			"user.name"
			};
			string[] value = new string[2]
			{
				this.builder.GetSnapshotName(),
				this.builder.GetUser()
			};
			this.builder.AddQueryParams(names, value);
			HdfsHttpClient client = new HdfsHttpClient(context);
			client.i("", this.builder.GetUrl());
			client.G("put");
		}

		public string GetTag()
		{
			string text = "";
			return text;
		}
	}
}
