/*
 * Keeps per-tenant rate-limit readings in an SiO stored under "xerolimits" in the connection's
 * ej() cache. d runs after each request, creates that holder on first use and overwrites the
 * tenant's entry from the response headers. N outputs one row per tenant recorded so far. Both
 * return quietly when the context has no connection, and N also returns when nothing has been
 * recorded yet.
 */
namespace dxo220r {
	using acl220r;
	using Fhu220r;
	using ncq220r;
	using rhT220r;

	internal class SiO : Gi {
		public void VD() {
		}
		/// <summary>
		/// Pairs of a response header name followed by its output column; d walks them two at a
		/// time. For example, a "retry-after" header of 30 sets column "retryafter" to "30", and an
		/// absent header sets "-1".
		/// </summary>
		private static readonly string[] headerColumns = new string[] {"x-appminlimit-remaining","appremaining","x-minlimit-remaining","minuteremaining","x-daylimit-remaining","dayremaining","retry-after","retryafter"};
		public static void N(XWG context) {
			LX connection = (LX)context.nx("connection");
			if (connection == null) {
				return;
			}
			DDW cache = connection.ej();
			SiO limits = (SiO)cache.Sm("xerolimits");
			if (limits == null) {
				return;
			}
			string[] tenantIds = nG.p<string,XAX>(limits.tenantLimits,true);
			foreach (string tenantId in tenantIds) {
				nG.yw(limits.tenantLimits.T(tenantId),context.kB(),false);
				context.kI();
			}
		}
		public static void d(XWG context, Xvu headers) {
			string tenantId = nG.FT(context.mA("TenantId"),"");
			LX connection = (LX)context.nx("connection");
			if (connection == null) {
				return;
			}
			DDW cache = connection.ej();
			SiO limits = (SiO)cache.Sm("xerolimits");
			if (limits == null) {
				limits = new SiO();
				cache.PB("xerolimits",limits);
			}
			
			if (!limits.tenantLimits.ContainsKey(tenantId)) {
				limits.tenantLimits.T(tenantId,context.kq());
			}
			XAX entry = limits.tenantLimits.T(tenantId);
			entry.GV("tenantid",tenantId);
			int index = 0;
			while (index+1 < headerColumns.Length) {
				string header = headerColumns[index+0];
				string column = headerColumns[index+1];
				if (headers.ContainsKey(header)) {
					entry.GV(column,(string)headers.W(header));
				} else {
					entry.GV(column,"-1");
				}
				index += 2;
			}
			entry.GV("lastmodified",BW.i().c()+"");
		}
		private XTO<string,XAX> tenantLimits = new XTO<string,XAX>();
	}
}
