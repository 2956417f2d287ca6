/*
 * Runs AuthenticateOperation with itself as the event sink, then reads the cookie and expiry from
 * the first row returned. When no expiry comes back, the expiry is set to one day from now,
 * counted in whole minutes since the Unix epoch. If no rows arrive, both fields stay null.
 */
using System;

namespace DataProvider
{
	internal class CookieFetcher : BulkOperationBase, IEventSink
	{
		public string AuthCookie;

		public string Expires;

		private TypeMappingList rows = new TypeMappingList();

		public void Fetch(RequestContext context, AttributeCollection2 request)
		{
			this.Connection = (ConnectionContext)context.Lk("connection");
			((ResultContext)context).Rf(new AuthenticateOperation(), request, this);
			try
			{
				bool flag = this.rows.U() > 0;
				if (flag)
				{
					RowSource row = (RowSource)this.rows.q(0);
					flag = (row.I("cookie") > 0);
					if (flag)
					{
						this.AuthCookie = row.Y("cookie");
					}
					flag = (row.I("expires") > 0);
					if (flag)
					{
						this.Expires = row.Y("expires");
					}
					else
					{
						// Example: with no expires column, the value is the current minutes since
						// the Unix epoch plus 1440. GetCookieState later compares it in the same
						// unit.
						long num = DateTime.UtcNow.AddDays(1.0).Ticks - new DateTime(1970, 1, 1).Ticks;
						long num2 = (long)TimeSpan.FromTicks(num).TotalMinutes;
						this.Expires = string.Concat(num2);
					}
				}
			}
			catch (Exception)
			{
				throw SharePointMessages.CreateException("SharePoint Exception", "Connection set property failed.", new object[0]);
			}
			this.rows.Clear();
		}

		public void Track(AttributeCollection2 row)
		{
			// Each row must be a SchemaRowWrapper; its q() result is stored for Fetch to read
			// after the operation returns.
			RowSource value = (RowSource)((SchemaRowWrapper)row).q();
			this.rows.Add(value);
		}
	}
}
