/*
 * Returns the length in bytes of the file named by the attribute value, or "" for null or empty
 * input; FSFormatter_FileSize is an alias.
 */
using System.IO;

namespace rro150C {
  class FSFormatter_Size : FSFormatter, iRIFormatterInformation  {
    public string Get() {
      string s = "<rsb:info title='[rss:attr | " + Utils.getName(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'"
                  + "           name='http://www.melmetro.com/formatters/path' /><output desc='The size of the file.'/></rsb:info>";
      return s;
    }

    public override string Save(string val, string[] parameters) {
      if (Utils.isNullOrEmpty(val)) {
        return "";
      }
      FileInfo fi = new FileInfo(val);
      // FileInfo.Length throws FileNotFoundException when the file does not exist, and that
      // exception is not caught here.
      return "" + fi.Length;
    }
  }
  class FSFormatter_FileSize : FSFormatter_Size {
  }
}
