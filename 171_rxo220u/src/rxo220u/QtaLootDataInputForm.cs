/*
 * Supports a spreadsheet-style formula evaluator with three parts: a shrinking index range for
 * binary search, a registry that maps upper-case function names to shared WAX instances, and
 * operator tokens that combine operands that are already evaluated. WQk fills a static WQZ table
 * once in its static constructor. Its q method then resolves a name against that table, then the
 * per-instance custom table, and finally falls back to a named WQu placeholder when a context has
 * been set. The operator classes derive from WAV. WVS subclasses take two operands in args[0] and
 * args[1], WVc subclasses take one in args[0], and each reports a symbol through PD and a rank
 * through PI.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rxo220u {
  /// <summary>
  /// Tracks the inclusive bounds of a binary search over indices 0..maxIndex: n gives the probe and
  /// d narrows the bounds around it; once the bounds cross, n returns -1.
  /// </summary>
  internal sealed class WQG {
    /// <summary>
    /// Starts at the int default of 0, so every search range begins at index 0.
    /// </summary>
    private int _low;
    private int _high;
    /// <summary>
    /// maxIndex is inclusive; passing -1, as for an empty list, makes n return -1 on the first call
    /// because _high is already below _low.
    /// </summary>
    public WQG(int maxIndex) {
      _high = maxIndex;
    }
    public int n() {
      int r;
      // The range is non-empty while _high >= _low; with low 0 and high 9 the probe is 4, and
      // integer division truncates so low 5, high 6 gives 5.
      bool hasRange = _high >= _low;
      if(!hasRange) {
        r = -1;
      } else {
        r = (_low + _high) / 2;
      }

      return r;
    }
    public int m() {
      int r = _low;
      return r;
    }
    public int q() {
      int r = _high;
      return r;
    }
    /// <summary>
    /// Excludes index itself either way: searchLower true drops _high to index - 1, false raises
    /// _low to index + 1, so each call shrinks the range by at least one; e.g. low 0, high 9, d(4,
    /// true) gives high 3 and the next probe 1.
    /// </summary>
    public void d(int index, bool searchLower) {
      bool searchHigher = !searchLower;
      if(!searchHigher) {
        _high = index - 1;
      } else {
        _low = index + 1;
      }
    }
  }
  /// <summary>
  /// Placeholder WAX that WQk.q builds for a name found in neither table; it keeps the caller's
  /// spelling of that name and reports it through PD.
  /// </summary>
  internal sealed class WQu : WAX {
    private string _name;
    private WcQ _context;
    public WQu(WcQ context) {
      _context = context;
    }
    /// <summary>
    /// Returns the fixed value 255 for every placeholder, whatever name it carries.
    /// </summary>
    public override int Py() {
      int r = 255;
      return r;
    }
    /// <summary>
    /// Returns the fixed value 0 for every placeholder.
    /// </summary>
    public override int Pa() {
      int r = 0;
      return r;
    }
    public override string PD() {
      // Returns null until Y has been called, since _name has no initializer.
      string r = _name;
      return r;
    }
    /// <summary>
    /// WQk.q calls this right after construction with the name exactly as passed in, not the
    /// upper-cased form used for lookup.
    /// </summary>
    public void Y(string name) {
      _name = name;
    }
  }
  internal class WQk {
    /// <summary>
    /// Each field holds one WAX instance created once during type initialization; every lookup of
    /// its name returns that same object, so any state inside it is shared by all users of the
    /// registry.
    /// </summary>
    internal static WAX I = new WQd();
    internal static WAX W = new WQl();
    internal static WAX dzn = new WQQ();
    internal static WAX F = new WQX();
    internal static WAX j = new WQn();
    internal static WAX L = new WQV();
    internal static WAX O = new WQh();
    internal static WAX C = new WQt();
    internal static WAX X = new WQM();
    internal static WAX dzo = new WBQ();
    internal static WAX B = new WBV();
    internal static WAX a = new WBX();
    internal static WAX dzp = new WBn();
    internal static WAX U = new WBl();
    internal static WAX R = new WBh();
    internal static WAX p = new WBM();
    internal static WAX N = new WBt();
    internal static WAX E = new WBI();
    internal static WAX V = new WBe();
    internal static WAX M = new WBR();
    internal static WAX g = new WBf();
    internal static WAX D = new WBO();
    internal static WAX h = new WBG();
    internal static WAX S = new WBu();
    internal static WAX k = new WBZ();
    internal static WAX z = new WpJ();
    internal static WAX WI = new WpA();
    internal static WAX WW = new WpY();
    internal static WAX WY = new Wpl();
    internal static WAX WF = new WpQ();
    internal static WAX Wj = new WpB();
    internal static WAX WL = new Wpp();
    internal static WAX WO = new WpW();
    internal static WAX WC = new WBk();
    internal static WAX WX = new Wpd();
    internal static WAX Wq = new WpV();
    internal static WAX WB = new WpX();
    internal static WAX Wa = new Wph();
    internal static WAX WT = new Wpn();
    internal static WAX WU = new WpM();
    internal static WAX WR = new Wpc();
    internal static WAX Wp = new WpS();
    internal static WAX WN = new Wpt();
    internal static WAX WE = new WpI();
    internal static WAX WV = new Wpe();
    internal static WAX WM = new WpR();
    internal static WAX Wg = new Wpf();
    internal static WAX WD = new WpO();
    internal static WAX Wh = new WpG();
    internal static WAX WS = new Wpu();
    internal static WAX Wk = new Wpk();
    internal static WAX Wz = new WpZ();
    internal static WAX YI = new WdY();
    internal static WAX YW = new WdJ();
    internal static WAX YY = new Wdc();
    internal static WAX YF = new Wll();
    internal static WAX Yj = new WlQ();
    internal static WAX YL = new WlV();
    internal static WAX YO = new WlX();
    internal static WAX YC = new Wlh();
    internal static WAX YX = new Wln();
    internal static WAX Yq = new WlM();
    internal static WAX YB = new WdS();
    internal static WAX Ya = new WdW();
    internal static WAX YT = new WdA();
    internal static WAX YU = new WdB();
    internal static WAX YR = new Wdp();
    internal static WAX Yp = new Wdd();
    internal static WAX YN = new Wdl();
    internal static WAX YE = new WdV();
    internal static WAX YV = new WdQ();
    internal static WAX YM = new WdX();
    internal static WAX Yg = new Wdh();
    internal static WAX YD = new Wdn();
    internal static WAX Yh = new WdM();
    internal static WAX YS = new Wdt();
    internal static WAX Yk = new WdI();
    internal static WAX Yz = new Wde();
    internal static WAX FI = new WdR();
    internal static WAX FW = new Wdf();
    internal static WAX FY = new WdO();
    internal static WAX FF = new WdG();
    internal static WAX Fj = new Wdu();
    internal static WAX FL = new Wdk();
    internal static WAX FO = new WdZ();
    internal static WAX FC = new WlY();
    internal static WAX FX = new Wlc();
    internal static WAX Fq = new WlJ();
    internal static WAX FB = new WlS();
    internal static WAX Fa = new WlW();
    internal static WAX FT = new WlA();
    internal static WAX FU = new WlB();
    internal static WAX FR = new Wlp();
    internal static WAX Fp = new Wld();
    internal static WAX FN = new WlI();
    internal static WAX FE = new Wle();
    internal static WAX FV = new WlR();
    internal static WAX FM = new WlO();
    internal static WAX Fg = new Wlf();
    internal static WAX FD = new WlG();
    internal static WAX Fh = new Wlu();
    internal static WAX FS = new Wlk();
    internal static WAX Fk = new WlZ();
    internal static WAX Fz = new WQY();
    internal static WAX jI = new WQJ();
    internal static WAX jW = new WQc();
    internal static WAX jY = new WQS();
    internal static WAX jF = new WQW();
    internal static WAX jj = new WQA();
    internal static WAX jL = new Wlt();
    internal static WAX jO = new WQB();
    internal static WAX jC = new WQp();
    internal static WAX jX = new WAI();
    internal static WAX jq = new WAR();
    internal static WAX jB = new WAf();
    internal static WAX ja = new WAO();
    internal static WAX jT = new WAM();
    internal static WAX jU = new WAe();
    internal static WAX jR = new WAG();
    internal static WAX jp = new WAu();
    internal static WAX jN = new WAh();
    internal static WAX jE = new WAn();
    internal static WAX jV = new WAt();
    internal static WAX jM = new WBJ();
    internal static WAX jg = new WAZ();
    internal static WAX jD = new WBY();
    internal static WAX jh = new WAk();
    internal static WAX jS = new WBc();
    internal static WAX jk = new WBS();
    internal static WAX jz = new WBW();
    internal static WAX LI = new WBA();
    internal static WAX LW = new WBB();
    internal static WAX LY = new WBp();
    internal static WAX LF = new WBd();
    /// <summary>
    /// Static field initializers run in textual order before the static constructor body, so this
    /// table and every field above already exist when the registrations below execute.
    /// </summary>
    private static WQZ<string, WAX> _builtInFunctions = new WQZ<string, WAX>();
    /// <summary>
    /// Searched only after the built-in table, so a custom entry under a built-in name is never
    /// returned by q.
    /// </summary>
    private WQZ<string, WAX> _customFunctions;
    /// <summary>
    /// Null after construction; while it stays null, q returns null for unknown names instead of
    /// building a placeholder.
    /// </summary>
    private WcQ _context;
    public WQk() {
      _customFunctions = new WQZ<string, WAX>();
      _context = null;
    }
    /// <summary>
    /// Keys must stay upper case to match the lookup in q; WQZ.i replaces on a duplicate key, so a
    /// name registered twice keeps the later function.
    /// </summary>
    static WQk() {
      _builtInFunctions.i("ADDRESS", I);
      _builtInFunctions.i("CHOOSE", W);
      _builtInFunctions.i("COLUMN", dzn);
      _builtInFunctions.i("COLUMNS", F);
      _builtInFunctions.i("INDEX", j);
      _builtInFunctions.i("ROW", L);
      _builtInFunctions.i("ROWS", O);
      _builtInFunctions.i("VLOOKUP", X);
      _builtInFunctions.i("HLOOKUP", C);
      _builtInFunctions.i("ERROR.TYPE", dzo);
      _builtInFunctions.i("ISBLANK", B);
      _builtInFunctions.i("ISERR", a);
      _builtInFunctions.i("ISEVEN", dzp);
      _builtInFunctions.i("ISERROR", U);
      _builtInFunctions.i("ISLOGICAL", R);
      _builtInFunctions.i("ISNA", p);
      _builtInFunctions.i("ISNONTEXT", N);
      _builtInFunctions.i("ISNUMBER", E);
      _builtInFunctions.i("ISODD", V);
      _builtInFunctions.i("ISREF", M);
      _builtInFunctions.i("ISTEXT", g);
      _builtInFunctions.i("N", D);
      _builtInFunctions.i("NA", h);
      _builtInFunctions.i("TYPE", S);
      _builtInFunctions.i("DATE", k);
      _builtInFunctions.i("DATEVALUE", z);
      _builtInFunctions.i("DAY", WI);
      _builtInFunctions.i("DAYS360", WW);
      _builtInFunctions.i("EDATE", WY);
      _builtInFunctions.i("EOMONTH", WF);
      _builtInFunctions.i("HOUR", Wj);
      _builtInFunctions.i("MINUTE", WL);
      _builtInFunctions.i("MONTH", WO);
      _builtInFunctions.i("NOW", WC);
      _builtInFunctions.i("SECOND", WX);
      _builtInFunctions.i("TIME", Wq);
      _builtInFunctions.i("TIMEVALUE", WB);
      _builtInFunctions.i("TODAY", Wa);
      _builtInFunctions.i("WEEKDAY", WT);
      _builtInFunctions.i("WEEKNUM", WU);
      _builtInFunctions.i("YEAR", WR);
      _builtInFunctions.i("ANNEE", Wp);
      _builtInFunctions.i("ABS", WN);
      _builtInFunctions.i("ACOS", WE);
      _builtInFunctions.i("ACOSH", WV);
      _builtInFunctions.i("ASIN", WM);
      _builtInFunctions.i("ASINH", Wg);
      _builtInFunctions.i("ATAN", WD);
      _builtInFunctions.i("ATAN2", Wh);
      _builtInFunctions.i("ATANH", WS);
      _builtInFunctions.i("AVERAGE", Wk);
      _builtInFunctions.i("CEILING", Wz);
      _builtInFunctions.i("COMBIN", YI);
      _builtInFunctions.i("COS", YW);
      _builtInFunctions.i("COSH", YY);
      _builtInFunctions.i("SUM", YF);
      _builtInFunctions.i("SUMIF", Yj);
      _builtInFunctions.i("SUMPRODUCT", YL);
      _builtInFunctions.i("SUMSQ", YO);
      _builtInFunctions.i("SUMX2MY2", YC);
      _builtInFunctions.i("SUMX2PY2", YX);
      _builtInFunctions.i("SUMXMY2", Yq);
      _builtInFunctions.i("DEGREES", YB);
      _builtInFunctions.i("EVEN", Ya);
      _builtInFunctions.i("EXP", YT);
      _builtInFunctions.i("FACT", YU);
      _builtInFunctions.i("FACTDOUBLE", YR);
      _builtInFunctions.i("FLOOR", Yp);
      _builtInFunctions.i("GCD", YN);
      _builtInFunctions.i("INT", YE);
      _builtInFunctions.i("LCM", YV);
      _builtInFunctions.i("LN", YM);
      _builtInFunctions.i("LOG", Yg);
      _builtInFunctions.i("LOG10", YD);
      _builtInFunctions.i("MOD", Yh);
      _builtInFunctions.i("ODD", YS);
      _builtInFunctions.i("PI", Yk);
      _builtInFunctions.i("POWER", Yz);
      _builtInFunctions.i("PRODUCT", FI);
      _builtInFunctions.i("QUOTIENT", FW);
      _builtInFunctions.i("RADIANS", FY);
      _builtInFunctions.i("RAND", FF);
      _builtInFunctions.i("RANDBETWEEN", Fj);
      _builtInFunctions.i("ROUND", FL);
      _builtInFunctions.i("ROUNDDOWN", FO);
      _builtInFunctions.i("ROUNDUP", FC);
      _builtInFunctions.i("SERIESSUM", FX);
      _builtInFunctions.i("SIGN", Fq);
      _builtInFunctions.i("SIN", FB);
      _builtInFunctions.i("SINH", Fa);
      _builtInFunctions.i("SQRT", FT);
      _builtInFunctions.i("SQRTPI", FU);
      _builtInFunctions.i("TAN", FR);
      _builtInFunctions.i("TANH", Fp);
      _builtInFunctions.i("TRUNC", FN);
      _builtInFunctions.i("AND", FE);
      _builtInFunctions.i("IF", FV);
      _builtInFunctions.i("TRUE", FM);
      _builtInFunctions.i("FALSE", Fg);
      _builtInFunctions.i("OR", FD);
      _builtInFunctions.i("NOT", Fh);
      _builtInFunctions.i("MAX", jW);
      _builtInFunctions.i("MIN", jY);
      _builtInFunctions.i("COUNT", FS);
      _builtInFunctions.i("COUNTA", Fk);
      _builtInFunctions.i("COUNTBLANK", Fz);
      _builtInFunctions.i("COUNTIF", jI);
      _builtInFunctions.i("VAR", jO);
      _builtInFunctions.i("VARP", jC);
      _builtInFunctions.i("SUBTOTAL", jL);
      _builtInFunctions.i("TRIM", jX);
      _builtInFunctions.i("MID", jq);
      _builtInFunctions.i("LEFT", jB);
      _builtInFunctions.i("RIGHT", ja);
      _builtInFunctions.i("CHAR", jT);
      _builtInFunctions.i("CLEAN", jU);
      _builtInFunctions.i("CONCATENATE", jR);
      _builtInFunctions.i("EXACT", jp);
      _builtInFunctions.i("LEN", jN);
      _builtInFunctions.i("LOWER", jE);
      _builtInFunctions.i("UPPER", jV);
      _builtInFunctions.i("REPLACE", jM);
      _builtInFunctions.i("FIND", jg);
      _builtInFunctions.i("PROPER", jD);
      _builtInFunctions.i("REPT", jh);
      _builtInFunctions.i("SUBSTITUTE", jS);
      _builtInFunctions.i("T", jk);
      _builtInFunctions.i("VALUE", jz);
      _builtInFunctions.i("FIXED", LI);
      _builtInFunctions.i("DOLLAR", LW);
      _builtInFunctions.i("CODE", LY);
      _builtInFunctions.i("SEARCH", LF);
    }
    /// <summary>
    /// Worked cases: q("sum") becomes "SUM" and returns the shared YF instance; q("Foo") with no
    /// match returns a new WQu named "Foo" when a context is set, or null when none is. A null
    /// functionName throws NullReferenceException at ToUpperInvariant.
    /// </summary>
    public WAX q(string functionName) {
      // Names are matched case-insensitively by upper-casing with the invariant culture; every key
      // registered below is already upper case, so the registration must stay upper case too.
      string upperName = functionName.ToUpperInvariant();
      WAX function = _builtInFunctions.S(upperName);
      WAX r;
      bool found = !(function == null);
      if(!found) {
        // Reached only when the built-in lookup gave null; WQZ.S returns default(WAX), which is
        // null, for a missing key, so no exception is thrown here.
        function = _customFunctions.S(upperName);
      }

      // found is also true when _context is null, so an unresolved name then falls through and
      // returns null rather than a placeholder.
      found = function != null || _context == null;
      if(!found) {
        // A fresh placeholder is built on every unresolved call, so two lookups of the same
        // unknown name return different objects.
        function = new WQu(_context);
        ((WQu)function).Y(functionName);
      }

      r = function;
      return r;
    }
    /// <summary>
    /// Returns whatever context was last passed to T, or null if T was never called.
    /// </summary>
    public WcQ Y() {
      WcQ context = _context;
      return context;
    }
    /// <summary>
    /// Passing null switches unknown-name lookups back to returning null.
    /// </summary>
    public void T(WcQ context) {
      _context = context;
    }
  }
  /// <summary>
  /// Wraps Dictionary so that S returns the default value for a missing key instead of throwing,
  /// and i replaces an existing entry instead of failing on duplicates; null keys of reference type
  /// still throw from Dictionary.
  /// </summary>
  internal class WQZ<WVY, WVJ> {
    private Dictionary<WVY, WVJ> _items;
    public WQZ() {
      this._items = new Dictionary<WVY, WVJ>();
    }
    public void G() {
      this._items.Clear();
    }
    public void f(WVY key) {
      this._items.Remove(key);
    }
    public bool A(WVY key) {
      bool y = this._items.ContainsKey(key);
      return y;
    }
    /// <summary>
    /// ContainsValue scans every entry, so this check is linear in the table size, unlike the keyed
    /// lookups.
    /// </summary>
    public bool G(WVJ value) {
      bool y = this._items.ContainsValue(value);
      return y;
    }
    /// <summary>
    /// Indexer assignment adds or replaces, so registering the same key twice never throws, unlike
    /// Dictionary.Add.
    /// </summary>
    public void i(WVY key, WVJ value) {
      this._items[key] = value;
    }
    /// <summary>
    /// Does two lookups, ContainsKey then the indexer. For a value-type WVJ, a stored default such
    /// as 0 can't be told apart from a missing key here; A(key) distinguishes them.
    /// </summary>
    public WVJ S(WVY key) {
      WVJ r;
      bool missing = !(A(key));
      if(!missing) {
        r = this._items[key];
      } else {
        WVJ defaultValue;
        defaultValue = default(WVJ);
        r = defaultValue;
      }

      return r;
    }
    public int A() {
      int r = this._items.Count;
      return r;
    }
    /// <summary>
    /// Returns the dictionary's live key collection rather than a copy, so later changes show
    /// through, and changing the table while enumerating it throws InvalidOperationException.
    /// </summary>
    public ICollection<WVY> i() {
      ICollection<WVY> r = this._items.Keys;
      return r;
    }
    /// <summary>
    /// Live view of the values, with the same enumeration rule as the key collection.
    /// </summary>
    public ICollection<WVJ> h() {
      ICollection<WVJ> r = this._items.Values;
      return r;
    }
  }
  /// <summary>
  /// Base for one-operand operators: ou reads only args[0], and the shared instances below are
  /// reused for every evaluation.
  /// </summary>
  internal abstract class WVc : WAV {
    public abstract object ou(object[] args, bool flag);
    protected WVc() {
    }
    /// <summary>
    /// U, y and V hold single shared instances of the '-', '+' and '%' unary operators, created
    /// when WVc is first initialized.
    /// </summary>
    public static WVc U = new WVt();
    public static WVc y = new WVX();
    public static WVc V = new WVV();
  }
  /// <summary>
  /// Base for two-operand operators: ok reads args[0] as the left and args[1] as the right operand,
  /// and the flag is passed on to WJO.n by the numeric ones.
  /// </summary>
  internal abstract class WVS : WAV {
    public abstract object ok(object[] args, bool flag);
    protected WVS() {
    }
    /// <summary>
    /// Shared instances by symbol: J ':', Q ',', b ' ', r '+', G '^', L '*', O '/', c '-', v
    /// '&amp;', w '=', P '&lt;&gt;', E '&gt;', H '&lt;', k '&gt;=', f '&lt;='.
    /// </summary>
    public static WVS J = new WVk();
    public static WVS Q = new WVR();
    public static WVS b = new WVQ();
    public static WVS r = new WVW();
    public static WVS G = new WVu();
    public static WVS L = new WVn();
    public static WVS O = new WVp();
    public static WVS c = new WVf();
    public static WVS v = new WVd();
    public static WVS w = new WVG();
    public static WVS P = new WVO();
    public static WVS E = new WVB();
    public static WVS H = new WVI();
    public static WVS k = new WVl();
    public static WVS f = new WVe();
  }
  internal sealed class WVW : WVS {
    public override object ok(object[] args, bool flag) {
      double[] left;
      double[] right;
      object r;
      double[] buffer = new double[1];
      left = buffer;
      buffer = new double[1];
      right = buffer;
      // The left operand is converted first; if that fails, the right one is never converted and
      // WJR.F is returned. For 2 + 3, left[0] is 2, right[0] is 3, and WJO.j receives 5.
      bool ok = WJO.n(args[0], left, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        ok = WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = WJO.j(left[0] + right[0]);
        }
      }

      return r;
    }
    public override string PD() {
      string r = "+";
      return r;
    }
    /// <summary>
    /// Same rank as binary '-', below '*' and '/' at 3 and '^' at 4.
    /// </summary>
    public override int PI() {
      int r = 2;
      return r;
    }
  }
  /// <summary>
  /// Symbol-only ',' token with no evaluation method and rank 0, unlike WVR, which shares the
  /// symbol but has rank 7 and derives from WVS.
  /// </summary>
  internal sealed class WVA : WAV {
    public override string PD() {
      string r = ",";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVB : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      // The numeric path runs only when neither operand is a string. If either is a string, both
      // go through WJO.m and are compared with string.CompareTo, which is culture-sensitive; "10"
      // > "9" is false because '1' sorts before '9'.
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        r = leftText.CompareTo(rightText) > 0;
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        // && skips converting the right operand once the left one fails; either failure yields
        // WJR.F.
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = left[0] > right[0];
        }
      }

      return r;
    }
    public override string PD() {
      string r = ">";
      return r;
    }
    /// <summary>
    /// All six comparison operators share rank 0, the lowest among the operators here.
    /// </summary>
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVp : WVS {
    public override object ok(object[] args, bool flag) {
      double[] dividend;
      double[] divisor;
      object r;
      double[] buffer = new double[1];
      dividend = buffer;
      buffer = new double[1];
      divisor = buffer;
      bool ok = WJO.n(args[0], dividend, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        ok = WJO.n(args[1], divisor, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          // A zero divisor returns WJR.X before dividing, so a double infinity or NaN from x/0
          // never reaches WJO.j; -0.0 == 0 is true, so negative zero is caught as well. 7 / 2
          // gives 3.5.
          ok = !(divisor[0] == 0);
          if(!ok) {
            r = WJR.X;
          } else {
            r = WJO.j(dividend[0] / divisor[0]);
          }
        }
      }

      return r;
    }
    public override string PD() {
      string r = "/";
      return r;
    }
    /// <summary>
    /// Same rank as '*'.
    /// </summary>
    public override int PI() {
      int r = 3;
      return r;
    }
  }
  /// <summary>
  /// Both operands go through WJO.m with no numeric conversion and no failure branch, so the flag
  /// is ignored and no WJR value comes from here; "a" &amp; "b" gives "ab".
  /// </summary>
  internal sealed class WVd : WVS {
    public override object ok(object[] args, bool flag) {
      string left = WJO.m(args[0]);
      string right = WJO.m(args[1]);
      object r = (left + right);
      return r;
    }
    public override string PD() {
      string r = "&";
      return r;
    }
    public override int PI() {
      int r = 1;
      return r;
    }
  }
  internal sealed class WVl : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        // >= 0 makes equal strings compare true, matching the numeric >= path.
        r = leftText.CompareTo(rightText) >= 0;
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = left[0] >= right[0];
        }
      }

      return r;
    }
    public override string PD() {
      string r = ">=";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVQ : WVS {
    public override object ok(object[] args, bool flag) {
      // Returns WJR.F whatever the operands are, without reading them.
      object r = WJR.F;
      return r;
    }
    public override string PD() {
      string r = " ";
      return r;
    }
    public override int PI() {
      int r = 8;
      return r;
    }
  }
  internal sealed class WVV : WVc {
    public override object ou(object[] args, bool flag) {
      double[] value;
      object r;
      double[] buffer = new double[1];
      value = buffer;
      bool failed = !WJO.n(args[0], value, flag);
      if(!failed) {
        // Scales by 0.01, so 50 becomes 0.5; rank 5 sits above '^' at 4.
        r = WJO.j(value[0] * 0.01);
      } else {
        r = WJR.F;
      }

      return r;
    }
    public override string PD() {
      string r = "%";
      return r;
    }
    public override int PI() {
      int r = 5;
      return r;
    }
  }
  internal sealed class WVX : WVc {
    public override object ou(object[] args, bool flag) {
      // Returns the operand unchanged without WJO.n conversion, so a string stays a string,
      // nothing can fail, and the flag is ignored.
      object r = args[0];
      return r;
    }
    public override string PD() {
      string r = "+";
      return r;
    }
    public override int PI() {
      int r = 6;
      return r;
    }
  }
  /// <summary>
  /// Symbol-only ')' token with rank 0 and no evaluation method.
  /// </summary>
  internal sealed class WVh : WAV {
    public override string PD() {
      string r = ")";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVn : WVS {
    public override object ok(object[] args, bool flag) {
      double[] left;
      double[] right;
      object r;
      double[] buffer = new double[1];
      left = buffer;
      buffer = new double[1];
      right = buffer;
      bool ok = WJO.n(args[0], left, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        ok = WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          // 4 * 2.5 gives 10; conversion order and failure handling match addition.
          r = WJO.j(left[0] * right[0]);
        }
      }

      return r;
    }
    public override string PD() {
      string r = "*";
      return r;
    }
    public override int PI() {
      int r = 3;
      return r;
    }
  }
  /// <summary>
  /// Symbol-only '(' token with rank 0 and no evaluation method.
  /// </summary>
  internal sealed class WVM : WAV {
    public override string PD() {
      string r = "(";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVt : WVc {
    public override object ou(object[] args, bool flag) {
      double[] value;
      object r;
      double[] buffer = new double[1];
      value = buffer;
      bool ok = WJO.n(args[0], value, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        // Negates by multiplying by -1, so 3 becomes -3; rank 6 matches unary '+'.
        r = WJO.j(value[0] * -1);
      }

      return r;
    }
    public override string PD() {
      string r = "-";
      return r;
    }
    public override int PI() {
      int r = 6;
      return r;
    }
  }
  internal sealed class WVI : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        // Text operands compare with CompareTo < 0, so "apple" < "banana" is true.
        r = leftText.CompareTo(rightText) < 0;
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = left[0] < right[0];
        }
      }

      return r;
    }
    public override string PD() {
      string r = "<";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVe : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        // <= 0 makes equal strings compare true.
        r = leftText.CompareTo(rightText) <= 0;
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = left[0] <= right[0];
        }
      }

      return r;
    }
    public override string PD() {
      string r = "<=";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVR : WVS {
    public override object ok(object[] args, bool flag) {
      // Any call throws NotSupportedException, so on this ',' operator only PD and PI (rank 7) are
      // usable.
      throw new System.NotSupportedException();
    }
    public override string PD() {
      string r = ",";
      return r;
    }
    public override int PI() {
      int r = 7;
      return r;
    }
  }
  internal sealed class WVf : WVS {
    public override object ok(object[] args, bool flag) {
      double[] left;
      double[] right;
      object r;
      double[] buffer = new double[1];
      left = buffer;
      buffer = new double[1];
      right = buffer;
      bool ok = WJO.n(args[0], left, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        ok = WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          // Left minus right, so 5 - 8 gives -3; the rank is 2, the same as '+'.
          r = WJO.j(left[0] - right[0]);
        }
      }

      return r;
    }
    public override string PD() {
      string r = "-";
      return r;
    }
    public override int PI() {
      int r = 2;
      return r;
    }
  }
  internal sealed class WVO : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        // Text inequality is CompareTo returning non-zero, so it follows the same
        // culture-sensitive ordering as the other comparisons rather than ordinal equality.
        r = !(leftText.CompareTo(rightText) == 0);
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          // Uses exact double comparison, so values that differ only by rounding count as unequal.
          r = !(left[0] == right[0]);
        }
      }

      return r;
    }
    public override string PD() {
      string r = "<>";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVG : WVS {
    public override object ok(object[] args, bool flag) {
      string leftText;
      string rightText;
      double[] left;
      double[] right;
      object r;
      bool ok = !(args[0] is string) && !(args[1] is string);
      if(!ok) {
        leftText = WJO.m(args[0]);
        rightText = WJO.m(args[1]);
        // Text equality is CompareTo returning 0, the same test that '<>' negates.
        r = leftText.CompareTo(rightText) == 0;
      } else {
        double[] buffer = new double[1];
        left = buffer;
        buffer = new double[1];
        right = buffer;
        ok = WJO.n(args[0], left, flag) && WJO.n(args[1], right, flag);
        if(!ok) {
          r = WJR.F;
        } else {
          r = left[0] == right[0];
        }
      }

      return r;
    }
    public override string PD() {
      string r = "=";
      return r;
    }
    public override int PI() {
      int r = 0;
      return r;
    }
  }
  internal sealed class WVu : WVS {
    public override object ok(object[] args, bool flag) {
      double[] baseValue;
      double[] exponent;
      object r;
      double[] buffer = new double[1];
      baseValue = buffer;
      buffer = new double[1];
      exponent = buffer;
      bool ok = WJO.n(args[0], baseValue, flag) && WJO.n(args[1], exponent, flag);
      if(!ok) {
        r = WJR.F;
      } else {
        // Only 0 ^ 0 is rejected, with WJR.w; every other pair goes to Math.Pow, e.g. 2 ^ 10 gives
        // 1024 and 0 ^ 5 gives 0.
        ok = baseValue[0] != 0 || !(exponent[0] == 0);
        if(!ok) {
          r = WJR.w;
        } else {
          r = WJO.j(System.Math.Pow(baseValue[0], exponent[0]));
        }
      }

      return r;
    }
    public override string PD() {
      string r = "^";
      return r;
    }
    public override int PI() {
      // Rank 4, above '*' and '/' and below '%' at 5.
      int r = 4;
      return r;
    }
  }
  internal sealed class WVk : WVS {
    public override object ok(object[] args, bool flag) {
      // Any call throws NotSupportedException; ':' carries rank 9, the highest among these
      // operators.
      throw new System.NotSupportedException();
    }
    public override string PD() {
      string r = ":";
      return r;
    }
    public override int PI() {
      int r = 9;
      return r;
    }
  }
}
