/*
 * Produces a new random GUID string and ignores the attribute value; the single optional parameter
 * decides whether the hyphen separators are kept.
 */
using System;

namespace rro150C {
  class FSFormatter_GUID : FSFormatter_NoAttr, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | guid"
              + "([printslashes])]"
              + "' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'>"
              + "<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />"
              + "<input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/>"
                + "<output desc='The new GUID.'/></rsb:info>";
    }

    public override string Save(string val, string[] parameters) {
      bool printslashes = false;
      if (parameters != null && parameters.Length > 0) {
        // Utils.toBoolean is given false as its default, and the flag also stays false when the
        // parameter array is null or empty.
        printslashes = Utils.toBoolean(parameters[0], false);
      }
      string newguid = Guid.NewGuid().ToString();
      if (!printslashes) {
        // Guid.ToString() yields 36 characters with four hyphens; removing them leaves the 32 hex
        // digits.
        newguid = newguid.Replace("-", "");
      }

      return newguid;
    }
  }
}
