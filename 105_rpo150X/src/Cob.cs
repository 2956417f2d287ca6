/*
 * Exposes the current HTTP response as an item. An attribute may carry a prefix before its first
 * colon; writes with the header prefix set a header named by the rest, and the bare name selects
 * status code, status description, redirect, file writing or buffering. Reads answer only redirect
 * and buffer. When no HTTP object was available at construction, reads return null and writes do
 * nothing.
 */
namespace rpo150X {
	using System;
	using System.IO;

	internal sealed class Cob : Cou {

		public string N = "*";

		private Caa context = null;

		private CSW http = null;

		public Cob(Caa g) : base() {
			this.context = g;
			// The HTTP object is captured once per instance; Ui builds a new instance, which
			// captures it again.
			this.http = Cpe.e();
			base.P = "_response";
		}
		public override Col Ui(string pattern, bool flag) {
			Cob response = new Cob(this.context);
			response.N = pattern;
			Col result = response;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			string prefix = "";
			string name = attribute;
			string value = null;
			int colon = attribute.IndexOf(':');
			if (colon != -1) {
				prefix = CMo.g(attribute, 0, colon).ToLower();
				name = CMo.X(attribute, colon + 1);
			}
			// The prefix is computed but not consulted here, so "x:redirect" reads the same as
			// "redirect".
			if (name.Equals("redirect")) {
				if (this.http != null) {
					value = this.http.s().U();
				}
			}
			else if (name.Equals("buffer")) {
				if (this.http != null) {
					value = "" + this.http.s().o();
				}
			}
			string result = value;
			return result;
		}
		public override CHM UC(string pattern, bool flag) {
			if (pattern == null) {
				pattern = "*";
			}
			CHM names = new CHM();
			// The listed names are fixed and do not depend on the pattern.
			string[] attributes = new string[4];
			attributes[0] = "writefile";
			attributes[1] = "header";
			attributes[2] = "redirect";
			attributes[3] = "statuscode";
			for (int i = 0; i < attributes.Length; i++) {
				names.Add(attributes[i]);
			}
			CHM result = names;
			return result;
		}
		public override void UZ(string attribute, string value) {
			string prefix = "";
			string name = attribute;
			int colon = attribute.IndexOf(':');
			if (colon != -1) {
				prefix = CMo.g(attribute, 0, colon).ToLower();
				name = CMo.X(attribute, colon + 1);
			}
			// This check is separate from the name checks below, so "header:statuscode" sets a
			// header and also sets the status code.
			if (prefix.Equals("header")) {
				if (this.http != null) {
					this.http.s().a(name, value);
				}
			}
			if (name.Equals("statuscode")) {
				if (this.http != null) {
					// The value is converted by CgM.k and cast to int before being set.
					this.http.s().q((int)CgM.k(value));
				}
			}
			else if (name.Equals("statusdescription")) {
				if (this.http != null) {
					this.http.s().m(value);
				}
			}
			else if (name.Equals("redirect")) {
				if (this.http != null) {
					// I/O failures from redirect and writefile are rethrown as context errors that
					// carry the original error's text.
					try {
						this.http.s().p(value);
					}
					catch (IOException ex) {
						throw new CoT("_response.redirect", "Could not redirect." + Cyk.u(ex));
					}
				}
			}
			else if (name.Equals("writefile")) {
				if (this.http != null) {
					// The file path is resolved against the context before the file is written to
					// the response.
					string path = Ceq.Lg(this.context, value);
					try {
						this.http.s().s(path);
					}
					catch (IOException ex) {
						throw new CoT("_response.writefile", "Could not write the file to response." + Cyk.u(ex));
					}
				}
			}
			else if (name.Equals("buffer")) {
				if (this.http != null) {
					this.http.s().e(CgM.d(value));
				}
			}
		}
	}
}
