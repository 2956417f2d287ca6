/*
 * Exposes the HTTP session as an item named _session. vC and vS read and write session entries
 * under the lowercased name, and ve lists session keys. vo returns a copy whose pattern b narrows
 * what ve lists. Reads and writes throw a CodedException when no session is attached, while
 * listing then returns an empty list.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace dxo150O {
	internal sealed class LfD : LVh {

		/// <summary>
		/// Pattern set by vo. ve keeps a key only when Lmm.V accepts it against both this pattern
		/// and the caller's filter.
		/// </summary>
		public string b = "*";
		private LfA httpContext = null;
		public LfD() {
			httpContext = LBO.N();
			g = "_session";
		}

		public override LVs vo(string filter, bool option) {
			LfD child = new LfD();
			child.b = filter;
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option) {
			string value = null;
			if(httpContext != null && httpContext.o() != null) {
				value = httpContext.o().M(name.ToLower());
			} else {
				throw new CodedException("rsb:session", "An http session is not associated with the current request.");
			}
			string result = value;
			return result;
		}

		public override LGY ve(string filter, bool option){
			LGY names = new LGY();
			bool noFilter = (filter == null);
			if(noFilter) {
				filter = "*";
			}
			if(httpContext != null && httpContext.o() != null) {
				string[] keys = httpContext.o().U();
				int j;
				for(j = 0; j < keys.Length; j++) {
					bool matches = Lmm.V(keys[j], filter) && Lmm.V(keys[j], b);
					if(matches) {
						names.Add(keys[j]);
					}
				}
			}
			LGY result = names;
			return result;
		}

		public override void vS(string name, string value) {
			if(httpContext != null && httpContext.o() != null) {
				httpContext.o().Y(name.ToLower(), value);
			} else {
				throw new CodedException("rsb:session", "An http session is not associated with the current request.");
			}
		}
	}
}
