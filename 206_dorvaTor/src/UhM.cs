/*
 * Compares the attribute value with the first parameter and returns "true" when they differ and
 * "false" when they match. The second and third parameters replace those defaults when supplied.
 */
using System;

namespace dorvaTor {
  class UhM : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://formatters.example/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
			string notequals = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
			string equals = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";
			// string.Equals is ordinal and case-sensitive, so "Abc" compared with "abc" returns
			// the not-equal value. Note the order: the second parameter is the not-equal result
			// and the third is the equal one.
			return input.Equals(parameters[0]) ? equals : notequals;
    }
  }
}
