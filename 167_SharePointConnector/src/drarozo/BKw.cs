/*
 * Prepares a batch query. When the query has a filter, it builds an Nq over the target table and
 * insists that at least one filter column passes vM(), then runs base processing against the _api
 * URL.
 */
using System;
namespace drarozo {
	class BKw: BpJ, yB
	{
		public void Xv(AyI input) {
			base.D(input);
			dzf = false;
			BuG.D(dzj, input, dzc);
			dzc.YY("url", dzd + "_api");
			GKr query = (GKr)input.kd("query");
			bool cond = query.qo().F() == null;
			if (!cond) {
				Nq filter = null;
				try {
					NI table = dzj.la().s(new GuA(query.qo().F().au().y()));
					filter = new Nq(table, query.qo().F().av(), query.qo().av(), query.qo().au(), dzj);
				} catch (Exception ex) {
					// Any failure while resolving the table or building the filter is rethrown as
					// hf with Bsu.x's text.
					throw new hf(Bsu.x(ex));
				}
				bool foundMatch = false;
				GZw[] columns = filter.F;
				int index = 0;
				while (index < columns.Length) {
					if (columns[index].vM()) {
						foundMatch = true;
						break;
					} else {
						index++;
					}
				}
				// The search stops at the first column whose vM() is true. If there is none, the
				// batch is refused with the primary-key message.
				cond = foundMatch;
				if (!cond) {
					throw Zw.D("", Zw.i("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[0]), new object[0]);
				}
			}
			base.uu(input);
		}
		string yB.qf() {
			string pz = this.w();
			return pz;
		}
	}
}
