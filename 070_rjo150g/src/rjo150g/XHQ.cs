/*
 * Exposes the current HTTP context's headers as an item: reads, listing and writes all go through
 * the context taken at construction, and listing filters names by both a caller pattern and the
 * pattern stored in w.
 */
using System;

namespace rjo150g {
	internal sealed class XHQ : XHn {

		public string w = "*";
		Xay request = null;

		Xso httpContext = null;
		public XHQ(Xay r) 
		{
			request = r;
			e = "_httpheaders";
			httpContext = XTy.a();
		}

		public override XHC Dr(string pattern, bool bHidden) {
			XHQ x = new XHQ(request);
			x.w = pattern;
			return x;
		}
		public override string DB(string sAttr, bool bHidden) {
			string hv = null;
			if (httpContext != null) {
				hv = httpContext.it().Qx(sAttr);
			}
			return hv;
		}
		public override Xms Dc(string pattern, bool bHidden) {
			if (pattern == null) {
				pattern = "*";
			}
			Xms results = new Xms() ;
			if (httpContext != null) {
				string[] headers = httpContext.it().iA();
                for (int i = 0; i < headers.Length; i++)
                {
                    string s = headers[i];
					// A name is kept only if it matches both patterns; while w stays "*", only the
					// caller's pattern narrows the list.
					if (yHC.b(s, pattern) && yHC.b(s, w)) {
						results.Add(s);
					}
				}
			}
			return results;
		}
		public override void We(string sAttr, string sAttrValue) 
		{
			// The comparison ignores case, so "Content-Type" written under any casing is also
			// recorded on the request.
			if (sAttr.ToLower().Equals("content-type") == true) {
				request.bke.Q = sAttrValue;
			}
			if (httpContext != null) {
				httpContext.iJ().WW(sAttr, sAttrValue);
			}
		}
	}
}
