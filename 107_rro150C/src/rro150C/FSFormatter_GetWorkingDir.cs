/*
 * Returns the process's current working directory. The class implements the formatter interface
 * directly instead of deriving from FSFormatter, and Save ignores both the values and the
 * parameters.
 */
using System.IO;

namespace rro150C  {
  class FSFormatter_GetWorkingDir : iRIFormatterInformation  {
    public string Get() {
      return "<rsb:info title='[rss:attr | getcwd()]"
        + "' desc='Returns the current working directory.'>"
        + "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />"
        + "<output desc='The current working directory.'/></rsb:info>";
    }
    public string Save(string[] val, string[] parameters) {
        try {
        return Directory.GetCurrentDirectory();
        } catch (IOException e) {
          // An IOException is rethrown as an RIFormatterException with a readable prefix and the
          // extended exception details.
          throw new RIFormatterException(Utils.getName(this), "Could not get current directory: " + Utils.getExtendedException(e));
        }
   }
  }
}
