/*
 * Wraps a single bearer-token call to the Box 2.0 API. The constructor copies the context's input
 * item into a new item and registers the JSON status and error-message paths on it. The caller
 * then sets method, path and body, calls Send to build and issue the request, and reads the
 * results back with GetResponse and GetStatusCode. Send must run before either getter, because it
 * is the only place that assigns response and statusCode.
 */
namespace dwo230R
{
	internal class BoxApiRequest
	{

		private MelmeTro.RSBContext context;

		private MelmeTro.RSBItem item;

		private string body = "";

		private string method = "";

		private string url = "";

		private je response;
		private int statusCode;

		public static string[] ErrorMessagePaths = { "/json/message", "/json/context_info/errors/*/message" };

		public static string[] StatusPaths = { "/json/status" };

		public BoxApiRequest(MelmeTro.RSBContext context)
		{
			this.context = context;
			this.item = context.CreateItem();
			KK.BU(this.context.GetInputItem(), this.item, false);
			KK.mK(this.item, BoxApiRequest.StatusPaths, BoxApiRequest.ErrorMessagePaths);
		}
		public void Send()
		{
			jO request = new jO(this.item, Wa.Qb(this.context));
			request.X("Bearer " + this.item.GetAttr("accesstoken"));
			request.L("*/*");
			request.C("Expect", "100-Continue");
			request.C("Proxy-Connection", "Keep-Alive");
			request.FW(this.url);
			string asUserId = this.context.GetInput("AsUserId");

			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			this.response = new je();
			jQ client = new jQ(request);
			client.Y(this.response);
			client.Q(this.body);
			try
			{
				client.F(this.method);
			}
			finally
			{
				// client.J runs in finally, so it runs even when the call throws. If the call
				// throws, the line below never runs and statusCode keeps its previous value.
				client.J();
			}
			this.statusCode = client.Y();
		}
		public string GetResponse()
		{
			string result = response.H();
			return result;
		}
		public void SetPath(string path)
		{
			this.url = "https://api.box.com/2.0/" + path;
		}
		public void SetMethod(string method)
		{
			this.method = method;
		}
		public void SetBody(string body)
		{
			this.body = body;
		}
		public int GetStatusCode()
		{
			int result = statusCode;
			return result;
		}
	}
}
