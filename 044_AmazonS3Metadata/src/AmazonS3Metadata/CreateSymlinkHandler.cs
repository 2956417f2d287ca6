/*
 * Sends a CREATESYMLINK request as a put, then passes Success with the literal True to wh without
 * reading the response.
 */
namespace AmazonS3Metadata
{
	internal class CreateSymlinkHandler : ActionBase
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.CREATESYMLINK);
			string[] names = new string[3]
			{
			"Destination",
			"CreateParent",
			"user.name"
			};
			string[] value = new string[3]
			{
				this.builder.GetDestination(),
				this.builder.GetCreateParent(),
				this.builder.GetUser()
			};
			// Values for Destination, CreateParent and user.name pass through AddQueryParam, which
			// leaves out any for which JJ holds; op is added ahead of them.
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
