/*
 * Empties the Box trash. It lists trashed items with an SQL-style query on the connection and then
 * calls the trash endpoint that matches each item's type. When AsUserId is given, the user is
 * looked up first and the listing is limited to that user. The loop stops at the first failed call
 * and Exec then throws, so earlier items stay handled and success is output only when every call
 * went through.
 */
using System;
using System.Web;
using System.Net.Security;

namespace dwo230R
{
	internal class EmptyTrashOperation : MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			string query = "SELECT Id, type FROM TrashedItems";

			if (!KK.aG(context.GetInput("AsUserId")))
			{
				// EscapeLiteral doubles single quotes before the id goes inside the quoted
				// literal, so o'b becomes 'o''b'.
				string userQuery = "SELECT Id FROM Users WHERE Id = '" + EmptyTrashOperation.EscapeLiteral(context.GetInput("AsUserId")) + "'";
				MelmeTro.RSBItem[] users = jeQ.Q(userQuery, (sG)context.GetObject("connection"));

				// An empty lookup result means the user id is unknown; the method throws before
				// any item is listed or deleted.
				if (users.Length == 0)
				{
					string source = "Box | EmptyTrash";
					string format = "User with id {0} does not exist.";
					object[] arguments = new object[1] { context.GetInput("AsUserId") };
					throw jRI.T(source, format, arguments);
				}
				query = query + " WHERE AsUserId ='" + EmptyTrashOperation.EscapeLiteral(context.GetInput("AsUserId")) + "'";
			}

			MelmeTro.RSBItem[] trashedItems = jeQ.Q(query, (sG)context.GetObject("connection"));
			bool deleted = true;
			MelmeTro.RSBItem[] items = trashedItems;
			int index = 0;

			for (; index < items.Length; index++)
			{
				MelmeTro.RSBItem trashedItem = items[index];
				deleted = EmptyTrashOperation.DeleteTrashedItem(context, trashedItem.GetAttr("id"), trashedItem.GetAttr("type"));

				if ((!deleted))
				{
					break;
				}
			}
			if ((!deleted))
			{

				throw jRI.T("500", "Trash could not be deleted successfully", new object[0]);
			}
			context.SetOutput("success", "true");
			context.PushItem();
		}//end exec
		private static string EscapeLiteral(string value)
		{
			return value.Replace("'", "''");
		}
		private static bool DeleteTrashedItem(MelmeTro.RSBContext context, string id, string type)
		{
			string urlFormat = (KK.Rd(type, "file") ? "https://api.box.com/2.0/files/{0}/trash" : (KK.Rd(type, "folder") ? "https://api.box.com/2.0/folders/{0}/trash" : "https://api.box.com/2.0/web_links/{0}/trash"));
			jO request = new jO(context.GetInputItem(), Wa.Qb(context));
			request.X("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");

			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			request.FW(KK.CG(urlFormat, id));
			jQ client = new jQ(request);
			// Any exception from the call becomes false, which stops Exec's loop. client.J still
			// runs through finally.
			try
			{
				client.b();
			}
			catch (Exception)
			{

				return false;
				
			}
			finally
			{

				client.J();
			}

			return true;
		}
		public string Info()
		{
			string info = "";
			return info;
		}//end info

	}
}
