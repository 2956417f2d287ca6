/*
 * Replaces occurrences of one string in the attribute value with another, optionally reading the
 * search string as a hexadecimal character code. Ge checks the parameter count and returns input
 * unchanged when Uni.MB(input) holds. Otherwise it converts the search text through convert when
 * asked, then passes input, search and replacement to Uni.A.
 */
using System;

namespace dorvaTor {
  class UFB : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://formatters.example/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 2)
    		throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
				if (Uni.MB(input)) {
					return input;
				} else {
					// Any casing of "true" turns conversion on; any other third value leaves
					// oldvalue as literal text.
					if ((parameters.Length > 2) && "true".Equals(parameters[2].ToLower())) {
            parameters[0] = convert(parameters[0]);
					}
	        // An empty search string makes the replacement value the whole result.
	        if (parameters[0] == "") {
	          return parameters[1];
	        } else {
		        input = Uni.A(input, parameters[0], parameters[1]);
			      return input;
			  	}
				}
    }
    
    /// <summary>
    /// Parses the text as base-16 and returns the single character with that code, e.g. "2C" gives
    /// 44, which is ','.
    /// </summary>
    private string convert(string input) {
    		int i = Convert.ToInt32(input, 16);
    		string ret = Convert.ToChar(i).ToString();
    		return ret;
    }
  }
}
