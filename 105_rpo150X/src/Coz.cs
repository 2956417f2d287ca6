/*
 * Presents profile values as an item backed by the rsbProfile operation, which runs through the
 * context with this instance passed along. Reads and listings first run it with action get; writes
 * run update, or delete when the value is null, with the attribute sent as a profile: entry. Un
 * replaces the cached profile map with every profile:-prefixed entry of the given item, prefix
 * removed, and reads and listings answer from that map.
 */
namespace rpo150X {
	using System;

	internal sealed class Coz : Cou, CqS {

		public string k = "*";

		private Caa context = null;

		private CHW profile = new CHW();

		public static string A = "_profile";

		public Coz(Caa g) {
			this.context = g;
			base.P = Coz.A;
		}
		public override Col Ui(string pattern, bool flag) {
			Coz item = new Coz(this.context);
			item.k = pattern;
			Col result = item;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			Col input = this.context.k();
			input.UZ("action", "get");
			Col output = this.context.k();
			Col extra = this.context.k();
			this.context.t("rsbProfile", input, this, output, extra);
			string value = (string)this.profile.a(attribute);
			return value;
		}
		public override void UZ(string attribute, string value) {
			Col input = this.context.k();
			// A null value becomes a delete request; the entry's value is sent as an empty string.
			if (value == null) {
				input.UZ("action", "delete");
				input.UZ("profile:" + attribute, "");
			}
			else {
				input.UZ("action", "update");
				input.UZ("profile:" + attribute, value);
			}
			Col output = this.context.k();
			Col extra = this.context.k();
			this.context.t("rsbProfile", input, this, output, extra);
		}
		public override CHM UC(string pattern, bool flag) {
			CHM names = new CHM();
			if (pattern == null) {
				pattern = "*";
			}
			// A non-default k replaces the requested pattern, and keys must still match k below.
			if (!this.k.Equals("*")) {
				pattern = this.k;
			}
			// A failing get is ignored, so the listing falls back to whatever the cache last held.
			try {
				Col input = this.context.k();
				input.UZ("action", "get");
				Col output = this.context.k();
				Col extra = this.context.k();
				this.context.t("rsbProfile", input, this, output, extra);
			}
			catch (System.Exception) {
			}
			CHi keys = this.profile.M();
			while (keys.Do()) {
				string key = (string)keys.DL();
				if (CXH.W(key, pattern) && CXH.W(key, this.k)) {
					names.Add(key);
				}
			}
			names.Sort();
			CHM result = names;
			return result;
		}
		public void Un(Caa g, Col j) {
			CHM names = j.V("profile:*");
			// The cache is cleared first, so names absent from the latest result disappear; e.g.
			// profile:theme=dark is stored as theme=dark.
			this.profile.Clear();
			for (int i = 0; i < names.N(); i++) {
				string name = (string)names.M(i);
				string value = j.f(name);
				name = CMo.X(name, "profile:".Length);
				this.profile.a(name, value);
			}
		}
	}
}
