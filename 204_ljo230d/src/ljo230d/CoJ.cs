/*
 * A token value with its text m, type cof and quoting details. Equality uses ImN.r on the text
 * plus an equal type, or the text alone when compared with a string. The static instances are
 * shared tokens for common values.
 */
namespace ljo230d {
  public sealed class CoJ { // TokenValueType
    public static CoJ F = new CoJ("", CHm.IDENTIFIER);
    public static CoJ U = new CoJ("NULL", CHm.NULL_VALUE);
    public static CoJ M = new CoJ("?", CHm.BIND_VARIABLE);
    public static CoJ X = new CoJ("{", CHm.ODBC_OPEN);
    public static CoJ coh = new CoJ("}", CHm.ODBC_CLOSE);
    public static CoJ l = new CoJ("(", CHm.OPEN_PAREN);
    public static CoJ H = new CoJ(")", CHm.CLOSE_PAREN);
    public static CoJ Y = new CoJ(".", CHm.DOT);
    public readonly CHm cof;
    public readonly string m;

    public readonly bool q;
    public readonly string cog;
    public readonly string A;

    public CoJ(string value, CHm type) : this(value, false, null, null, type) { }

    public CoJ(string value, bool quoted, string quote, string end_quote, CHm type) {
      cof = type;
      this.m = value;
      q = quoted;
      cog = quote;
      A = end_quote;
    }

    public bool T() {
      bool result;
      result = Equals(F);
      return result;
    }

    public override string ToString() {
      string m;
      m = this.m;
      return m;
    }

    /// <summary>
    /// True only for unquoted IDENTIFIER tokens whose text matches s by ImN.r; quoted identifiers
    /// and tokens of any other type give false.
    /// </summary>
    public bool V(string s) {
      bool result;
      result = cof != CHm.IDENTIFIER ? false : (
      q ? false : ImN.r(this.m, s));
      return result;
    }

    public override int GetHashCode() {
      int byCallingLower;
      byCallingLower = 7;
      byCallingLower = 97 * byCallingLower + cof.GetHashCode();
      // Folds the type and the lower-cased text with the 7 and 97 multipliers; for example, texts
      // "Ab" and "ab" of the same type get the same hash.
      byCallingLower = 97 * byCallingLower + this.m.ToLower().GetHashCode();
      int hash;
      hash = byCallingLower;
      return hash;
    }

    public override bool Equals(object obj) {
      bool result;
      if (obj is CoJ) {
        CoJ that = (CoJ)obj;
        result = ImN.r(this.m, that.m) && (that.cof == cof);
      } else if (obj is string) {
        string s = (string)obj;
        result = ImN.r(this.m, s);
      } else {
        result = false;
      }
      return result;
    }

    public bool K(string value) {
      bool result;
      result = ImN.r(this.m, value);
      return result;
    }

    public bool c() {
      bool result;
      result = this.Equals(M) || cof == CHm.BIND_VARIABLE || (cof == CHm.IDENTIFIER && this.m.StartsWith("@"));
      return result;
    }
  }
}
