/*
 * Sends a CONCAT request as a post, with Sources and user.name from the context in the query, then
 * passes Success with the literal True to wh; no value from the response feeds that result.
 */
namespace AmazonS3Metadata
{
	internal class ConcatFilesHandler : ActionBase
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.CONCAT);
			string[] names = new string[2]
			{
			"Sources",
			"user.name"
			};
			string[] value = new string[2]
			{
				this.builder.GetSources(),
				this.builder.GetUser()
			};
			this.builder.AddQueryParams(names, value);
			HdfsHttpClient client = new HdfsHttpClient(context);
			client.i("", this.builder.GetUrl());
			client.G("post");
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
