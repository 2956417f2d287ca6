/*
 * Sets up a Ctt<IKU, IKR, IKM> client built with mode 2. It holds three CLQ instances for the base
 * hooks and a Cjj helper l primed with three OAuth endpoint strings. NP answers the key properties
 * itself, rejects a fixed set of names, then tries l before the base class. Before each request,
 * MW may pass a value from l to the base setter.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf.S3;
namespace fi240Q {
	internal partial class CGY : Ctt<IKU, IKR, IKM> {
		public CGY(object owner, object settings) : base(owner, settings, 2) {
			n = new CLQ();
			ewu = new CLQ();
			G = new CLQ();
			c = new IGF();
			l = new Cjj(null, settings, this);
			l.w("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
		}
		
		protected internal override IKU McX() {
			return new IKU();
		}
		
		protected internal override IKR Mcb() {
			return new IKR();
		}
		
		protected internal override IKM Mct() {
			return new IKM();
		}
		
		protected internal override CLQ McY() {
			return n;
		}
		
		protected internal override CLQ McV() {
			return ewu;
		}
		
		protected internal override CLQ McS() {
			return G;
		}
		
		public override void Za(string value) {
			c.A(value);
			base.Za(value);
		}
		
		public override string McW() {
			return c.r();
		}
		
		/// <summary>
		/// After the base reset, c is cleared and l is primed again with the constructor's three
		/// endpoint strings.
		/// </summary>
		public override void NN() {
			base.NN();
			c.v();
			l.w("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
		}
		
		protected internal override string NP(KWA property) {
			if (property.y("AccessKey")) {
				if (property.u()) {
					return McO();
				}
				n(property.D());
				return "";
			}
			if (property.y("SecretKey")) {
				if (property.u()) {
					return MMU();
				}
				this.tI(property.D());
				return "";
			}
			// These names are rejected with error 202 for reads and writes alike, before l or the
			// base class sees them.
			if (property.y("CopyPartRange") || property.y("EnableTransferAcceleration") || property.y("IncludePartMD5") || property.y("MaxParts") || property.y("PartNumberMarker") || property.y("ProductToken") || property.y("ResponseCacheControl") || property.y("ResponseContentDisposition") || property.y("ResponseContentEncoding") || property.y("ResponseContentLanguage") || property.y("ResponseContentType") || property.y("ResponseExpires") || property.y("SessionToken") || property.y("SimpleUploadLimit") || property.y("UserToken") || property.y("UseServerSideEncryption") || property.y("UseTransferAcceleration")) {
				throw new IUF(202, string.Concat("Unknown config property name \"", property.B(), "\"."));
			}
			if (l != null && l.F(property)) {
				return l.h(property);
			}
			// A LogLevel write also goes to l but still falls through, so the base class applies
			// it too.
			if (property.y("LogLevel") && !property.u()) {
				l.h(property);
			}
			return base.NP(property);
		}
		
		protected internal override void MW(string path, int option, byte[] body, int bodyLength, bool retry) {
			// Runs only when l.Q() holds and c.y() is 0, calling l.B(false) first if l.e() is
			// true; base.Za is called directly, so c is not given l's value.
			if (l.Q() && c.y() == 0) {
				if (l.e()) {
					l.B(false);
				}
				base.Za(l.T());
			}
			base.MW(path, option, body, bodyLength, retry);
		}
		
		public override void d(int code, string name, string target, long size, string detail, string extra, string context) {
		}
	}
}
