/*
 * Rewrites a SQL string token by token, replacing each parameter token with "? " and recording, by
 * zero-based position, what that parameter was called. Bare "?" parameters are named by their
 * one-based position; other parameter tokens keep their own text. The lookup methods only see
 * entries once Rewrite has run, since the map starts empty.
 */
using System;
namespace Snowflake.Settings {
    internal class PlaceholderRewriter {
      private String sql;
      /// <summary>
      /// Keyed by zero-based parameter position; filled only by Rewrite.
      /// </summary>
      private IndexedValueMap<int, String> placeholders;
      public PlaceholderRewriter(String text) {
        sql=text;
        placeholders= new IndexedValueMap<int, String>();
      }
      /// <summary>
      /// Every emitted token is followed by one space, so a non-empty result ends with a space.
      /// </summary>
      public String Rewrite() {
        TextBuilder builder = (new TextBuilder());
        TokenStream tokens = (new TokenStream(sql));
        int index = 0;
        String result;
        while (!tokens.J()) {
          Token token = (tokens.a());
          var isParameter = (token.q==TokenKind.hn);
          if (isParameter) {
            // Example: when the second parameter token is "?", the entry at index 1 is "2".
            isParameter=(TextHelpers.IM(token.cqu, "?"));
            if (isParameter) {
              placeholders.P(index, TextHelpers.Fh((index + 1)));
            }
            else {
              placeholders.P(index, token.cqu);
            }
            builder.xe("? ");
            index ++;
          }
          else {
            isParameter=(token.cqv);
            if (isParameter) {
              // For these tokens three parts are joined before the trailing space: cqw, then the
              // token text, then l.
              builder.xe(token.cqw).xe(token.cqu).xe(token.l).xe(" ");
            }
            else {
              builder.xe(token.cqu).xe(" ");
            }
          }
        }
        result = (builder.ToString());
        return result;
      }
      /// <summary>
      /// Returns null for a position that Rewrite did not record, including any position when
      /// Rewrite has not run.
      /// </summary>
      public String GetPlaceholder(int position) {
        bool missing;
        bool found = (placeholders.ContainsKey((object)position));
        missing=(!found);
        if (missing) {
          return null;
        }
        return placeholders.i(position);
      }
      public int GetPlaceholderCount() {
        int count = (placeholders.Bt());
        return count;
      }
    }
}
