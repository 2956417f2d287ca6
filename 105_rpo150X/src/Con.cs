/*
 * Exposes the current HTTP request as an item that is mostly read-only. An optional prefix before
 * the first colon picks the source: none for general values or the body, qstring or querystring,
 * form, server, auth for the authentication flag, and other for the application path. Listing
 * returns prefixed query, form and server names plus body, filtered by the pattern; transfer is
 * the only writable name. Without an HTTP object, reads return null and listing is empty.
 */
namespace rpo150X {
	using System;
	using System.IO;

	internal sealed class Con : Cou {

		private CSW http = null;

		public Con() {
			this.http = Cpe.e();
			base.P = "_request";
		}
		/// <summary>
		/// The pattern is ignored; a fresh request view is returned.
		/// </summary>
		public override Col Ui(string pattern, bool flag) {
			Con request = new Con();
			Col result = request;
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
			if (this.http != null) {
				CSl request = this.http.k();
				if (prefix.Equals("")) {
					// The bare name body in any casing returns the request body directly, and a
					// read failure is rethrown as a context error.
					if (attribute.ToLower().Equals("body")) {
						try {
							return request.F();
						}
						catch (IOException ex) {
							throw new CoT("_request.body", "Could not read request body." + Cyk.u(ex));
						}
					}
					value = request.M(name);
				}
				else if (prefix.Equals("qstring") || prefix.Equals("querystring")) {
					value = request.F(name);
				}
				else if (prefix.Equals("form")) {
					value = request.E(name);
				}
				else if (prefix.Equals("server")) {
					value = request.y(name);
				}
				else if (prefix.Equals("auth")) {
					// auth and other answer one name each; any other name under them, and any
					// unknown prefix, reads as null.
					if (name.ToLower().Equals("isauthenticated")) {
						value = "" + request.q();
					}
				}
				else if (prefix.Equals("other")) {
					if (name.ToLower().Equals("applicationpath")) {
						// A null application path reads as an empty string.
						value = request.A() ?? "";
					}
				}
			}
			return value;
		}
		public override CHM UC(string pattern, bool flag) {
			if (pattern == null) {
				pattern = "*";
			}
			CHM names = new CHM();
			string name = "";
			// body is listed only when an HTTP object exists and the name matches the pattern.
			string[] fixedNames = new string[1];
			fixedNames[0] = "body";
			if (this.http != null) {
				string[] queryNames = this.http.k().T();
				for (int i = 0; i < queryNames.Length; i++) {
					name = "qstring:" + queryNames[i];
					if (CXH.W(name, pattern)) {
						names.Add(name);
					}
				}
				string[] formNames = this.http.k().e();
				for (int i = 0; i < formNames.Length; i++) {
					name = "form:" + formNames[i];
					if (CXH.W(name, pattern)) {
						names.Add(name);
					}
				}
				string[] serverNames = this.http.k().p();
				for (int i = 0; i < serverNames.Length; i++) {
					name = "server:" + serverNames[i];
					if (CXH.W(name, pattern)) {
						names.Add(name);
					}
				}
				for (int i = 0; i < fixedNames.Length; i++) {
					string fixedName = fixedNames[i];
					if (CXH.W(fixedName, pattern)) {
						names.Add(fixedName);
					}
				}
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
			// transfer is accepted with or without a prefix and is ignored when no HTTP object
			// exists; every other name throws.
			if (name.Equals("transfer")) {
				if (this.http != null) {
					this.http.k().P(value);
				}
			}
			else {
				throw new CoT("rsb:item", "You cannot set this attribute of the http request.");
			}
		}
	}
}
