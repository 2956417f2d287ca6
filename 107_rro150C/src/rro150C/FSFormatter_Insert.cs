/*
 * Inserts the second parameter into the attribute value at the index given by the first; an index
 * outside the string is clamped into range and does not cause a failure.
 */
using System;

namespace rro150C {
  class FSFormatter_Insert : FSFormatter, iRIFormatterInformation {
    public string Get() {
      string s = "<rsb:info title='[rss:attr | insert(integer_index"
        + ", string)]' desc='Inserts the specified string at the specified index.'>"
                    + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
        + "<input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />"
        + "<input name='string' desc='The string to insert into the original value.' required='true' />"
        + "<output desc='The updated string.'/></rsb:info>";
      return s;
    }

    public override string Save(string val, string[] parameters) {
      if (parameters.Length < 2) {
        throw new RIFormatterException(Utils.getName(this), "Not enough arguments.");
      }
      int index = Utils.toInt(parameters[0], 0);
      index = Math.Max(index, 0);
      // Clamping to the range 0 to Length means any index past the end appends: for "abc", index 9
      // becomes 3, which gives "abc" followed by the new text.
      index = Math.Min(index, val.Length);
      string inBetweenValue = parameters[1];
      string returnValue = val.Substring(0, index) + inBetweenValue + val.Substring(index);
      return returnValue;
    }
  }
}
