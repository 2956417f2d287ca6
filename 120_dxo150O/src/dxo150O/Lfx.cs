/*
 * Exposes a user profile as an item named _profile. It runs rsbProfile through scope.V with action
 * get, update or delete and passes this instance along. Kz, from LxN, refills the private profile
 * table from an item's profile:* attributes. vC and ve read that table after their get call.
 */
using System;

namespace dxo150O {
	internal sealed class Lfx : LVh, LxN {
		public static string p = "_profile";
		public string N = "*";
		private LOW scope = null;
		private LGA profile = new LGA();

		public Lfx(LOW context) {
			scope = context;
			g = p;
		}

		public override LVs vo(string filter, bool option) {
			Lfx child = new Lfx(scope);
			child.N = filter;
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option) {
			LVs input = scope.M();
			input.vS("action", "get");
			LVs output = scope.M();
			LVs errors = scope.M();
			scope.V("rsbProfile", input, this, output, errors);
			string value = (string)profile.x(name);
			return value;
		}

		public override void vS(string name, string value) {
			LVs input = scope.M();
			// A null value deletes the entry; any other value, including the empty string, updates
			// it.
			if(value == null) {
				input.vS("action", "delete");
				input.vS("profile:" + name, "");
			} else {
				input.vS("action", "update");
				input.vS("profile:" + name, value);
			}
			LVs output = scope.M();
			LVs errors = scope.M();
			scope.V("rsbProfile", input, this, output, errors);
		}

		public override LGY ve(string filter, bool option) {
			LGY names = new LGY();
			if(filter == null) {
				filter = "*";
			}
			// A pattern set through vo overrides the caller's filter. A failing get is ignored, so
			// the list then comes from whatever the table held before.
			if(!N.Equals("*")) {
				filter = N;
			}
			try {
				LVs input = scope.M();
				input.vS("action", "get");
				LVs output = scope.M();
				LVs errors = scope.M();
				scope.V("rsbProfile", input, this, output, errors);
			} catch(System.Exception) {
			}
			LGU keys = profile.k();
			while(keys.He()) {
				string key = (string)keys.HX();
				if(Lmm.V(key, filter) && Lmm.V(key, N)) {
					names.Add(key);
				}
			}
			names.Sort();
			LGY result = names;
			return result;
		}

		public void Kz(LOW context, LVs item) {
			LGY attributes = item.A("profile:*");
			// The table is cleared first, so names absent from item disappear. Each entry is
			// stored under its name with the profile: prefix cut off.
			profile.Clear();
			for(int index = 0; index < attributes.R(); index++) {
				string attribute = (string)attributes.c(index);
				string value = item.g(attribute);
				attribute = LNG.F(attribute, "profile:".Length);
				profile.g(attribute, value);
			}
		}
	}
}
