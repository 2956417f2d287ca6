/*
 * Turns the attribute value into an absolute path through Utils.getFullPath and returns an empty
 * string for null or empty input; FSFormatter_GetFullPath is the same formatter under a second
 * name.
 */
using System.IO;

namespace rro150C {
  class FSFormatter_GetDirectory : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this)
              + "()]' desc='Returns the absolute path"
              + " for the specified path string.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";
    }

    public override string Save(string val, string[] parameters) {
      return Utils.isNullOrEmpty(val) ? "" : Utils.getFullPath(val);
    }
  }
  class FSFormatter_GetFullPath : FSFormatter_GetDirectory {
  }
}
