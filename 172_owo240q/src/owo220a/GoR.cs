/*
 * Downloads the single chunk named by "chunkurl" and emits each parsed row as a record carrying
 * the trunk-info columns. It needs "trunkinfo" in the state store, rethrows IG unchanged and wraps
 * other failures in Ad.
 */
using System;

using System.Security.Cryptography;

namespace owo220a {
	internal class GoR : Gom, mI, GoC {

		private VCN chunkColumns;

		public string PB() {
			return null;
		}

		public void cS(VTd parameters) {
			p(parameters);
			
            string url = czg.HH("chunkurl");
			XEY store = (XEY)N.Hn("statestore");
			GoF page = (GoF)store.Tl("trunkinfo");
			if(page == null) {
				throw new Ad("CoreException", "The trunk page info is missing.");
			}
			chunkColumns = page.D();

			try {
                long time = VCk.a();
				t(url, page, this);
                long executeTime = VCk.a();
                Console.Out.WriteLine("[" + url + "], Time = " + (executeTime - time));
			} catch(IG ioException) {
				throw ioException;
			} catch(Exception ex) {
				throw new Ad("CoreException", IF.nW(ex), ex);
			}

		}

		public void EV(VCG row) {

			VWX tempData = N.Em();
			tempData.HQ(true);

			// Cloned because the parser clears and reuses this row right after EV returns.
			VCG cloneRow = (VCG) row.Clone();

			tempData.HS(cloneRow);
			tempData.Hl(chunkColumns);

			N.Ef();

			row.Clear();
		}

	}
}
