/*
 * Moves Dropbox files or folders. Exec reads the inputs into fields and builds the JSON body in
 * the shared Gs object. It uses the batch move endpoint when ObjectPathsAggregate is given and the
 * single move endpoint otherwise. Batch entries come either from a #TEMP table queried through the
 * connection, one entries[n] pair per row, or from the aggregate text as it stands. SendRequest
 * posts the body through jsx with this operation as callback, and pushes a success output only on
 * a 200 reply; jt and jx do nothing.
 */
using System;
using MelmeTro;

namespace dwo230R
{
    internal class jWB : RSBOperation, Qx
	{
		private bool allowOwnershipTransfer, autoRename=false;
		private string fromPath, toPath, objectPathsAggregate;
		private sG connection;
		private Gs json = new Gs();

		public string Info()
		{
			string s = null;
			return s;
		}

		public void Exec(RSBContext context)
		{
			fromPath = context.GetInput("from_path");
			toPath = context.GetInput("to_path");
			autoRename = KK.Rk(context.GetInput("autorename"), false);
			allowOwnershipTransfer = KK.Rk(context.GetInput("allow_ownership_transfer"), false);			
				
			objectPathsAggregate = context.GetInput("ObjectPathsAggregate");
            connection = (sG )context.GetObject("connection");
			
			
			// Both flags are written for every request, single or batch, as the KK.at text in
			// lower case.
			json.U("/json/allow_ownership_transfer", KK.at(allowOwnershipTransfer).ToLower());
			json.U("/json/autorename", KK.at(autoRename).ToLower());
			
		    if (!KK.aG(objectPathsAggregate))
            {
				if (objectPathsAggregate.EndsWith("#TEMP"))
				{
					WZ e;
					
					try
					{
						e = connection.aP().M(new Bsy(objectPathsAggregate));
					}
					catch (Exception exception)
					{
						throw new ye(exception);
					}
					
					// Rows are numbered from 0 by count, so three rows give entries[0] to
					// entries[2], each with a quoted and escaped from_path and to_path.
					if (e.Gj() > 0)
					{
						int fromIndex = e.rm("from_path");
						int toIndex = e.rm("to_path");
						int count = 0;
						while (e.rd())
						{
							string str = e.rB(fromIndex);
							string str1 = e.rB(toIndex);
							json.U("/json/entries["+count+"]/from_path", "\"" + EscapeJson(str) + "\"");
							json.U("/json/entries["+count+"]/to_path", "\"" + EscapeJson(str1) + "\"");
							count++;
						}
					}
				}else{
					// A non-#TEMP aggregate becomes the entries value unchanged, with no quoting
					// or escaping.
					json.U("/json/entries", objectPathsAggregate);
				}
				
				this.SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/move_batch_v2");
				
			}else{
				json.U("/json/from_path", "\"" + EscapeJson(fromPath) + "\"");
				json.U("/json/to_path", "\"" + EscapeJson(toPath) + "\"");
				
				this.SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/move_v2");
			}
						
		}

		private void SendRequest(string request, RSBContext context, string endPoint)
		{
				jsx hWebRequest = new jsx(context);
				hWebRequest.b(request, endPoint);
				hWebRequest.P.sy(this);
				hWebRequest.k("post");
				if (hWebRequest.N.Y() == 200)
				{
					context.SetOutput("success", "true");
					context.PushItem();
				}
		}

		/// <summary>
		/// Escapes only backslash and double quote, backslash first so the backslashes added before
		/// quotes are not doubled again; e.g. a"b becomes a\"b. Null is returned as null.
		/// </summary>
		private static string EscapeJson(string s)
		{
			if (s == null) return s;
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public void jt(RSBContext context)
		{

		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{
		}
	}
}
