/*
 * Sends a RENAMESNAPSHOT request as a put and passes Success with the literal True to wh without
 * reading the response.
 */
namespace AmazonS3Metadata
{
	internal class RenameSnapshotHandler : ActionBase
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.RENAMESNAPSHOT);
			string[] names = new string[3]
			{
			"SnapshotName",
			"OldSnapshotName",
			"user.name"
			};
			string[] value = new string[3]
			{
				this.builder.GetSnapshotName(),
				this.builder.GetOldSnapshotName(),
				this.builder.GetUser()
			};
			// op comes first, then SnapshotName, OldSnapshotName and user.name, matched to the
			// values by index.
			this.builder.AddQueryParams(names, value);
			HdfsHttpClient client = new HdfsHttpClient(context);
			client.i("", this.builder.GetUrl());
			client.G("put");
			context.OF().OA("*");
			context.wh("Success", "True");
			context.Ob();
		}

		public string GetTag()
		{
			string text = "";
			return text;
		}
	}
}
