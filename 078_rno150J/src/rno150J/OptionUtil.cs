/*
 * String helpers for option parsing: one removes a leading "--" or "-", the other removes one
 * leading and one trailing double quote, each checked on its own. Both return null for null input.
 */
namespace rno150J {
  internal sealed class OptionUtil {
    internal static string StripLeadingHyphens( string text ) {
      string result;
      bool flag = text != null;
      // "--" is tested before "-", so "--name" loses both hyphens, while "---x" becomes "-x".
      if ( flag && text.StartsWith( "--" ) ) {
        result = XFY.E( text, 2, text.Length );
      } else if ( flag && text.StartsWith( "-" ) ) {
        result = XFY.E( text, 1, text.Length );
      } else {
        result = text;
      }
      return result;
    }

    internal static string StripLeadingAndTrailingQuotes( string text ) {
      string result;
      bool flag = text != null;
      if ( flag )
      {
        // Each end is handled separately: "\"abc" becomes abc, and a lone "\"" becomes empty after
        // the first step, so the end check finds nothing more to remove.
        flag = text.StartsWith( "\"" );
        if ( flag ) {
          text = XFY.E( text, 1, text.Length );
        }
        flag = text.EndsWith( "\"" );
        if ( flag ) {
          text = XFY.E( text, 0, text.Length - 1 );
        }
      }
      result = text;
      return result;
    }
  }
}
