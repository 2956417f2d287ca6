/*
 * Resets a connection-properties object to a fixed starting state: ApplyDefaults assigns a literal
 * value to every field it touches, mixing booleans, integers and strings, and nothing else in the
 * file reads or changes them.
 */
using System.Windows.Forms;

namespace DataProviders {
  #region Connection Mapping

  internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
  #region AUTOGEN SETTINGS
    /// <summary>
    /// Each assignment is a constant and none reads another field, so the order of the lines does
    /// not matter; calling this overwrites any values set earlier, and repeated calls yield the
    /// same state.
    /// </summary>
    public override void ApplyDefaults() {
			this.a = true;
			this.sf = "";
			this.x = 300;
			this.sm = "PersonalAccessToken";
			this.Y = false;
			this.r = "";
			this.P = "NORTHERNVIRGINIA";
			this.sn = "";
			this.v = "";
			this.B = "";
			this.sr = "";
			this.C = "";
			this.k = "";
			this.S = "";
			this.h = "";
			this.t = "";
			this.sy = 0;
			this.G = "";
			this.E = "";
			this.sz = "";
			// The verbatim string keeps backslashes literal, and the %APPDATA% token is stored as
			// plain text here, not expanded.
			this.tl = @"%APPDATA%\CData\Databricks Data Provider";
			this.g = false;
			this.U = "";
			this.c = 600;
			this.tm = "";
			this.w = "hive_metastore";
			this.K = true;
			this.tr = "DBFS";
			// Several numeric-looking defaults, such as "-1", "1048576" and "100MB", are strings,
			// while others like 300 and 600 are integers.
			this.Q = "-1";
			this.F = "";
			this.vj = "";
			this.j = "1048576";
			this.Z = "";
			this.oM = "DESCRIBE";
			this.O = true;
			this.X = false;
			this.oo = "";
			this.s = 0;
			this.or = "";
			this.oP = "NONE";
			this.oL = "";
			this.ov = "";
			this.vk = false;
			this.oB = "GETANDREFRESH";
			this.wv = 255;
			this.on = @"%APPDATA%\CData\Databricks Data Provider\Schema";
			this.oC = "";
			this.ok = "";
			this.xm = false;
			this.xv = false;
			this.oS = "-1";
			this.yh = true;
			this.ym = 16000;
			this.D = -1;
			this.oh = "100MB";
			this.yr = -1;
			this.ot = "";
			this.oG = "";
			this.oE = "";
			this.od = "";
			this.oa = "WorkspaceLevel";
			this.oU = "";
			// The %DSN% token is likewise stored unexpanded.
			this.oy = @"registry://%DSN%";
			this.ow = "";
			this.oi = "";
			this.b = false;
			this.oQ = "";
			this.oF = "";
			this.ox = "8";
			this.oj = "BASIC";
			this.N = true;
			this.oZ = "";
			this.rM = "";
			this.ze = 80;
			this.ro = "";
			this.rr = "AUTO";
			this.rP = "";
			this.rL = "";
			this.zl = true;
			this.e = false;
			this.H = false;
			this.zr = false;
			this.rv = "";
			this.rB = "";
			this.rn = "";
			this.rC = "UTC";
			this.rk = "";
			this.rS = "";
			this.rh = "*";
			this.rt = "USER";
			this.rG = "";
			this.zs = false;
			this.rE = "";
			this.zv = 60;
			this.rd = "";
			this.aaa = false;
			this.aab = false;
			this.aac = true;
			this.p = false;
			this.aad = true;
			this.ra = "";
			this.rU = "";
			this.aae = false;
			this.ry = "1";
			this.rw = "";
    }
    #endregion
  }

  #endregion
}
