/*
 * Returns ifalpha or ifnotalpha text depending on whether every character of the attribute value
 * is a letter; FSFormatter_IsAlphabetic is an alias.
 */
using System;

namespace rro150C {
  class FSFormatter_IsAlpha : FSFormatter, iRIFormatterInformation {
    public string Get() {
      string s = "<rsb:info title='[rss:attr | " + Utils.getName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all"
      + " characters in the attribute value are alphabetic and"
      + " there is at least one character, false (or ifnotalpha) otherwise.'>"
                    + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
        + "<input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' />"
        + "<input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' />"
        + "<output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>";
      return s;
    }
    public override string Save(string val, string[] parameters) {
      string ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
      string ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

      // Null or empty input counts as not alphabetic, since at least one character is required.
      if (Utils.isNullOrEmpty(val)) {
        return ifFalse;
      }

      for (int i = 0; i < val.Length; i++) {
        char charACode = val[i];
        // Char.IsLetter accepts any Unicode letter, so "é" and "ж" pass; a space, digit or
        // punctuation mark makes "ab c" fail at the first non-letter.
        if (!Char.IsLetter(charACode)) {
          return ifFalse;
        }
      }
      return ifTrue;
    }
  }
  class FSFormatter_IsAlphabetic : FSFormatter_IsAlpha { }
}
