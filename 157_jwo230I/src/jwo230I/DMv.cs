/*
 * Event handler that reads a WSDL document, in the 1.1 layout under /definitions or the 2.0 layout
 * under /description, into lists of DMD trees. F and P keep a slash-separated path of the open
 * elements' unprefixed names. F matches that path against literal element paths and appends DMD
 * nodes either to a list or to the last node of the parent's list, so each child relies on its
 * parent's branch having already run. Schema imports, namespace prefixes and the target namespace
 * are recorded on the way, and every tag is then handed to the DMY base. R feeds the text and
 * turns any error left in Y into a thrown wv.
 */
using System;
namespace jwo230I {
	internal class DMv : DMY, vj {
		/// <summary>
		/// Slash-joined unprefixed names of the open elements, such as /definitions/message/part,
		/// compared against the literals in F.
		/// </summary>
		private DDv path = null;
		private fgH<string, string> prefixByNamespace = null;
		private fgH<string, DfS<string>> prefixesByNamespace = null;
		/// <summary>
		/// Import namespace mapped to schema location; DMw reads it to decide which remote .xsd
		/// files to download.
		/// </summary>
		private fgH<string, string> schemaImports = null;
		private DfS<DMD> messages = null;
		private DfS<DMD> portTypes = null;
		private DfS<DMD> interfaces = null;
		private DfS<DMD> bindings = null;
		private DfS<DMD> services = null;
		private string targetNamespace = null;

