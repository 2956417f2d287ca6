/*
 * Rounds the attribute value down to a whole number and returns it as text; Get supplies the
 * formatter's descriptive metadata and Save does the work.
 */
using System;
using System.Management;

namespace rro150C {
  class FSFormatter_Floor : FSFormatter, iRIFormatterInformation  {
    public string Get() {
      return "<rsb:info title='[rss:attr | "+ Utils.getName(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'>"
         + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
         + "<output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";
    }

    public override string Save(string val, string[] parameters) {
      // Math.Floor moves toward negative infinity, so "3.7" gives 3 and "-3.2" gives -4.
      string result = Utils.doubleToString(Math.Floor(Utils.toDouble(val, 0d)));
      return result;
    }
  }
}
