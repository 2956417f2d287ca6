/*
 * Reports the character count of the attribute value as text, and null or empty input yields "0".
 */
using System;

namespace rro150C {
  class FSFormatter_GetLength : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String"
                  + "         name=http://www.melmetro.com/formatters/string /><output desc='The number of characters.'/></rsb:info>";
    }

    public override string Save(string val, string[] parameters) {
      if (Utils.isNullOrEmpty(val)) {
        return Utils.intToString(0);
      }
      // String.Length counts UTF-16 code units, so a character outside the Basic Multilingual
      // Plane counts as 2.
      return Utils.intToString(val.Length);
    }
  }
}
