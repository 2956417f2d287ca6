/*
 * Resets a settings object to fixed defaults: eT overrides k from eD and assigns one value to each
 * field it lists, mostly empty strings and false flags plus a few preset words and numbers.
 * Calling k after other values are set overwrites them.
 */
namespace owo240q {
	using System.Data.Common;
	using System.Web;

	using EvdeFen.ODBCm;

	internal sealed partial class eT : eD {
		/// <summary>
		/// Every assignment is unconditional and reads no existing state, so repeated calls give
		/// the same result.
		/// </summary>
		public override void k() {
			this.w = "";
			this.v = false;
			this.n = false;
			this.y = "";
			this.a = 300;
			this.C = "OAuth";
			this.R = false;
			this.t = "";
			this.o = "";
			this.qt = "Auto";
			this.J = 0;
			this.Q = "DEFAULT";
			this.p = "";
			this.U = "";
			this.qu = "";
			// The %APPDATA% token is stored as literal text; nothing in this method expands it.
			this.qv = "%APPDATA%\\EvdeFen\\Snowflake Data Provider";
			this.D = false;
			this.B = "";
			this.T = 600;
			this.qw = "";
			// This path sits inside the qv folder, so changing one default without the other
			// separates them.
			this.x = "%APPDATA%\\EvdeFen\\Snowflake Data Provider\\CredentialsFile.txt";
			this.i = "";
			this.s = "";
			this.qx = "";
			this.X = false;
			this.qy = "";
			this.qz = "";
			this.M = "";
			this.ri = "";
			this.h = "";
			this.rm = 0;
			this.E = "";
			this.N = "NONE";
			this.ro = "";
			this.rz = false;
			this.ud = false;
			this.O = false;
			this.z = "GETANDREFRESH";
			this.H = 255;
			this.yw = "%APPDATA%\\EvdeFen\\Snowflake Data Provider\\Schema";
			this.yy = "";
			this.yC = "";
			this.e = false;
			this.S = false;
			// yt holds -1 as text, while ug and ul hold -1 as integers.
			this.yt = "-1";
			this.c = true;
			this.G = 16000;
			this.ug = -1;
			this.yo = "100MB";
			this.ul = -1;
			this.yg = "5";
			this.ur = false;
			this.j = false;
			this.P = false;
			this.yQ = "";
			this.yp = "";
			this.yU = "";
			this.yJ = "None";
			this.yR = "";
			this.yB = "";
			this.yk = "";
			this.yx = "";
			this.yi = "";
			// The %DSN% token is kept literal, like %APPDATA%.
			this.ys = "registry://%DSN%";
			this.yv = "";
			this.yl = "";
			this.uw = false;
			this.yd = "";
			this.vn = 5000;
			this.yM = "";
			this.yA = "";
			this.yh = "";
			this.yE = "";
			this.yN = "*";
			this.yf = "USER";
			this.yz = "";
			this.Cw = "BASIC";
			this.wb = true;
			this.Cy = "";
			this.CC = "";
			this.wd = 80;
			this.Ct = "";
			this.Co = "AUTO";
			this.Cg = "";
			this.wg = false;
			this.b = false;
			this.wj = false;
			this.wn = false;
			this.CQ = "";
			this.Cp = "";
			this.CU = "";
			this.CJ = "";
			this.CR = "";
			this.wo = 240;
			this.CB = "";
			this.Ck = "";
			this.Cx = "";
			this.Ci = "";
			this.Cs = "";
			this.wr = 120;
			this.ws = false;
			this.Cv = "";
			this.Cl = "";
			this.K = true;
			this.Cd = "1";
			this.CM = "";
			// Fields not listed in k keep their current values through a reset.
			this.CA = "";
		}
	}
}
