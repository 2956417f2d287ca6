/*
 * Wraps one call to the Box API 2.0. Callers set the method, path and body, call Send, and then
 * read GetStatusCode and GetResponseBody. The constructor prepares the settings from the request
 * context. Send builds a request authorized with the accesstoken setting as a bearer token, adds
 * the As-User header when AsUserId is given, and records the response in a new RecordingListener.
 */
namespace DataProvider
{
	internal class BoxApiRequest
	{
		private RequestContext context;

		private AttributeCollection2 settings;

		private RecordingListener listener;

		private int statusCode;

		private string body = "";

		private string method = "";

		private string url = "";

		/// <summary>
		/// Filled by the static constructor before any instance exists, then handed to
		/// StringUtil.tV with StatusPaths for each new request.
		/// </summary>
		public static string[] ErrorPaths;

		public static string[] StatusPaths;

		public BoxApiRequest(RequestContext context)
		{
			this.context = context;
			this.settings = context.OQ();
			StringUtil.Uk(this.context.OR(), this.settings, foJ: false);
			StringUtil.tV(this.settings, BoxApiRequest.StatusPaths, BoxApiRequest.ErrorPaths);
		}

		public void Send()
		{
			HttpRequest2 request = new HttpRequest2(this.settings, ConnectionHelper.GetConnectionLogger(this.context));
			request.SetAuthorization("Bearer " + this.settings.Lf("accesstoken"));
			request.SetAccept("*/*");
			request.SetHeader("Expect", "100-Continue");
			request.SetHeader("Proxy-Connection", "Keep-Alive");
			request.SetUrl(this.url);
			string text = this.context.La("AsUserId");
			if (!StringUtil.vO(text))
			{
				request.SetHeader("As-User", text);
			}
			// The listener is created only here, so GetResponseBody needs a Send first.
			this.listener = new RecordingListener();
			HttpRequest http = new HttpRequest(request);
			http.SetHandler((IResponseListener)this.listener);
			http.SetBody(this.body);
			try
			{
				http.Execute(this.method);
			}
			finally
			{
				http.Reset();
			}
			// Read after Reset in the finally block; if Execute throws, statusCode keeps its
			// earlier value.
			this.statusCode = http.GetStatusCode();
		}

		public string GetResponseBody()
		{
			return this.listener.U();
		}

		public void SetPath(string path)
		{
			// For example, files/123 gives the base URL followed by files/123, so path takes no
			// leading slash.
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
			return this.statusCode;
		}

		static BoxApiRequest()
		{
			BoxApiRequest.ErrorPaths = new string[2] { "/json/message", "/json/context_info/errors/*/message" };
			BoxApiRequest.StatusPaths = new string[1] { "/json/status" };
		}
	}
}
