/*
 * Exposes the context's named items as an item whose attributes can be read, listed and partly
 * written. Reading an attribute looks up the item of that name through the context and flattens
 * all of its attributes into one sorted, comma-separated name=value string. Listing keeps context
 * keys that match both the requested pattern and the pattern in N, which Ui copies onto a fresh
 * instance. Writing only accepts the output format setting and stores it in the shared context.
 */
namespace rpo150X {
	using System;

	internal sealed class CSC : Cou {

		/// <summary>
		/// Name pattern this view is narrowed to, where "*" keeps every name; Ui sets it on the
		/// copy it returns and UC applies it.
		/// </summary>
		public string N = "*";

		private Caa context = null;

		public CSC(Caa g) {
			this.context = g;
			base.P = "_context";
		}
		public override void UZ(string attribute, string value) {
			// Only attributes containing "settings:" get past this check; the text after the
			// marker is lowercased, so "outputformat" in any casing is the only setting
			// recognised.
			int index = attribute.IndexOf("settings:");
			if (index == -1) {
				throw new CoT("rsb:context", "You can only change the settings using the context object.");
			}
			string setting = CMo.X(attribute, "settings:".Length);
			setting = setting.ToLower();
			if (setting.Equals("outputformat")) {
				this.context.bte.bnu = value;
			}
			else {
				throw new CoT("rsb:context", "Invalid setting " + attribute);
			}
		}
		public override Col Ui(string pattern, bool flag) {
			CSC item = new CSC(this.context);
			item.N = pattern;
			Col result = item;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			string result;
			// "_context" itself, the name set in the constructor, reads as the fixed text CONTEXT
			// instead of an item lookup.
			if (attribute.Equals("_context")) {
				result = "CONTEXT";
			}
			else {
				Col item = this.context.e(attribute);
				string text = "";
				if (item != null) {
					CHM names = item.V("*");
					names.Sort();
					// Pairs follow sorted name order and are joined by commas, with a null value
					// written as empty, so names a and b with values 1 and null give "a=1,b=".
					for (int i = 0; i < names.N(); i++) {
						if (i != 0) {
							text += ",";
						}
						string name = (string)names.d(i);
						int count = item.k(name);
						string value;
						// When the count exceeds one, each index from 1 to count adds a
						// name#index=value entry, e.g. a count of 2 for tag gives
						// "tag#1=...,tag#2=...".
						if (count <= 1) {
							value = item.f(name);
							if (value == null) {
								value = "";
							}
							text = text + name + "=" + value;
						}
						else {
							for (int index = 1; index <= count; index++) {
								if (index != 1) {
									text += ",";
								}
								value = item.r(name, index);
								if (value == null) {
									value = "";
								}
								text = text + name + "#" + index + "=" + value;
							}
						}
					}
				}
				result = text;
			}
			return result;
		}
		public override CHM UC(string pattern, bool flag) {
			if (pattern == null) {
				pattern = "*";
			}
			CHM names = new CHM();
			CHi keys = this.context.N().M();
			while (keys.Do()) {
				string key = (string)keys.DL();
				// A key is kept only if it matches both the caller's pattern and this instance's
				// N, so a view created by Ui stays narrowed.
				if (CXH.W(key, pattern) && CXH.W(key, this.N)) {
					names.Add(key);
				}
			}
			names.Sort();
			CHM result = names;
			return result;
		}
	}
}
