/*
 * HTML-encodes the attribute value through Utils.htmlEncode, with an optional first parameter that
 * controls whether spaces are also encoded; null or empty input returns an empty string.
 */
using System;

namespace rro150C {
  class FSFormatter_HTMLEncode : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts"
        + " the attribute value to an HTML-encoded string.'><ns prefix=HTML"
                  + "             name=http://www.melmetro.com/formatters/html /><input name='escapespaces' desc='The optional"
        + " boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>"
                  + "<output desc='The result of HTML encoding.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      if (Utils.isNullOrEmpty(val)) {
        return "";
      }
      if (parameters != null && parameters.Length > 0) {
        // Only the text "true", in any letter case, turns space encoding on; "yes", "1" or
        // anything else counts as false.
        return Utils.htmlEncode(val, parameters[0].ToLower().Equals("true"));
      } else {
        return Utils.htmlEncode(val, false);
      }
    }
  }
}
