using System;
using System.Web;
using System.IO;

namespace dorvaTor {
  class UcU : Unr, Al {
    public String YB() {
      return "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'>"
          + "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />"
          + "<output desc='A valid file name.'/>"
             + "</rsb:info>";
    }


    public override String Ge(String value, String[] args) {
      String s = value;
      // These nine characters are the only ones replaced. Control characters and trailing spaces
      // are kept.
      char[] invalidChars = { '\"', ':', '/', '*', '<', '>', '?', '\\', '|' };

      if (s == null) {
        value = null;
      } else if (s.Replace(".", "") == "") {
        string underscores = "";
        for (int i = 0; i < s.Length; i++) {
          underscores += '_';
        }
        value = underscores;
      } else {
        // Longer values are cut with UlQ.I(s, 0, 255) before scanning, so the output never exceeds
        // 255 characters.
        if (s.Length > 255) {
          s = UlQ.I(s, 0, 255);
        }

        string valid = "";
        int charIndex = 0;
        for (int i = 0; i < s.Length; i++) {
          // charIndex stays below invalidChars.Length only when the loop breaks on a match. The
          // check after the loop relies on that.
          for (charIndex = 0; charIndex < invalidChars.Length; charIndex++) {
            if (s[i] == invalidChars[charIndex]) {
              break;
            }
          }

          if (charIndex != invalidChars.Length) {
            valid += "_";
          } else {
            valid += s[i];
          }
        }
        // Only this branch lower-cases, so 'A:B' becomes 'a_b'.
        value = valid.ToLower();
      }

      return value;
    }
  }
}
