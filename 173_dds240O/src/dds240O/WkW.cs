/*
 * Adds signature properties to the transform and filter base, read and written through the
 * string-keyed Gc dispatcher, and passes log, error and progress callbacks on to an owner that is
 * a WUX. The signature object holds the identifier, the XML, the key information and the signer
 * certificates. Gc maps each property name onto one of these and hands any other name to the base.
 * ppG restores the defaults and sets filter mode 2.
 */
using EvdeFen.AmazonDynamoDB;

namespace dds240O {
	internal sealed class WkW : Wkd {
		private int version;
		private int relationship;
		private bool busy;
		private Wmy signature = new Wmy();
		private IIk references = new IIk();
		private WLk basePath = new WLk();
		private IIW namespaceMap = new IIW();
		private dRs pending = new dRs();
		private WUX listener = null;

		/// <summary>
		/// When the owner is not a WUX, listener stays null and the callback overrides below do
		/// nothing.
		/// </summary>
		public WkW(object owner, object context) : base(owner, context) {
			if (owner is WUX) {
				listener = (WUX)owner;
			}
			// The base constructors also call the virtual ppG, so this override has already run
			// once before this call; reset errors of type WIk are swallowed.
			try {
				ppG();
			} catch (WIk) {
			}
			busy = false;
		}

		/// <summary>
		/// For each settable name, a true request.a() returns the current value; otherwise
		/// request.d() is stored and an empty string is returned.
		/// </summary>
		protected internal override string Gc(IWP request) {
			if (request.F("SignatureID")) {
				if (request.a()) {
					return a();
				}
				P(request.d());
				return "";
			}
			if (request.F("SignatureXML")) {
				if (request.a()) {
					return l();
				}
				Q(request.d());
				return "";
			}
			if (request.F("KeyInfoXML")) {
				if (request.a()) {
					return signature.g.P.R();
				}
				signature.g.P.J(request.d());
				return "";
			}
			if (request.F("KeyName")) {
				if (request.a()) {
					return signature.g.q.R();
				}
				signature.g.q.J(request.d());
				return "";
			}
			if (request.F("SignatureRelationship")) {
				if (request.a()) {
					return relationship.ToString();
				}
				relationship = request.s();
				return "";
			}
			if (request.F("SignerCertCount") && request.a()) {
				return signature.g.H.x().ToString();
			}
			if (request.F("SignerCertEncoded") && request.a()) {
				int index = request.m();
				// An index out of range yields an empty string instead of an exception, so with
				// three certificates index 3 returns "".
				if (index < 0 || index >= signature.g.H.x()) {
					return "";
				}
				return signature.g.H.Y(index);
			}
			if (request.F("WSTrustXMLSig")) {
				if (request.a()) {
					return string.Concat(signature.iyk);
				}
				signature.iyk = request.R();
				return "";
			}
			return base.Gc(request);
		}

		public override void K(int code, string message) {
			if (listener != null) {
				listener.AI(code, message);
			}
		}

		public void B(string message, bool flag) {
			if (listener != null) {
				listener.Az(message, flag);
			}
		}

		public override void pXO(string message) {
			if (listener != null) {
				listener.pLW(message);
			}
		}

		public override void Oj(long bytes, int percent, int eventType, bool[] cancel) {
			if (listener != null) {
				listener.Lz(bytes, percent, eventType, cancel);
			}
		}

		public string a() {
			return signature.k.R();
		}

		public string l() {
			return signature.y.R();
		}

		public void P(string value) {
			signature.k.J(value);
		}

		public void Q(string value) {
			signature.y.J(value);
		}

		public override void ppG() {
			base.ppG();
			version = 1;
			relationship = 0;
			if (signature == null) {
				signature = new Wmy();
			}
			if (references == null) {
				references = new IIk();
			}
			if (namespaceMap == null) {
				namespaceMap = new IIW();
			}
			if (basePath == null) {
				basePath = new WLk();
			}
			references.a();
			namespaceMap.B();
			// This runs after the base reset, which set the filter mode to 0; mode 2 makes
			// IsSuppressed return false, so every parse event is passed on.
			E(2);
			signature.ppy();
			signature.R(((Wkt)this).P());
			basePath.J("/");
		}
	}
}
