/*
 * Renames a path through a RENAME request whose query holds Destination and user.name. Handle puts
 * the URL and the put verb into a property bag and passes the client, the bag and this object to
 * Xr. OnResponse, the IListCallback method, passes the reply's boolean field, read through kl, to
 * wh as Success, using the context that Handle stored before calling Xr.
 */
using System;

namespace AmazonS3Metadata
{
	internal class RenameHandler : ActionBase, IListCallback
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		private IActionContext context;

		public void Handle(IActionContext actionContext)
		{
			this.builder.Initialize(actionContext, OperationNames.fT.RENAME);
			string[] names = new string[2]
			{
			"Destination",
			"user.name"
			};
			string[] value = new string[2]
			{
				this.builder.GetDestination(),
				this.builder.GetUser()
			};
			this.builder.AddQueryParams(names, value);
			this.context = actionContext;
			IPropertyBag properties = actionContext.OX();
			ResponseDecoder.Jy(actionContext.OA(), properties, true);
			HdfsHttpClient client = new HdfsHttpClient(actionContext, true);
			properties.LJ("url", this.builder.GetUrl());
			properties.LJ("requesttype", "put");
			this.context.Xr(client, properties, this);
		}

		public string GetTag()
		{
			string text = "";
			return text;
		}

		public void OnResponse(IPropertyBag response)
		{
			bool success = ResponseDecoder.kl(response.pz("boolean"), false);
			this.context.OF().OX(new KeyDictionary());
			this.context.wh("Success", String.Concat(success));
			this.context.Ob();
		}
	}
}
