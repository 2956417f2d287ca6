/*
 * Tests whether the attribute value starts with the first parameter and returns one of two
 * strings: "true" and "false" by default, or the second and third parameters when they are
 * supplied.
 */
using System;

namespace dorvaTor {
  class UFM : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://formatters.example/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
    }

    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set one parameter.");
			string iftrue = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
			string iffalse = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";
			// string.StartsWith(string) compares using the current culture; for example input
			// "abcdef" with ("abc", "yes", "no") returns "yes", and with ("x") alone returns
			// "false".
			return input.StartsWith(parameters[0]) ? iftrue : iffalse;
    }
  }
}
