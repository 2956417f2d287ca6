/*
 * Copies a file into a destination folder by sending a JSON body to the file's copy endpoint. Exec
 * clones the input into a fresh item and builds a bearer-token request with an optional As-User
 * header. It requires FileID and DestinationFolderId and adds an optional version and new name.
 * The reply collected by a Qg handler is parsed at /json, and ln, registered with the parser,
 * strips every output attribute except id before the Success row is pushed.
 */
namespace dwo220T
{
	internal class QdS : MelmeTro.RSBOperation, QH
	{
		/// <summary>
		/// Error-message JSON paths, passed together with the status path in l to Wv.Id for the
		/// cloned item; both are set in the static constructor.
		/// </summary>
		public static string[] u;

		public static string[] l;

		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			Wv.OA(context.GetInputItem(), item, false);
			Wv.Id(item, u, l);
			QE parser = new QE(context);
			parser.lZ(this);
			Qx request = new Qx(item);
			request.z("Bearer " + item.GetAttr("accesstoken"));
			request.a("*/*");
			request.r("Expect", "100-Continue");
			request.r("Proxy-Connection", "Keep-Alive");
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			// The ids are read from the output item rather than the input; a missing one throws a
			// 500 before anything is sent.
			string fileId = context.GetOutputItem().GetAttr("FileID");
			if (Wv.gm(fileId))
			{
				throw new MelmeTro.RSBException("500", "FileID input is required.");
			}
			string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
			string fileVersionId = context.GetOutputItem().GetAttr("FileVersionID");
			string newName = context.GetOutputItem().GetAttr("NewName");
			rS body = new rS();
			if (!Wv.gm(destinationFolderId))
			{
				body.p("/json/parent/id", destinationFolderId, Qu.akn);
			}
			else
			{
				// The destination is mandatory, and its absence throws before the request is sent.
				throw new MelmeTro.RSBException("500", "DestinationFolderId input is required.");
			}
			if (!Wv.gm(fileVersionId))
			{
				body.p("/json/version", fileVersionId, Qu.akn);
			}
			if (!Wv.gm(newName))
			{
				body.p("/json/name", newName, Qu.akn);
			}
			string baseURL = "https://api.box.com/2.0/files/" + fileId + "/copy";
			request.Du(baseURL);
			Qg handler = new Qg();
			Pf client = new Pf(request);
			client.Q(handler);
			client.s(body.ToString());
			try
			{
				client.D();
			}
			finally
			{
				client.N();
			}
			// Parsing the collected reply triggers ln, so the pushed row carries the id from the
			// response plus Success.
			parser.D(handler.p(), "/json");
			context.SetOutput("Success", "True");
			context.PushItem();
		}

		public string Info()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Clears each output attribute whose name is not id; the names are listed first, so
		/// clearing does not disturb the loop.
		/// </summary>
		public void ln(MelmeTro.RSBContext context)
		{
			string[] attrs = context.GetOutputItem().ListAttrs();
			for (int i = 0; i < attrs.Length; i++)
			{
				if (!Wv.wq(attrs[i], "id"))
				{
					context.GetOutputItem().ClearAttrs(attrs[i]);
				}
			}
		}

		public void lS(gCx<MelmeTro.RSBItem> items)
		{
		}

		public QdS()
		{
		}

		static QdS()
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
