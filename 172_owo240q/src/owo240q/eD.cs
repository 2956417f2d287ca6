using System;
using System.Collections.Generic;

namespace owo240q {
  /// <summary>
  /// The typed connection settings behind SnowflakeConnectionStringBuilder, and the operations on
  /// them by setting name that eT implements. Setting names are compared by wu, which ignores case.
  /// </summary>
  internal abstract class eD {
    protected internal bool v, n, R, D, X, rz, ud, O, e, S, c, ur, j, P, uw, wb, wg, b, wj, wn, ws, K;
    protected internal int a, J, T, rm, H, G, ug, ul, vn, wd, wo, wr;
    protected internal string w, y, C, t, o, qt, Q, p, U, qu, qv, B, qw, x, i, s, qx, qy, qz, M, ri, h, E, N,
        ro, z, yw, yy, yC, yt, yo, yg, yQ, yp, yU, yJ, yR, yB, yk, yx, yi, ys, yv, yl,
        yd, yM, yA, yh, yE, yN, yf, yz, Cw, Cy, CC, Ct, Co, Cg, CQ, Cp, CU, CJ, CR, CB,
        Ck, Cx, Ci, Cs, Cv, Cl, Cd, CM, CA;

    protected StringComparer wu = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Gives every setting its default.
    /// </summary>
    public abstract void k();

    /// <summary>
    /// The display names of all settings.
    /// </summary>
    public abstract List<string> g();

    /// <summary>
    /// Gives the named setting its default; false for a name that is no setting.
    /// </summary>
    public abstract bool I(string propertyName);

    public abstract bool W(string config);

    public abstract bool A(string name, out object value);

    public abstract bool I(string name, object value);

    /// <summary>
    /// The display name of a setting.
    /// </summary>
    public abstract string d(string propertyName);

    /// <summary>
    /// The platform name is not used: every platform has the same settings.
    /// </summary>
    public static eD f(string platform) {
      return new eT();
    }
  }
}
