/*
 * Permanently deletes Dropbox paths. DD deletes either the single "path" input or, when
 * ObjectPathAggregate is given, each path column value from the rows that aggregate query returns.
 * Without ForceDelete a path is deleted only if the DeletedResources table lists it. Each
 * successful call emits a success row.
 */
using System;

namespace rxo200P
{
	internal class WBi : qL
	{
		private Bg connection;

		private bool forceDelete;

		public void DD(iVj request)
		{
			string name = "ObjectPathAggregate";
			string aggregate = request.Lu(name);
			this.connection = (Bg)request.bf("connection", new object[0]);
			this.forceDelete = LF.Cf(request.Lu("ForceDelete"), false);
			// With no aggregate, a single path is taken from the "path" input.
			if (LF.Sk(aggregate))
			{
				this.DeletePath(request.Lu("path", new object[0]), this.forceDelete, request);
				return;
			}
			TO rows;
			try
			{
				rows = this.connection.ay().az(new kVV(aggregate));
			}
			catch (Exception ex)
			{
				// Any failure while running the aggregate query is rethrown wrapped in OB.
				throw new OB(ex);
			}
			if (rows.DP() > 0)
			{
				int column = rows.aO("path");
				while (rows.DD())
				{
					string path = rows.au(column);
					this.DeletePath(path, this.forceDelete, request);
				}
			}
		}

		private void DeletePath(string path, bool force, iVj request)
		{
			if (!force)
			{
				bool found = false;
				// Single quotes are doubled so the path fits inside the SQL literal; O'Neil
				// becomes O''Neil. A null path becomes an empty string.
				iBq[] rows = WVe.p("SELECT Path FROM DeletedResources WHERE Path='" + (path ?? "").Replace("'", "''") + "'", this.connection);
				for (int i = 0; i < rows.Length; i++)
				{
					iBq row = rows[i];
					// Every matching row triggers a delete, so duplicate rows call the endpoint
					// more than once.
					if (LF.PA(row.bP("path"), path, true))
					{
						found = true;
						this.PermanentlyDelete(path, request);
					}
				}
				if (!found)
				{
					throw WBe.n("500", "Path that was requested for permanent deletion was not found.", new object[0]);
				}
			}
			else
			{
				this.PermanentlyDelete(path, request);
			}
		}

		private void PermanentlyDelete(string path, iVj request)
		{
			WBO client = new WBO(request);
			client.F("{\"path\":\"" + WBi.JsonEscape(path) + "\"}", "https://api.dropboxapi.com/2/files/permanently_delete");
			client.P.Nx(this);
			client.X("post");
			// An output row is emitted only for status 200; other statuses emit nothing here.
			bool succeeded = client.h.A() == 200;
			if (succeeded)
			{
				request.Rv("success", "true");
				request.KP();
			}
		}

		/// <summary>
		/// Unlike the download variant, null returns "", and only characters below space are
		/// escaped; non-ASCII characters pass through as they are.
		/// </summary>
		private static string JsonEscape(string value)
		{
			if (value == null)
			{
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in value)
			{
				if (c == '"' || c == '\\')
				{
					sb.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		public string Dx()
		{
			string result = null;
			return result;
		}
	}
}
