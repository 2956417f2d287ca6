/*
 * Turns a byte count in the attribute value into a short size string, dividing by powers of 1024
 * into KB, MB or GB and keeping up to two decimals.
 */
using System;

namespace dorvaTor {
  class UFe : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"([bytes])]' desc='Returns a readable, formatted size.'>  <input name='bytes' desc='The optional size in bytes.'/>  <output desc='The formatted size.'/></rsb:info>";
    }

    public override string Ge(string input, string[] parameters) {
      string ret = "";
      try {
        double size = Double.Parse(input);
        if (size >= 1073741824) {
          // The "##.##" format drops trailing zeros, so 1536 bytes gives 1.5 and prints "1.5 KB".
          ret = string.Format("{0:##.##}", (size / 1073741824)) + " GB";
        }
        else if (size >= 1048576) {
          ret = string.Format("{0:##.##}", (size / 1048576)) + " MB";
        }
        else if (size >= 1024) {
          ret = string.Format("{0:##.##}", (size / 1024)) + " KB";
        }
        else {
          ret = string.Format("{0:##}", size) + " Bytes";
        }
      }
      catch (Exception e) {
        // Parse failures, such as non-numeric input, are rethrown as UgQ carrying the original
        // message.
        throw new UgQ("GetFileSize", e.Message);
      }
      return ret;
    }
  }
}
