/*
 * Joins every value of a multi-valued attribute into one string, separated by the first parameter
 * or by a comma. Unlike its neighbours, it implements only Al and takes a string array.
 */
using System;

namespace dorvaTor {
  class Uhz : Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://formatters.example/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
    }
    
    public string Ge(string[] inputs, string[] parameters) {
      if (inputs == null || inputs.Length < 1)
        throw new UgQ(Uni.fM(this), "Attribute value is required.");
      string delim = ",";
      if (parameters != null && parameters.Length > 0)
        delim = parameters[0];
      string ret = "";
      for (int i = 0; i < inputs.Length; i++) {
        // No delimiter follows the last value, so "a", "b", "c" with "-" give "a-b-c".
        ret = ret + inputs[i] + (i == inputs.Length - 1 ? "" : delim);
      }
      return ret;
    }
  }
}
