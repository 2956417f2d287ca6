/*
 * Chooses between two strings depending on whether RegexUtil.isMatch accepts the attribute value
 * against the first parameter. The second and third parameters replace the default results "true"
 * and "false".
 */
using System;

namespace rro150C {
  class FSFormatter_IfMatches : FSFormatter, iRIFormatterInformation {
    public string Get() { 
      return "<rsb:info title='[rss:attr | ifmatches(value"
              + "[, ifmatch]" 
              + "[, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise"
              + " false (or ifnotmatch).'><ns prefix=String         name=http://www.melmetro.com/formatters/string />"
              + "<input name='value'      desc='The value that will be compared with the attribute value.' required='true' />"
              + "<input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />"
              + "<input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />"
              + "<output desc='The result of the match.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      
      string ifmatch = "true";
      string ifnotmatch = "false";

      // A missing pattern raises a formatter exception and does not yield the not-matched result.
      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set at least one parameter.");
      }

      if (parameters.Length > 1) {
        ifmatch = parameters[1];
      }
      if (parameters.Length > 2) {
        ifnotmatch = parameters[2];
      }

      // The first parameter is the pattern, and the attribute value is the text it is tested
      // against.
      string returnValue = RegexUtil.isMatch(val, parameters[0]) ? ifmatch : ifnotmatch;

      return returnValue;
    }
  }
}
