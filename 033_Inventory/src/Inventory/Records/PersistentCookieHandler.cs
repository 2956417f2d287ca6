/*
 * Runs GetCookieOperation, keeps the cookie and expiry from the first collected row, and stores
 * both on the connection bag as _persist_cookie and _persist_expires. Rows are cleared at the end,
 * so each call starts with no rows.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Inventory.Records
{
	internal class PersistentCookieHandler : IListHost
	{
		public string PersistCookie;
		public string PersistExpires;
		
		RowCollection rows = new RowCollection();
		
		public PersistentCookieHandler()
		{
		}
		
		public void ProcessCookieResponse(ActivityContext context, ParameterBag input)
		{
			LanguageService language = (LanguageService) context.gg("language.service");
			ParameterBag connection = language.WJ("_connection");
			((ActivityRunner)context).kg(new GetCookieOperation(), input, this);
			if (this.rows.x() > 0)
			{
				DataRow row = (DataRow) this.rows.u(0);
				// Only the first row is used; any later rows are dropped by the clear below.
				if (row.i("cookie") > 0)
				{
					this.PersistCookie = row.u("cookie");
					connection.SR("_persist_cookie", this.PersistCookie);
				}
				long expires;
				if (row.i("expires") > 0)
				{
					this.PersistExpires = row.u("expires");
					connection.SR("_persist_expires", this.PersistExpires);
				}
				else
				{
					// Without an expiry, one day from now is used, expressed as whole minutes
					// since the Unix epoch computed from the tick difference.
					expires = (long)System.TimeSpan.FromTicks(System.DateTime.UtcNow.AddDays(1d).Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;
					this.PersistExpires = expires + "";
					connection.SR("_persist_expires", (this.PersistExpires ?? ""));
				}
			}

			this.rows.Clear();
		}
		
		public void CollectRow(ParameterBag item)
		{
			DataRow row = ((IRowFactory) item).a();
			this.rows.Add(row);
		}
	}
}
