/*
 * Lists collections: it reads REST table info, keeps only the tables DNN.U accepts, and passes
 * their names to base.H.xK. Any exception is caught and ignored.
 */
using System;
using EvdeFen.ODBCm.Workday.a;

namespace jwo230I {
	internal class DlH: DgN {
		
		public override void wx() {
			try {
				fIq tableInfo = lP.s(dri, dri.Ao(), "REST", d, true, true);
				KI tables = lP.R(dri, tableInfo.t(), tableInfo.k(), tableInfo.n());
				Egx<string> actualCollections = new Egx<string>();
				for (int i = 0; i < tables.O(); i++) {
					if(DNN.U(tableInfo, tables.t(i))) {
						actualCollections.Add(tables.g(i));
					}
				}
				
				base.H.xK(d, actualCollections.g());

			}
			catch(Exception) {
				
			}
		}
	}
}
