using System;

namespace rjo150g {

 /// <summary>
 /// Formats a byte count using 1024-based units.
 /// </summary>
 internal class XBG : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns a readable, formatted size.'>"
   + "  <input name='bytes' desc='The optional size in bytes.'/>"
   + "  <output desc='The formatted size.'/>"
   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   string s = "";
   double x;
   try {
    // Parses with the current culture, and any parse failure is rethrown under the name
    // "GetFileSize".
    x = double.Parse(attrValue);
    if(x >= 1024 * 1024 * 1024) {
     // "##.##" has no required digits, so whole values print with no decimals and 0.5 prints as
     // ".5". For example, 1536 gives "1.5 KB".
     s = string.Format("{0:##.##}", x/(1024*1024*1024))+" GB";
    } else if(x >= 1024 * 1024) {
     s = string.Format("{0:##.##}", x/(1024*1024))+" MB";
    } else if(x >= 1024) {
     s = string.Format("{0:##.##}", x/1024)+" KB";
    } else {
     // A zero byte count prints as " Bytes" with no digits.
     s = string.Format("{0:##}", x)+" Bytes";
    }
   } catch(Exception e) {
    throw new XHa("GetFileSize", e.Message);
   }
   return s;
  }
 }
}
