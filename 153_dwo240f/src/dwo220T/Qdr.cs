/*
 * Applies a metadata template to a file. Exec builds the URL from FileId, Scope and TemplateKey
 * and turns the Templatevalues input into a JSON body. It sends the body with a bearer token
 * through a Qg handler and pushes Success=True if no error is raised. The static constructor fills
 * u and l, the error-message and status paths given to Wv.Id.
 */
namespace dwo220T
{
	internal class Qdr : MelmeTro.RSBOperation
	{
		public static string[] u;

		public static string[] l;

		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			Wv.OA(context.GetInputItem(), item, false);
			Wv.Id(item, u, l);
			string baseURL = "https://api.box.com/2.0/files/" + item.GetAttr("FileId") + "/metadata/" + item.GetAttr("Scope") + "/" + item.GetAttr("TemplateKey");
			rW json = new rW();
			// Templatevalues is a comma-separated list of key=value pairs: "a=1,b=2" adds a with 1
			// and b with 2, and in "a=b=c" only b is taken as a's value.
			if (!Wv.gm(item.GetAttr("Templatevalues")))
			{
				string[] pairs = Wv.cN(item.GetAttr("Templatevalues"), ",");
				foreach (string pair in pairs)
				{
					string[] parts = Wv.cN(pair, "=");
					json.D("JSON/" + parts[0], parts[1], Qk<Qz>.I);
				}
			}
			Qx request = new Qx(item);
			request.z("Bearer " + item.GetAttr("accesstoken"));
			request.SO("application/json");
			request.a("*/*");
			request.r("Expect", "100-Continue");
			request.r("Proxy-Connection", "Keep-Alive");
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			request.Du(baseURL);
			Qg handler = new Qg();
			Pf client = new Pf(request);
			client.Q(handler);
			// An empty builder still sends "{}", so the request always carries a JSON object body.
			client.s(Wv.gm(json.ToString()) ? "{}" : json.ToString());
			try
			{
				client.D();
			}
			finally
			{
				client.N();
			}
			context.SetOutput("Success", "True");
			context.PushItem();
		}

		public string Info()
		{
			string result = "";
			return result;
		}

		public Qdr()
		{
		}

		static Qdr()
		{
			string[] array = new string[2];
			array[0] = "/json/message";
			array[1] = "/json/context_info/errors/*/message";
			u = array;
			array = new string[1];
			array[0] = "/json/status";
			l = array;
		}
	}
}
