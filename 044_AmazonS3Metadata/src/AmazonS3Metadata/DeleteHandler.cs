/*
 * Deletes a path through a DELETE request whose query holds Recursive and user.name. Handle puts
 * the URL and the delete verb into a property bag and passes the client, the bag and this object
 * to Xr. OnResponse, the IListCallback method, passes the reply's boolean field, read through kl,
 * to wh as Success, using the context that Handle stored before calling Xr.
 */
using System;

namespace AmazonS3Metadata
{
	internal class DeleteHandler : ActionBase, IListCallback
	{
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();
		private IActionContext context;

		public void Handle(IActionContext actionContext)
		{
			this.builder.Initialize(actionContext, OperationNames.fT.DELETE);
			string[] names = new string[2]
			{
			"Recursive",
			"user.name"
			};
			string[] value = new string[2]
			{
				this.builder.GetRecursive(),
				this.builder.GetUser()
			};
			this.builder.AddQueryParams(names, value);
			IPropertyBag properties = actionContext.OX();
			ResponseDecoder.Jy(actionContext.OA(), properties, true);
			this.context = actionContext;
			HdfsHttpClient client = new HdfsHttpClient(actionContext, true);
			properties.LJ("url", this.builder.GetUrl());
			properties.LJ("requesttype", "delete");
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
