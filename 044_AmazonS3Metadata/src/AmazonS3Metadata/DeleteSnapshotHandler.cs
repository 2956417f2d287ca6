/*
 * Sends a DELETESNAPSHOT request with the delete verb and passes Success with the literal True to
 * wh whatever the response.
 */
namespace AmazonS3Metadata
{
	internal class DeleteSnapshotHandler : ActionBase
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.DELETESNAPSHOT);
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
			// The query lists op first, then SnapshotName and user.name in the order of the names
			// array.
			this.builder.AddQueryParams(names, value);
			HdfsHttpClient client = new HdfsHttpClient(context);
			client.i("", this.builder.GetUrl());
			client.G("delete");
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