		public DMv(fbM settings, DNq connection, DMH cache) : base(settings, connection, cache) {
			k = new TgS(this);
			this.path = new DDv();
			this.prefixByNamespace = new fgH<string, string>();
			this.prefixesByNamespace = new fgH<string, DfS<string>>();
			this.schemaImports = new fgH<string, string>();
			this.messages = new DfS<DMD>();
			this.portTypes = new DfS<DMD>();
			this.interfaces = new DfS<DMD>();
			this.bindings = new DfS<DMD>();
			this.services = new DfS<DMD>();
			k.C(this);
			k.R(false);
			k.k(false);
		}
		public void M(string content) {
			this.R(content.ToCharArray(), 0, content.Length);
		}
		/// <summary>
		/// After k.H has consumed the characters, a non-null Y is first given to I.Tw and then
		/// rethrown: unchanged when it is a wv, otherwise wrapped as wv("500", message, Y).
		/// </summary>
		public void R(char[] buffer, int offset, int count) {
			k.H(buffer, offset, count);
			bool succeeded = this.Y == null;
			if (!succeeded) {
				this.I.Tw(this.Y);
				succeeded = !(this.Y is wv);
				if (!succeeded) {
					throw (wv) this.Y;
				}
				throw new wv("500", Hw.ta(this.Y), this.Y);
			}
		}
		public DfS<DMD> R() {
			DfS<DMD> result = this.messages;
			return result;
		}
		public DfS<DMD> g() {
			DfS<DMD> result = this.portTypes;
			return result;
		}
		public fgH<string, string> M() {
			fgH<string, string> result = this.schemaImports;
			return result;
		}
		public void ii(string text) {
		}
		public void iq(string text) {
		}
		public void uj(int code, string text) {
		}
		public void uT(string name, string[] values) {
		}
		public void iA(string text) {
		}
		public void iG(string text) {
		}
		public void ix(string text) {
		}
		public void uw(string name, string value) {
		}
		public void uN(string name, string value) {
		}
		/// <summary>
		/// Works on the unprefixed name, so "wsdl:message" and "message" both match
		/// "/definitions/message".
		/// </summary>
		public void F(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			string name = this.StripPrefix(qualifiedName);
			this.path.Kh("/" + name);
			// For each attribute whose k.n is "xmlns", the k.p and k.W values go into
			// prefixByNamespace and are appended to a list in prefixesByNamespace. That list is
			// created on first use, so it keeps every value seen for the key.
			for (int index = 0; index < k.e(); index++) {
				if ("xmlns".Equals(k.n(index))) {
					this.prefixByNamespace.xK(k.p(index), k.W(index));
					if (!this.prefixesByNamespace.ContainsKey(k.p(index))) {
						this.prefixesByNamespace.xK(k.p(index), new DfS<string>());
					}
					this.prefixesByNamespace.t(k.p(index)).Add(k.W(index));
				}
				// Each path test requires path.b(literal) to be 0 and path.b() to equal the
				// literal's length, so only that exact element matches and deeper ones fall
				// through. The 1.1 and 2.0 import branches differ only in reading schemaLocation
				// or location, and an import whose namespace or location fails the Hw.Fe check is
				// not recorded.
				if (this.path.b("/definitions") == 0 && this.path.b() == "/definitions".Length) {
					if ("targetNamespace".Equals(k.W(index))) {
						this.targetNamespace = k.p(index);
					}
				}
				else if (this.path.b("/definitions/types/schema/import") == 0 && this.path.b() == "/definitions/types/schema/import".Length) {
					string importNamespace = ReadAttribute(k, "namespace");
					string location = ReadAttribute(k, "schemaLocation");
					if (!(Hw.Fe(importNamespace) || Hw.Fe(location))) {
						this.schemaImports.xK(importNamespace, location);
					}
				}
				else if (this.path.b("/description") == 0 && this.path.b() == "/description".Length) {
					if ("targetNamespace".Equals(k.W(index))) {
						this.targetNamespace = k.p(index);
					}
				}
				else if (this.path.b("/description/types/schema/import") == 0 && this.path.b() == "/description/types/schema/import".Length) {
					string importNamespace = ReadAttribute(k, "namespace");
					string location = ReadAttribute(k, "location");
					if (!(Hw.Fe(importNamespace) || Hw.Fe(location))) {
						this.schemaImports.xK(importNamespace, location);
					}
				}
			}
			// This element dispatch runs once per start tag, after the attribute loop. Part,
			// operation, port and endpoint nodes attach to the node returned by I() on their
			// parent list, which relies on the enclosing element having been seen first.
			if (this.path.b("/definitions/message") == 0 && this.path.b() == "/definitions/message".Length) {
				DMD message = new DMD();
				message.m = ReadAttribute(k, "name");
				this.messages.Add(message);
			}
			else if (this.path.b("/definitions/message/part") == 0 && this.path.b() == "/definitions/message/part".Length) {
				// Every attribute of the part is copied into part.S keyed by k.W, and m is set to
				// the fixed string "part" instead of the part's name.
				DMD message = this.messages.I();
				DMD part = new DMD();
				part.m = "part";
				int count = k.e();
				for (int index = 0; index < count; index++) {
					part.S.xK(k.W(index), k.p(index));
				}
				message.t.Add(part);
			}
			else if (this.path.b("/definitions/portType") == 0 && this.path.b() == "/definitions/portType".Length) {
				DMD portType = new DMD();
				portType.m = ReadAttribute(k, "name");
				this.portTypes.Add(portType);
			}
			else if (this.path.b("/definitions/portType/operation") == 0) {
				DMD portType = this.portTypes.I();
				if (this.path.b() == "/definitions/portType/operation".Length) {
					DMD operation = new DMD();
					operation.m = ReadAttribute(k, "name");
					portType.t.Add(operation);
				}
				else if (this.path.b() > "/definitions/portType/operation".Length) {
					DMD operation = portType.t.I();
					DMD child = new DMD();
					child.m = name;
					int count = k.e();
					for (int index = 0; index < count; index++) {
						child.S.xK(k.W(index), k.p(index));
					}
					operation.t.Add(child);
				}
			}
			else if (this.path.b("/description/interface") == 0 && this.path.b() == "/description/interface".Length) {
				DMD serviceInterface = new DMD();
				serviceInterface.m = ReadAttribute(k, "name");
				this.interfaces.Add(serviceInterface);
			}
			else if (this.path.b("/description/interface/operation") == 0) {
				DMD serviceInterface = this.interfaces.I();
				if (this.path.b() == "/description/interface/operation".Length) {
					DMD operation = new DMD();
					operation.m = ReadAttribute(k, "name");
					serviceInterface.t.Add(operation);
				}
				else if (this.path.b() > "/description/interface/operation".Length) {
					DMD operation = serviceInterface.t.I();
					DMD child = new DMD();
					child.m = name;
					int count = k.e();
					for (int index = 0; index < count; index++) {
						child.S.xK(k.W(index), k.p(index));
					}
					operation.t.Add(child);
				}
			}
			else if (this.path.b("/definitions/binding") == 0 && this.path.b() == "/definitions/binding".Length) {
				DMD binding = new DMD();
				binding.m = ReadAttribute(k, "name");
				int count = k.e();
				for (int index = 0; index < count; index++) {
					binding.S.xK(k.W(index), k.p(index));
				}
				this.bindings.Add(binding);
			}
			else if (this.path.b("/description/binding") == 0 && this.path.b() == "/description/binding".Length) {
				DMD binding = new DMD();
				binding.m = ReadAttribute(k, "name");
				int count = k.e();
				for (int index = 0; index < count; index++) {
					binding.S.xK(k.W(index), k.p(index));
				}
				this.bindings.Add(binding);
			}
			else if (this.path.b("/definitions/binding/operation") == 0 && this.path.b() == "/definitions/binding/operation".Length) {
				DMD binding = this.bindings.I();
				DMD operation = new DMD();
				operation.m = ReadAttribute(k, "name");
				binding.t.Add(operation);
			}
			else if (this.path.b("/description/binding/operation") == 0 && this.path.b() == "/description/binding/operation".Length) {
				DMD binding = this.bindings.I();
				DMD operation = new DMD();
				operation.m = this.StripPrefix(ReadAttribute(k, "ref"));
				operation.b = this.GetPrefix(ReadAttribute(k, "ref"));
				binding.t.Add(operation);
			}
			else if (this.path.b("/definitions/service") == 0 && this.path.b() == "/definitions/service".Length) {
				DMD service = new DMD();
				service.m = ReadAttribute(k, "name");
				this.services.Add(service);
			}
			else if (this.path.b("/description/service") == 0 && this.path.b() == "/description/service".Length) {
				DMD service = new DMD();
				service.m = ReadAttribute(k, "name");
				int count = k.e();
				for (int index = 0; index < count; index++) {
					service.S.xK(k.W(index), k.p(index));
				}
				this.services.Add(service);
			}
			else if (this.path.b("/definitions/service/port") == 0 && this.path.b() == "/definitions/service/port".Length) {
				DMD service = this.services.I();
				DMD port = new DMD();
				port.m = ReadAttribute(k, "name");
				int count = k.e();
				for (int index = 0; index < count; index++) {
					port.S.xK(k.W(index), k.p(index));
				}
				service.t.Add(port);
			}
			else if (this.path.b("/definitions/service/port/address") == 0 && this.path.b() == "/definitions/service/port/address".Length) {
				DMD port = this.services.I().t.I();
				if (!Hw.Fe(ReadAttribute(k, "location"))) {
					port.S.xK("location", ReadAttribute(k, "location"));
				}
			}
			else if (this.path.b("/description/service/endpoint") == 0 && this.path.b() == "/description/service/endpoint".Length) {
				DMD service = this.services.I();
				DMD endpoint = new DMD();
				endpoint.m = ReadAttribute(k, "name");
				int count = k.e();
				for (int index = 0; index < count; index++) {
					endpoint.S.xK(k.W(index), k.p(index));
				}
				service.t.Add(endpoint);
			}
			// Runs after the WSDL bookkeeping so the base class also sees every element, including
			// those inside types.
			base.F(namespaceUri, localName, qualifiedName, isEmpty);
		}
		public void P(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			string name = this.StripPrefix(qualifiedName);
			// Removes the unprefixed name plus its slash. XML requires end tags to match their
			// start tags, so this undoes exactly what F added.
			this.path.Q(this.path.b() - (name.Length + 1));
			base.P(namespaceUri, localName, qualifiedName, isEmpty);
		}
		public void iu(string text) {
			base.iu(text);
		}
		/// <summary>
		/// Passes the index after the first colon to DDE.vj; a name without a colon is returned as
		/// is.
		/// </summary>
		private string StripPrefix(string qualifiedName) {
			string result;
			bool unprefixed = qualifiedName.IndexOf(':') == -1;
			if (!unprefixed) {
				result = DDE.vj(qualifiedName, qualifiedName.IndexOf(':') + 1);
			}
			else {
				result = qualifiedName;
			}
			return result;
		}
		/// <summary>
		/// Counterpart of StripPrefix that passes 0 up to the first colon to DDE.M. With no colon
		/// it returns the whole name, not an empty string.
		/// </summary>
		private string GetPrefix(string qualifiedName) {
			string result;
			bool unprefixed = qualifiedName.IndexOf(':') == -1;
			if (!unprefixed) {
				result = DDE.M(qualifiedName, 0, qualifiedName.IndexOf(':'));
			}
			else {
				result = qualifiedName;
			}
			return result;
		}
		/// <summary>
		/// Linear scan of the current attributes that returns reader.p at the first index whose
		/// reader.W equals attributeName. An absent attribute yields "" rather than null, which
		/// callers test with Hw.Fe.
		/// </summary>
		private static string ReadAttribute(TgS reader, string attributeName) {
			string value = "";
			for (int index = 0; index < reader.e(); index++) {
				if (reader.W(index).Equals(attributeName)) {
					value = reader.p(index);
					break;
				}
			}
			string result = value;
			return result;
		}
	}
}
