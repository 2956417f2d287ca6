/*
 * Loads one source into Lines, split by a detected line ending, and keeps it until Reset clears
 * all state.
 */
using System;

#pragma warning disable 1591

namespace QueryRewriting {
  internal sealed class ContentLoader {
    internal int ReadCursor;
    internal string[] Lines;
    internal string NewLine;
    internal string SourceName;

    internal ContentLoader() {
      Reset();
    }

    internal void ResetCursor() {
      ReadCursor = 0;
    }

    internal void Reset() {
      ResetCursor();
      Lines = null;
      NewLine = "\r\n";
      SourceName = null;
    }

    internal void Load(string source, HttpRequest request) {
      bool flag = Lines != null;
      if (!flag) {
        Reset();
        flag = !ImportHelpers.bp(source, "base64://", true);
        string content;
        if (!flag) {
          content = ImportHelpers.MW(StringHelper.g(source, 9));
        } else {
          content = ImportHelpers.K(source, "utf-8");
        }
        // The ending is detected only when rt is false: \r\n wins, else \n, else an empty string
        // for text with no newline at all; when rt is true, NewLine keeps the \r\n set by Reset.
        flag = request.rt();
        if (!flag) {
          flag = content.Contains("\r\n");
          if (!flag) {
            flag = !content.Contains("\n");
            if (!flag) {
              NewLine = "\n";
            } else {
              NewLine = "";
            }
          }
        }
        Lines = ImportHelpers.O(content, false, NewLine, false);
        SourceName = source;
      }
    }
  }
}
