/*
 * Immutable record of one pattern character, with flags for whether it is a wildcard and whether a
 * backslash precedes it, as set by LikePatternParser.Tokenize.
 */
namespace Archiving {
  internal sealed class LikeToken {
    private bool isWildcard;

    private bool isEscaped;

    private char character;

    public LikeToken(char c, bool wildcard, bool escaped) {
      character = c;
      isEscaped = escaped;
      isWildcard = wildcard;
    }

    public char GetCharacter() {
      return this.character;
    }

    public bool GetEscapedFlag() {
      return isEscaped;
    }

    public bool GetWildcardFlag() {
      return isWildcard;
    }
  }
}
