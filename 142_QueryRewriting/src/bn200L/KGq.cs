/*
 * Runs an UPDATE as an HTTP PATCH on one record. The URL is built from the base URL, the wrapped
 * table name and the sys_id taken from the WHERE clause, and the body comes from V(table). aq adds
 * each returned row to dfw, and s() runs once the request call returns.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGq : KFz , OU, wF {
		public void NN(iTG context) {
			o(context);

			string table;
			if (dfr == null) {
				throw KGU.E("500", "The SQL statement must not be empty.");
			}

			if (dfr.d() != bTa.eH) {
				throw KGU.E("500", "The SQL statement '{0}' is not supported.", dfr.K());
			}

			table = dfr.n().K().ToLower();
			string url = E.YW("BaseUrl") + w(table, false) + '/'
				+ JG.pG(dfr.n().MP(), "sys_id");

			E.ck("url", url);
			E.ck("jsonPath", "/json/result");
			E.ck("postdata", V(table));
			E.ck("requesttype", "PATCH");

			dfq.Hv(new KGw(), E, (wF)this);
			s();
		}

		public string ND() {
			String result = null;
			return result;
		}

		public void aq(ieJ a) {
			dfw.Add(a);
		}
	}
}
