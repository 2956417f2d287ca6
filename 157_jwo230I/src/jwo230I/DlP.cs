/*
 * Runs one page of a read. It builds the request with Dlf from the page size, date formats and the
 * continuation token, sends it through VELRIVIA with a Dlw reader, and can then pass the next-page
 * state to the page provider.
 */
using System;
using EvdeFen.ODBCm.Workday;
using EvdeFen.ODBCm.Workday.a;

namespace jwo230I {
	internal class DlP: DNN, bP, Yj {
		
		public void xw(fbM execution) {
			jw(execution);
			string nextPageToken = execution.dT("rows@next");
			int pageSize = this.A.ih("PageSize", 100);
			// Page sizes outside 1 to 100 become 100; for example, 0 or 250 both give 100.
			if(pageSize <= 0||pageSize > 100) {
				pageSize = 100;
			}
			
			EYo pageProvider = (EYo) execution.dZ("pageprovider");
			
			ERv context = this.k.a();
			U(context);
			Dlf builder = new Dlf(b, i, context, dqg, C);
			builder.wi(pageSize);
			builder.U(A.AP("PreferredDateFormats"));
			builder.a(nextPageToken);
			builder.H();
			
			builder.b(dwm, w);
			
			// Columns marked as a collection token but not filterable are added to dwn in lower
			// case.
			for (int index = 0; index < this.C.O(); index++) {
				bool isCollectionToken = Hw.Hs(this.C.qw(index ,"other:collectionToken"), false); 
				bool isFilterable = Hw.Hs(this.C.qw(index ,"other:filterable"), false); 
				if (isCollectionToken && !isFilterable) {
					dwn.Add(this.C.g(index).ToLower());
				}
			}
			
			bool pagingSupported = builder.a();
			
			bool hasNextPageToken = Hw.Fe(nextPageToken);
			
			Dlw reader = new Dlw(s);
			reader.Q(this);
			reader.uh(builder.n());
			reader.M(false);
			reader.S(false);
			
			reader.f(builder.b());
			reader.H(builder.R());
			
			Dc request = e(builder.X());
			VELRIVIA client = new VELRIVIA(request, reader);
			try {
				client.H();
			}
			catch(wv ex) {
				n(client, ex);
				// Failures are reported through n first, then rethrown as EvT.
				throw new EvT(Hw.ta(ex));
			}
			
			// The page provider is updated only when Hw.Fe accepts the token and builder.a()
			// reports paging support.
			if(hasNextPageToken && pagingSupported) {
				builder.O(pageProvider, reader.C(), reader.S());
			}
		}
		
		public void uT(fbM execution) {
			g();
			k();
			execution.jL();
		}
		
		public string PB() {
			string result = "";
			return result;
		}
		
	}
}
