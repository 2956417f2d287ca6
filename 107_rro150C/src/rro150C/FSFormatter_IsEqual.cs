/*
 * Compares the attribute value with one required parameter as numbers, and returns "true"/"false"
 * or the optional ifequal/ifnotequal strings.
 */
using System;

namespace rro150C {
  class FSFormatter_IsEqual : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | isequal(value"
              + "[, ifequal]"
              + "[, ifnotequal]"
              + ")]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'>"
              + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
              + "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />"
              + "<input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />"
              + "<input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />"
              + "<output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set one parameter.");
      }

      // Parsing to double makes "1", "1.0" and "01" equal, but the comparison is exact, so values
      // that differ only by floating-point rounding are not equal.
      double value1 = Utils.toDouble(val, 0d);
      double value2 = Utils.toDouble(parameters[0], 0d);

      string ifequal = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
      string ifnotequal = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

      string returnValue = value1 == value2 ? ifequal : ifnotequal;

      return returnValue;
    }
  }
}
