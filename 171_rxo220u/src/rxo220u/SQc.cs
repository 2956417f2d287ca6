/*
 * Fetches an auth cookie. O sends properties through the context's Is with an SOA request and
 * itself as the handler, and yJ collects each returned cRI. The first response supplies H as the
 * cookie and l as the expiry, and the responses are cleared afterwards.
 */
using System;

namespace rxo220u
{
	internal class SQc : SQJ, uh
	{
		public void O(cef context, cOA properties)
		{
			this.a = (tB)context.kX("connection");
			((ceO)context).Is(new SOA(), properties, this);
			try
			{
				// With no responses, H and l keep their earlier values.
				if (this.responses.O() > 0)
				{
					cRI response = (cRI)this.responses.C(0);
					if (response.h("cookie") > 0)
					{
						this.H = response.l("cookie");
					}
					if (response.h("expires") > 0)
					{
						this.l = response.l("expires");
					}
					else
					{
						// Without an expires value, the cookie is treated as valid for one day
						// from now, counted in minutes since 1970 UTC, the unit SQY.n compares
						// against.
						long ticks = DateTime.UtcNow.AddDays(1.0).Ticks - new DateTime(1970, 1, 1).Ticks;
						long minutes = (long)TimeSpan.FromTicks(ticks).TotalMinutes;
						this.l = minutes + "";
					}
				}
			}
			catch (System.Exception)
			{
				throw SGd.R("SharePoint Exception", "Connection set property failed.", new object[0]);
			}
			this.responses.Clear();
		}

		public void yJ(cOA p)
		{
			cRI value = ((cOB)p).G();
			this.responses.Add(value);
		}

		public string H;

		public string l;

		private cup responses = new cup();
	}
}
