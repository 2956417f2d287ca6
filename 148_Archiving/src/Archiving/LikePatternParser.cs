/*
 * Splits a LIKE pattern into one token per character and rebuilds its unescaped text; Tokenize
 * must run before BuildText.
 */
namespace Archiving {
  internal sealed class LikePatternParser {
    private string pattern;

    private int length;

    private int position;

    private ItemList2<LikeToken> tokens;

    private string text;

    /// <summary>
    /// v must be non-null, since its Length is read here; LikeClause.Parse checks for null before
    /// constructing.
    /// </summary>
    public LikePatternParser(string v) {
      pattern = v;
      position = 0;
      length = v.Length;
      tokens = new ItemList2<LikeToken>();
    }

    /// <summary>
    /// A token is escaped when the character just before it is a backslash, and only '%' is flagged
    /// as a wildcard. position advances in place, so a second call adds nothing and returns the
    /// same tokens.
    /// </summary>
    public LikeToken[] Tokenize() {
      bool b = false;
      for (; position < length; position++) {
        bool isWc = false;
        bool isEscape = false;
        char c = pattern[position];
        if (c == '\\') {
          isEscape = true;
        } else if (c == '%') {
          isWc = true;
        }

        tokens.Add(new LikeToken(c, isWc, b));
        b = isEscape;
      }

      return tokens.ToArray();
    }

    /// <summary>
    /// The text is cached after the first build; with no tokens it returns null and caches nothing.
    /// An unescaped backslash before % _ ^ [ ] or \ is dropped, so "a\%b" yields "a%b".
    /// </summary>
    public string BuildText() {
      if (text == null) {
        if (tokens == null || tokens.GetLength() == 0) {
          return null;
        }

        HtmlWriter ret = new HtmlWriter();
        for (int i = 0; i < tokens.GetLength(); i++) {
          LikeToken info = tokens.GetItem(i);
          char c = info.GetCharacter();
          if (info.GetCharacter() == '\\' && !info.GetEscapedFlag() && i + 1 < tokens.GetLength()) {
            LikeToken nextInfo = tokens.GetItem(i + 1);
            char next = nextInfo.GetCharacter();
            switch (next) {
              case '%':
              case '_':
              case '^':
              case '[':
              case ']':
              case '\\':
                continue;
            }
          }

          ret.pF(c);
        }

        text = ret.ToString();
      }

      return text;
    }
  }
}
