/*
 * Reports whether the attribute value is a non-empty run of digits, and returns the first
 * parameter (default "true") or the second (default "false"). FSFormatter_IsNumeric is an alias.
 */
using System;

namespace rro150C {
  class FSFormatter_IsNum : FSFormatter, iRIFormatterInformation {

    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all"
              + " characters in the attribute value are digits and"
      + " there is at least one character, false (or ifnotnum) otherwise.'>"
                    + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
        + "<input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />"
        + "<input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />"
        + "<output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      string ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
      string ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

      if (Utils.isNullOrEmpty(val)) {
        return ifFalse;
      }

      for (int i = 0; i < val.Length; i++) {
        char charACode = val[i];
        // Char.IsDigit accepts only decimal digits, so signs, decimal points and spaces fail:
        // "123" passes, while "-1", "1.5" and "1 000" return ifFalse.
        if (!Char.IsDigit(charACode)) {
          return ifFalse;
        }
      }
      return ifTrue;
    }
  }
  class FSFormatter_IsNumeric : FSFormatter_IsNum { }
}
