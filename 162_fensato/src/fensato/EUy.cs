/*
 * Holds connection settings as public fields that EUW reads. The private constructor leaves
 * creation to Y. Y reads each setting from an IO envelope by key through JJ and converts the text
 * with PP helpers, giving values alongside such as 22 for SSHPort, 389 for LDAPPort and 5000 for
 * PageSize. ParseCertType and ParseConsistencyLevel turn text into numeric codes.
 */
namespace fensato {

	using System;

	internal class EUy {
		public static readonly string E = "VarintToString";
		public static readonly string l = "NullToUnSet";
		public static readonly string X = "ALLOWFILTERING";
		public static readonly string G = "CaseSensitivity";
		/// <summary>
		/// These two keys are private and read only inside Y.
		/// </summary>
		private static readonly string VersionKey = "version";
		private static readonly string ConsistencyLevelKey = "consistencylevel";
		public static readonly string A = "usejsonformat";
		public static readonly string P = "supportcolumnalias";
		public static readonly string dfs = "QueryPassthrough";
		public static readonly string T = "SupportEnhancedSql";
		public static readonly string J = "AggregationsSupported";
		public static readonly string I = "DataModel";
		public byte V;
		public string M;
		public int dft;
		/// <summary>
		/// Read from the database key. When PP.sz(F) is false, EUW.V sends USE with it after
		/// connecting.
		/// </summary>
		public string F;
		public string h;
		/// <summary>
		/// Read from Verbosity. ConfigureTransport turns on SSH packet logging at 5 or above.
		/// </summary>
		public int dfu;
		public string c;
		public string s;
		public int O;
		public string r;
		public string dfv;
		public string q;
		public string d;
		public string N;
		public int Q;
		public string v;
		public string B;
		public string k;
		public string z;
		public string lE;
		public string ll;
		public string lX;
		public string lG;
		/// <summary>
		/// Read by Authenticate to choose between the basic or dse, kerberos and ldap branches.
		/// </summary>
		public string lW;
		public string lU;
		public string lA;
		public string lP;
		public string lY;
		public int y;
		public string lT;
		public int dfz;
		public int dga;
		public int L;
		/// <summary>
		/// Read from UseSSH. It decides whether ConfigureTransport, Startup and SendRequest run the
		/// SSH steps.
		/// </summary>
		public bool dgb;
		public string lJ;
		public string lI;
		public int dgc;
		public string lM;
		public string lF;
		public string lh;
		public int K;
		public string lc;
		public string ls;
		public string lr;
		public bool dgd;
		public bool dge;
		public bool dgf;
		public bool w;
		/// <summary>
		/// Read from UseSSL. It decides between SSL mode EXPLICIT and NONE in ConfigureTransport.
		/// </summary>
		public bool g;
		/// <summary>
		/// Y never sets this. EUW registers for events only when it is true.
		/// </summary>
		public bool n = false;
		public EUh u;
		/// <summary>
		/// Page size sent with every EdP request. It is 5000 unless Y reads another value.
		/// </summary>
		public int dfw = 5000;
		/// <summary>
		/// Timeout passed to the transport. It stays 0 if reading Timeout throws in Y.
		/// </summary>
		public int S;
		public bool x = false;
		public bool dfx = false;
		/// <summary>
		/// Consistency code sent with requests. It starts at 1, and Y replaces it through
		/// ParseConsistencyLevel.
		/// </summary>
		public short i = 1;
		public bool dfy = true;
		public string lO = ".";
		public string lq = "Raw";

		/// <summary>
		/// Private, so only Y builds instances. Y then overwrites q, d and N with whatever JJ
		/// returns.
		/// </summary>
		private EUy() {
			q = "";
			d = "";
			N = "";
		}


