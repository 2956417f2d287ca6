/*
 * Copies a folder into a destination folder using the same steps as the file copy. The input is
 * cloned into a new item, and a bearer-token request is built with an optional As-User header.
 * FolderID and DestinationFolderId are required and NewName is optional; the JSON body goes to the
 * folder's copy endpoint. The Qg handler's reply is parsed at /json, where ln keeps only the id
 * attribute before Success is pushed.
 */
namespace dwo220T
{
	internal class QdW : MelmeTro.RSBOperation, QH
	{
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
			// FolderID and the other inputs come from the output item; a missing FolderID throws a
			// 500 before the body is built.
			string folderId = context.GetOutputItem().GetAttr("FolderID");
			if (Wv.gm(folderId))
			{
				throw new MelmeTro.RSBException("500", "folderID input is required.");
			}
			string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
			string newName = context.GetOutputItem().GetAttr("NewName");
			rS body = new rS();
			if (!Wv.gm(destinationFolderId))
			{
				body.p("/json/parent/id", destinationFolderId, Qu.akn);
			}
			else
			{
				throw new MelmeTro.RSBException("500", "DestinationFolderId input is required.");
			}
			if (!Wv.gm(newName))
			{
				body.p("/json/name", newName, Qu.akn);
			}
			// Unlike the file copy, no version field is sent.
			string baseURL = "https://api.box.com/2.0/folders/" + folderId + "/copy";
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
			// Parsing runs only after client.N, on the body that the handler collected.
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
		/// Keeps only the id attribute of the output item, so the result row holds the id from the
		/// response and the Success flag.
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

		public QdW()
		{
		}

		static QdW()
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
