/*
 * Concatenates all values of a multi-valued attribute with a separator, which is a single space by
 * default; a null value array raises a formatter exception.
 */
using System;

namespace rro150C {
  class FSFormatter_Join : iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | "+ Utils.getName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.melmetro.com/formatters/string />"
                  + "<input name='separator' desc='The optional separator.' default=' ' />"
                  + "<output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>";
    }
    public string Save(string[] vals, string[] parameters) {
      string returnValue = "";
      string  separator = " ";

      if (vals == null) {
        throw new RIFormatterException(Utils.getName(this), "The attribute must exist for it to be exploded.");
      }
      if (parameters != null && parameters.Length > 0) {
        separator = parameters[0];
      }

      // The separator goes before each item after the first, so ["a","b","c"] with "," gives
      // "a,b,c", a single value comes back unchanged, and an empty array gives "".
      for (int i = 0; i < vals.Length; i++) {
        if (i != 0) {
          returnValue += separator;
        }
        returnValue += vals[i];
      }
      return returnValue;
    }
  }
}
