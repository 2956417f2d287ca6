/*
 * Resets an instance to a fixed set of defaults: the override C takes no input, returns nothing,
 * and assigns a literal to each field it names on the inherited Ji state, replacing whatever value
 * was there before.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Management;
using System.Windows.Forms;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.Transactions;

namespace frp240r {
	internal sealed partial class Jq : Ji {
		
		/// <summary>
		/// Each call overwrites the listed fields unconditionally, so calling it after other
		/// assignments discards them, while fields not named here keep their current values.
		/// </summary>
		public override void C()
		{
			this.v = true;
			this.t = "Basic";
			this.xp = false;
			this.f = false;
			this.q = "";
			this.x = "";
			this.e = "NORTHERNVIRGINIA";
			this.g = "";
			this.o = "";
			this.I = "";
			this.xr = "";
			this.s = 0;
			this.S = "";
			this.Y = "";
			this.h = "";
			// The %APPDATA% token is stored exactly as written; nothing in this method expands it
			// into a real path.
			this.xy = "%APPDATA%\\EvdeFen\\Redshift Data Provider";
			this.D = false;
			this.xz = "";
			this.y = 600;
			this.za = "";
			this.K = "";
			this.P = "";
			this.A = "";
			this.n = "";
			this.p = false;
			this.L = false;
			this.c = "";
			this.i = 0;
			this.R = "";
			this.B = "NONE";
			this.zg = "";
			this.d = "";
			this.zn = false;
			this.zs = false;
			this.zw = "GETANDREFRESH";
			this.u = "DML";
			this.k = false;
			this.zx = 255;
			this.Z = "%APPDATA%\\EvdeFen\\Redshift Data Provider\\Schema";
			this.qt = "";
			this.qq = "";
			this.N = false;
			this.aaa = false;
			this.aab = false;
			// Several number-like values are kept as strings, such as this "-1" and later "5439"
			// and "22", while others such as 600 and 16000 are integer literals.
			this.qx = "-1";
			this.aac = true;
			this.aad = 16000;
			this.aae = -1;
			this.qe = "100MB";
			this.aaf = -1;
			this.qg = "";
			this.qo = "";
			this.qI = "";
			this.qv = "";
			// The %DSN% token is also left unsubstituted in this literal.
			this.qS = "registry://%DSN%";
			this.qY = "";
			this.qh = "";
			this.X = false;
			this.ql = "";
			this.qm = "";
			this.qw = "";
			this.qK = "5439";
			this.qP = "BASIC";
			this.aag = true;
			this.qA = "";
			this.qn = "";
			this.aah = 80;
			this.qc = "";
			this.qR = "AUTO";
			this.qB = "";
			this.W = true;
			this.aai = false;
			this.qF = "default";
			this.qd = "";
			this.qJ = "";
			this.qu = "";
			this.qZ = "";
			this.xt = "";
			this.xq = "Password";
			this.xx = "";
			this.xe = "";
			this.xg = "*";
			this.xo = "PEMKEY_FILE";
			this.xI = "";
			this.xv = "22";
			this.xS = "";
			this.xY = "";
			this.xh = "";
			this.xl = "";
			this.xm = "";
			this.xw = "*";
			this.xK = "USER";
			this.xP = "";
			this.xA = "";
			this.xn = "";
			this.xc = "";
			this.aaj = false;
			this.xR = "";
			this.a = 10;
			this.xB = "";
			this.aak = false;
			this.xF = "";
			this.aal = false;
			this.aam = true;
			this.aan = false;
			this.xd = "1";
			this.xJ = "";
			this.xu = "";
		}
		
	}

}
