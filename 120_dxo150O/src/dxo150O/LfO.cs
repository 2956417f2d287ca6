/*
 * Exposes script information as an item named _rsb. vC returns the current script path and, when
 * scope.bki is an LVL, the template cache file and key, which vS can also set. ve lists these
 * three names whatever the filter is.
 */
using System;

namespace dxo150O {
	internal sealed class LfO : LVh {
		public string U = "*";
		private LOW scope = null;
		public LfO(LOW context) {
			scope = context;
			g = "_rsb";
		}

		public override LVs vo(string filter, bool option) {
			LfO child = new LfO(scope);
			child.U = filter;
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option) {
			string s = null;
			LVC script = (LVC)scope.I.bex.c();
			if(name.Equals("script")) {
				string path = LDC.FA(LDC.J(script.h()));
				LfA httpContext = LBO.N();
				s = path;
				if(httpContext != null) {
					string root = LDC.FA(scope.I.R);
					// Within an HTTP request the path is made relative to the root from scope.I.R
					// when the root occurs in it and is shorter. The result is "~/" followed by
					// LNG.F(path, root.Length); otherwise the full path is returned.
					if(path.IndexOf(root) != -1 && root.Length < path.Length) {
						s = "~/" + LNG.F(path, root.Length);
					}
				}
			} else if(LNG.b(name, "templateCacheFile")) {
				if(scope.bki is LVL) {
					LVL template = (LVL)scope.bki;
					LVr cache = template.t();
					s = cache.M();
				}
			} else if(LNG.b(name, "templateCacheKey")) {
				if(scope.bki is LVL) {
					LVL template = (LVL)scope.bki;
					LVr cache = template.t();
					s = cache.E();
				}
			}
			string result = s;
			return result;
		}

		public override void vS(string name, string value) {
			if(LNG.b(name, "templateCacheFile")) {
				if(scope.bki is LVL) {
					LVL template = (LVL)scope.bki;
					LVr cache = template.t();
					// The literal string NULL clears the value. Any name other than the two cache
					// entries throws.
					if(value.Equals("NULL")) {
						cache.i(null);
					} else {
						cache.i(value);
					}
				}
			} else if(LNG.b(name, "templateCacheKey")) {
				if(scope.bki is LVL) {
					LVL template = (LVL)scope.bki;
					LVr cache = template.t();
					if(value.Equals("NULL")) {
						cache.A(null);
					} else {
						cache.A(value);
					}
				}
			} else {
				throw new CodedException("rsb", "The attribute " + name + " cannot be set.");
			}
		}

		public override LGY ve(string filter, bool option){
			LGY names = new LGY();
			string[] attributes = new string[]{"script","templateCacheFile","templateCacheKey"};
			int j;
			for(j = 0; j < attributes.Length; j++) {
				names.Add(attributes[j]);
			}
			LGY result = names;
			return result;
		}
	}
}
