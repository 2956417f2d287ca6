/*
 * Exposes the execution scope as an item named _context. vC serializes one item from the scope, ve
 * lists the scope's names matching both filters in sorted order, and vS can only change the output
 * format setting.
 */
using System;
using System.Web;

namespace dxo150O {
	internal sealed class Lff : LVh {
		public string u = "*";
		private LOW scope = null;
		public Lff(LOW context) {
 			scope = context;
			g = "_context";
		}

		public override void vS(string name, string value) {
			// The prefix is searched anywhere in name, but the setting is taken with LNG.F at the
			// prefix length. settings:OutputFormat becomes outputformat and sets scope.I.Q; any
			// other setting or name throws.
			int index = name.IndexOf("settings:");
			if(index != -1) {
				string setting = LNG.F(name, "settings:".Length);
				setting = setting.ToLower();
				if(setting.Equals("outputformat")) {
					scope.I.Q = value;
				} else {
					throw new CodedException("rsb:context", "Invalid setting " + name);
				}
				
			} else {
				throw new CodedException("rsb:context", "You can only change the settings using the context object.");
			}
			
		}

		public override LVs vo(string filter, bool option){
			Lff child = new Lff(scope);
			child.u = filter;
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option){
			// Attributes are sorted and joined with commas, and a multi-valued one is numbered
			// from 1. For example, a=1 plus b with values x and y gives a=1,b#1=x,b#2=y. Null
			// values print empty, and a missing item gives the empty string.
			if(name.Equals("_context")){
				return "CONTEXT";
			}
			LVs item = scope.F(name);
			string text = "";
			if(item != null){
				LGY attributes = item.A("*");
				attributes.Sort();
				int l;
				for(l = 0; l < attributes.R(); l++) {
					if(l != 0) {
						text += ",";
					}
					string attribute = (string)attributes.i(l);
					int count = item.w(attribute);
					if(count <= 1) {
						string value = item.g(attribute);
						if(value == null) {
							value = "";
						}
						text = text + attribute + "=" + value;
					} else {
						int s;
						for(s = 1; s <= count; s++) {
							if(s != 1) {
								text += ",";
							}
							string value = item.J(attribute, s);
							if(value == null) {
								value = "";
							}
							text += attribute + "#" + s + "=" + value;
						}
					}
				}
			}
			return text;
		}

		public override LGY ve(string filter, bool option){
			LGY names = new LGY();
			bool noFilter = (filter == null);
			if(noFilter) {
				filter = "*";
			}
			LGU keys = scope.b().k();
			while(keys.He()) {
				string key = (string)keys.HX();
				bool matches = Lmm.V(key, filter) && Lmm.V(key, u);
				if(matches){
					names.Add(key);
				}
			}
			names.Sort();
			LGY result = names;
			return result;
		}
	}
}
