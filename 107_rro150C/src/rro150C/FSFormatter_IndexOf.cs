/*
 * Finds the first position of a substring in the attribute value, optionally from a given start
 * index, and returns it as text, with -1 meaning not found. FSFormatter_Find is an alias.
 */
using System;

namespace rro150C {
  class FSFormatter_IndexOf : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) +
              @"(substring[, integer_startindex]) ]" + "' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String "
        + @"        name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
    }



    public override string Save(string val, string[] parameters) {

      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set at least one parameter.");
      }

      int startindex = parameters.Length > 1 ? Utils.toInt(parameters[1], 0) : 0;
      // Clamping to the range 0 to Length-1 keeps String.IndexOf from throwing. For "abc", a start
      // of 10 becomes 2 and -5 becomes 0. For empty input, Min gives -1 and Max raises it back to
      // 0.
      startindex = Math.Min(startindex, val.Length - 1);
      startindex = Math.Max(startindex, 0);
      string result = Utils.intToString(val.IndexOf(parameters[0], startindex));

      return result;
    }

  }
  class FSFormatter_Find: FSFormatter_IndexOf { }
}
