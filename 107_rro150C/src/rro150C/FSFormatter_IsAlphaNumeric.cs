/*
 * Checks that the attribute value is non-empty and made only of letters and digits, and returns
 * the first parameter (default "true") or the second (default "false"). FSFormatter_IsAlphaNum is
 * an alias.
 */
using System;

namespace rro150C {
  class FSFormatter_IsAlphaNumeric : FSFormatter, iRIFormatterInformation {
    public string Get() {
      string s = "<rsb:info title='[rss:attr | " + Utils.getName(this) + "([ifalphanum][, ifnotalphanum]) ]' "
        + "desc='Returns true (or ifalphanum) if all"
      + " characters in the attribute value are alphanumeric and"
      + " there is at least one character, false (or ifnotalphanum) otherwise.'>"
                    + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
        + "<input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic "
        + "or numeric characters.' default= 'true' />"
        + "<input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic "
        + "or nonnumeric characters.' default= 'false' />"
        + "<output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>";
      return s;
    }
    public override string Save(string val, string[] parameters) {
      // The parameters are optional and positional; a null array leaves both defaults in place.
      string ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
      string ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

      if (Utils.isNullOrEmpty(val)) {
        return ifFalse;
      }

      for (int i = 0; i < val.Length; i++) {
        char charACode = val[i];
        // Char.IsLetterOrDigit works on Unicode categories, so "abc123" passes, while "abc-123" or
        // "a b" returns ifFalse as soon as the hyphen or space is reached.
        if (!Char.IsLetterOrDigit(charACode)) {
          return ifFalse;
        }
      }
      return ifTrue;
    }
  }
  class FSFormatter_IsAlphaNum : FSFormatter_IsAlphaNumeric {}
}