		/// <summary>
		/// Host and port come from the caller, and everything else from the envelope. consistency
		/// is read early but converted only after the LDAP keys.
		/// </summary>
		internal static EUy Y(IO envelope, string host, int port) {
			EUy result = new EUy();
			result.M = host;
			result.dft = port;
			result.d = envelope.JJ("user");
			result.N = envelope.JJ("password");
			result.F = envelope.JJ("database");
			result.h = envelope.JJ("Logfile");
			result.dfu = PP.xM(envelope.JJ("Verbosity"), 1);
			result.c = envelope.JJ("maxlogfilesize");
			result.s = envelope.JJ("FirewallServer");
			result.O = PP.xM(envelope.JJ("FirewallPort"), -1);
			result.r = envelope.JJ("FirewallUser");
			result.dfv = envelope.JJ("FirewallPassword");
			result.q = envelope.JJ("FirewallType");
			result.V = PP.xx(envelope.JJ(VersionKey), 4);
			result.dfw = PP.xM(envelope.JJ("PageSize"), 5000);
			result.v = PP.xV(envelope.JJ("SSLClientCert"), "");
			result.B = PP.xV(envelope.JJ("SSLClientCertPassword"), "");
			result.k = PP.xV(envelope.JJ("SSLClientCertSubject"), "");
			string certType = PP.xV(envelope.JJ("SSLClientCertType"), "");
			result.Q = ParseCertType(certType);
			result.z = PP.xV(envelope.JJ("SSLServerCert"), "");
			result.x = PP.xy(envelope.JJ(EUy.G), false);
			result.dfx = PP.xy(envelope.JJ(EUy.X), false);
			result.dfy = PP.xy(envelope.JJ(EUy.A), true);
			string consistency = PP.xV(envelope.JJ(ConsistencyLevelKey), "");
			result.lE = PP.xV(envelope.JJ("KerberosKDC"), "");
			result.ll = PP.xV(envelope.JJ("KerberosRealm"), "");
			result.lX = PP.xV(envelope.JJ("kerberosspn"), "");
			result.lG = PP.xV(envelope.JJ("kerberoskeytabfile"), "");
			result.lW = PP.xV(envelope.JJ(""), "BASIC");
			result.lU = PP.xV(envelope.JJ("SearchBase"), "");
			result.lA = PP.xV(envelope.JJ("DefaultLDAPUser"), "");
			result.lP = PP.xV(envelope.JJ("LDAPPassword"), "");
			result.lY = PP.xV(envelope.JJ("LDAPServer"), "");
			result.y = PP.xM(envelope.JJ("LDAPPort"), 389);
			result.lT = PP.xV(envelope.JJ("SearchFilter"), "");
			result.i = ParseConsistencyLevel(consistency);
			result.dgd = PP.xy(envelope.JJ(EUy.l), false);
			result.dge = PP.xy(envelope.JJ(EUy.E), false);
			result.w = PP.xy(envelope.JJ(EUy.dfs), false);
			result.g = PP.xy(envelope.JJ("UseSSL"), false);
			result.dgf = PP.xy(envelope.JJ(EUy.J), true);
			result.dfz = PP.xM(envelope.JJ("defaultcolumnsize"), 2000);
			int[] array = VrN.Q(envelope, 7, null, null, false);
			result.dga = array[1];
			result.L = array[2];
			result.u = EUh.ZfT;
			// A failure while converting Timeout is swallowed, leaving S at its default 0.
			try {
				result.S = PP.xM(envelope.JJ("Timeout"), 30);
			} catch (Exception) {
			}

			result.lq = PP.xV(envelope.JJ(EUy.I), "Raw");
			result.dgb = PP.xy(envelope.JJ("UseSSH"), false);
			result.lJ = envelope.JJ("SSHAuthMode");
			result.lM = envelope.JJ("SSHUser");
			result.lF = envelope.JJ("SSHPassword");
			result.lI = envelope.JJ("SSHServer");
			result.dgc = PP.xM(envelope.JJ("SSHPort"), 22);
			result.lh = envelope.JJ("SSHServerFingerPrint");
			result.lc = envelope.JJ("SSHClientCert");
			result.K = PP.Bz(envelope.JJ("SSHClientCertType"));
			result.lr = envelope.JJ("SSHClientCertSubject");
			result.ls = envelope.JJ("SSHClientCertPassword");
			return result;
		}


		/// <summary>
		/// Returns 2 when PP.sz(value) is true. Otherwise the value goes through PP.Bz, the same
		/// converter used for SSHClientCertType.
		/// </summary>
		private static int ParseCertType(string value) {
			if (PP.sz(value)) {
				return 2;
			}

			return PP.Bz(value);
		}


		/// <summary>
		/// Maps consistency names to codes. For example, QUORUM gives 4, LOCAL_ONE gives 10 and ANY
		/// gives 0. Text where PP.sz is true and any unlisted name both give 1, the same as ONE.
		/// </summary>
		private static short ParseConsistencyLevel(string value) {
			if (PP.sz(value)) {
				return 1;
			}

			if (EEK.S(value, "ONE")) {
				return 1;
			}

			if (EEK.S(value, "TWO")) {
				return 2;
			}

			if (EEK.S(value, "THREE")) {
				return 3;
			}

			if (EEK.S(value, "QUORUM")) {
				return 4;
			}

			if (EEK.S(value, "ALL")) {
				return 5;
			}

			if (EEK.S(value, "LOCAL_QUORUM")) {
				return 6;
			}

			if (EEK.S(value, "EACH_QUORUM")) {
				return 7;
			}

			if (EEK.S(value, "SERIAL")) {
				return 8;
			}

			if (EEK.S(value, "LOCAL_SERIAL")) {
				return 9;
			}

			if (EEK.S(value, "LOCAL_ONE")) {
				return 10;
			}

			if (EEK.S(value, "ANY")) {
				return 0;
			}

			return 1;
		}
	}
}
