/*
 * Turns a byte count in the attribute value into a readable size in GB, MB, KB or Bytes, using
 * 1024-based thresholds and up to two decimals. Any parse failure, such as non-numeric text, is
 * rethrown as a CodedException with code GetFileSize.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEd : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns a readable, formatted size.'>" +
        "  <input name='bytes' desc='The optional size in bytes.'/>" +
        "  <output desc='The formatted size.'/>" +
        "</rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      String size = "";
      try {
        double bytes = Double.Parse(value);
        // Example: 1536 is at least 1024 but below 1048576, so it prints 1.5 KB.
        if (bytes >= 1024 * 1024 * 1024) {
          size = string.Format("{0:##.##}", bytes / (1024 * 1024 * 1024)) + " GB";
        } else if (bytes >= 1048576) {
          size = string.Format("{0:##.##}", bytes / 1048576) + " MB";
        } else if (bytes >= 1024) {
          size = string.Format("{0:##.##}", bytes / 1024) + " KB";
        } else {
          size = string.Format("{0:##}", bytes) + " Bytes";
        }
      } catch (Exception ex){
        throw new CodedException("GetFileSize", ex.Message);
      }

      return size;
    }
  }
}
