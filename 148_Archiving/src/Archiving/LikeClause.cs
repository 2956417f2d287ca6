/*
 * Classifies a LIKE pattern into a mode plus prefix and body text, using LikePatternParser to
 * tokenize and unescape it; only '%' counts as a wildcard.
 */
namespace Archiving {
  internal class LikeClause {
    public readonly int mode;

    public readonly string prefix;

    public readonly string body;

    public readonly string escape;

    public LikeClause(int result, string wildcard, string @string, string escapeString) {
      mode = result;
      this.prefix = wildcard;
      this.body = @string;
      escape = escapeString;
    }

    /// <summary>
    /// Null input gives mode 0; with doUnescape false the raw pattern becomes both prefix and body
    /// in mode 1, without tokenizing.
    /// </summary>
    public static LikeClause Parse(string v, string escapeString, bool doUnescape) {
      if (v == null) {
        return new LikeClause(0, null, null, escapeString);
      }

      if (!doUnescape) {
        return new LikeClause(1, v, v, escapeString);
      }

      LikePatternParser parser = new LikePatternParser(v);
      LikeToken[] chars = parser.Tokenize();
      string lit = parser.BuildText();
      int num = chars.Length;
      if (chars == null || chars.Length == 0) {
        return new LikeClause(0, null, null, escapeString);
      }

      // With a single token, "%" gives mode 0; any other character gives mode 1.
      if (chars.Length == 1) {
        int result;
        string wildcard;
        if (chars[0].GetWildcardFlag()) {
          result = 0;
          wildcard = null;
        } else {
          result = 1;
          wildcard = lit;
        }

        return new LikeClause(result, wildcard, lit, escapeString);
      }

      int length = lit.Length;
      // flag and flag2 mark an unescaped '%' as the first and last token, flag3 one anywhere
      // between them; a '%' right after a backslash does not count.
      bool flag = chars[0].GetWildcardFlag() && !chars[0].GetEscapedFlag();
      bool flag2 = chars[num - 1].GetWildcardFlag() && !chars[num - 1].GetEscapedFlag();
      bool flag3 = false;
      for (int i = 1; i < num - 1; i++) {
        LikeToken token = chars[i];
        if (token.GetWildcardFlag() && !token.GetEscapedFlag()) {
          flag3 = true;
          break;
        }
      }

      // A middle wildcard wins over the ends: "a%b" and "%a%b%" are both mode 5, while "%ab%"
      // gives mode 4, "%ab" mode 3, "ab%" mode 2 and "ab" mode 1.
      if (flag3) {
        return new LikeClause(5, lit, lit, escapeString);
      }

      if (flag && flag2) {
        return new LikeClause(4, StringHelper.b(lit, 1, length - 1), lit, escapeString);
      }

      if (flag) {
        return new LikeClause(3, StringHelper.b(lit, 1, length), lit, escapeString);
      }

      if (flag2) {
        return new LikeClause(2, StringHelper.b(lit, 0, length - 1), lit, escapeString);
      }

      return new LikeClause(1, lit, lit, escapeString);
    }
  }
}
