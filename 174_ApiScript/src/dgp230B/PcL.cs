/*
 * Parses one cache or connection setting; a value of -1, false or null means that setting was not
 * given.
 */
namespace dgp230B {

	public class PcL : PHR {
		private int maxConnections = -1;
		private bool schemaCache = false;
		private bool connectionSchemaCache = false;
		private string cacheTarget = null;

		public PcL(PNj parser, Hs context) : base (context) {
			m(parser);
		}

		private PcL(Hs context) : base (context) {
		}

		/// <summary>
		/// Skips the leading token and branches on the next one. CONNECTION SCHEMA CACHE and SCHEMA
		/// CACHE set flags, and MAX CONNECTIONS reads an integer. Any other token becomes
		/// cacheTarget and must be followed by parser.U() returning true.
		/// </summary>
		public void m(PNj parser) {
			parser.X();
			var token = parser.o();
			if(token.G("CONNECTION")) {
				parser.X();
				parser.t("SCHEMA");
				parser.t("CACHE");
				connectionSchemaCache = true;
			} else if(token.G("SCHEMA")) {
				parser.X();
				parser.t("CACHE");
				schemaCache = true;
			} else if(token.G("MAX")) {
				parser.X();
				parser.t("CONNECTIONS");
				try {
					token = parser.X();
					// A non-numeric or out-of-range value makes Int32.Parse throw, which is
					// reported as a syntax error naming that token.
					maxConnections = global::System.Int32.Parse(token.cik);
				} catch(global::System.Exception) {
					throw parser.q(PFa.m("Syntax error near [{0}]. Expected an integer value.", new object[]{token.cik}));
				}
			} else {
				parser.X();
				cacheTarget = token.cik;
				if(!parser.U()) {
					throw parser.q(PFa.m("Syntax error near [{0}]", new object[]{token.cik}));
				}
			}
		}

		public bool k() {
			bool result = schemaCache;
			return result;
		}

		public bool c() {
			bool result = connectionSchemaCache;
			return result;
		}

		public string D() {
			var result = cacheTarget;
			return result;
		}

		public int o() {
			int result = maxConnections;
			return result;
		}

		/// <summary>
		/// The private constructor is used so the parser is not run again.
		/// </summary>
		public override object Ag() {
			var copy = new PcL((Hs)null);
			copy.TA(this);
			object result = copy;
			return result;
		}

		protected override void TA(PHR source) {
			base.TA(source);
			PcL other = (PcL)source;
			schemaCache = other.schemaCache;
			connectionSchemaCache = other.connectionSchemaCache;
			cacheTarget = other.cacheTarget;
			maxConnections = other.maxConnections;
		}

		public override void TN(PHI visitor) {
		}
	}
}
