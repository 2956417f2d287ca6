/*
 * Returns the root part of the path in the attribute value through Utils.getPathRoot, or an empty
 * string when the value is null or empty.
 */
using System.IO;

namespace rro150C {
  class FSFormatter_GetRoot : FSFormatter, iRIFormatterInformation  {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'"
          + "           name='http://www.melmetro.com/formatters/path' /><output desc='The root directory path.'/></rsb:info>";
    }

    public override string Save(string val, string[] parameters) {
      return Utils.isNullOrEmpty(val) ? "" : Utils.getPathRoot(val);
    }
  }
}
