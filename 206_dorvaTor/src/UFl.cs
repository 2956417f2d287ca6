/*
 * Returns, as text, the last position of the first parameter within the attribute value, searching
 * backward from an optional start index.
 */
using System;

namespace dorvaTor {
  class UFl : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://formatters.example/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
    		
			int startindex = (parameters.Length > 1) ? Uni.u(parameters[1], input.Length - 1) : input.Length - 1;
			// The start is clamped into 0..Length-1, so "abcabc" with "bc" starts at 5 and returns
			// 4, while start 3 returns 1 because the match must end by index 3.
			startindex = Math.Min(startindex, input.Length - 1);
			startindex = Math.Max(startindex, 0);
    		
     	return Uni.MT(input.LastIndexOf(parameters[0], startindex));
    }
  }
}
