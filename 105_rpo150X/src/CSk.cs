/*
 * Keeps the last info, error and warning messages written through this item and forwards each
 * write to an object held by the context. Attribute names are matched case-insensitively. Ui
 * returns this same instance, so every view shares the three stored messages.
 */
namespace rpo150X {
	using System;

	internal sealed class CSk : Cou {

		/// <summary>
		/// Receiver of forwarded messages, fetched from the context's btl field on the first write
		/// that finds it still null.
		/// </summary>
		internal Cap D = null;

		internal Caa B = null;

		internal string V = "";

		internal string m = "";

		internal string U = "";

		public static string P = "_log";

		public CSk(Caa g) : base() {
			base.P = CSk.P;
			this.B = g;
		}
		public override Col Ui(string pattern, bool flag) {
			Col result = this;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			string result;
			if (attribute.ToLower().Equals("info")) {
				result = this.V;
			}
			else if (attribute.ToLower().Equals("error")) {
				result = this.m;
			}
			else if (attribute.ToLower().Equals("warning")) {
				result = this.U;
			}
			else {
				// Names other than info, error and warning read as null.
				result = null;
			}
			return result;
		}
		public override void UZ(string attribute, string value) {
			if (this.D == null) {
				this.D = this.B.btl;
			}
			// If no receiver is available the write is dropped and the stored message stays
			// unchanged; unknown names are also ignored.
			if (this.D != null) {
				if (attribute.ToLower().Equals("info")) {
					this.V = value;
					this.D.S(this.B.bte.u, "info", value);
				}
				else if (attribute.ToLower().Equals("error")) {
					this.m = value;
					this.D.S(this.B.bte.u, "error", value);
				}
				else if (attribute.ToLower().Equals("warning")) {
					this.U = value;
					this.D.S(this.B.bte.u, "warning", value);
				}
			}
		}
		public override CHM UC(string pattern, bool flag) {
			CHM names = new CHM();
			names.Add("error");
			names.Add("info");
			names.Add("warning");
			CHM result = names;
			return result;
		}
	}
}
