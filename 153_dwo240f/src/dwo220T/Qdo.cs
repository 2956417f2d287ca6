/*
 * Empties the trash. Exec lists trashed items by querying the TrashedItems table over the current
 * connection, optionally filtered by AsUserId, and L deletes each one through the trash endpoint
 * for its type. The first failed deletion stops the loop and raises a 500 error; items removed
 * before it stay removed.
 */
namespace dwo220T
{
	internal class Qdo : MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			string query = "SELECT Id, type FROM TrashedItems";
			if (!Wv.gm(context.GetInput("AsUserId")))
			{
				// Single quotes are doubled so the id stays one string literal, e.g. O'x becomes
				// 'O''x'.
				query = query + " WHERE AsUserId ='" + context.GetInput("AsUserId").Replace("'", "''") + "'";
			}
			MelmeTro.RSBItem[] items = QCk.t(query, (Mx)context.GetObject("connection"));
			bool success = true;
			foreach (MelmeTro.RSBItem item in items)
			{
				success = L(context, item.GetAttr("id"), item.GetAttr("type"));
				if (!success)
				{
					break;
				}
			}
			if (!success)
			{
				throw Qdx.F("500", "Trash could not be deleted successfully");
			}
			context.SetOutput("success", "true");
			context.PushItem();
		}

		private static bool L(MelmeTro.RSBContext context, string id, string type)
		{
			// Any type other than file or folder is treated as a web link.
			string baseURL = Wv.wq(type, "file") ? "https://api.box.com/2.0/files/{0}/trash" : (Wv.wq(type, "folder") ? "https://api.box.com/2.0/folders/{0}/trash" : "https://api.box.com/2.0/web_links/{0}/trash");
			Qx request = new Qx(context.GetInputItem());
			request.z("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			request.Du(Wv.Iw(baseURL, id));
			Pf client = new Pf(request);
			bool result;
			try
			{
				client.A();
			}
			catch (System.Exception)
			{
				result = false;
				return result;
			}
			finally
			{
				client.N();
			}
			result = true;
			return result;
		}

		public string Info()
		{
			string result = "";
			return result;
		}

		public Qdo()
		{
		}
	}
}
