/*
 * Takes a substring counted from the right end of the attribute value: the first parameter is an
 * offset from the end and the optional second is a length. An offset that is negative or not below
 * the string length returns the input unchanged.
 */
using System;

namespace dorvaTor {
  class UFS : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://formatters.example/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set one parameter.");
      int startindex = Uni.u(parameters[0], 0);
      int length = (parameters.Length > 1) ? Uni.u(parameters[1], -1) : -1;
      
      if (startindex >= 0 && input.Length > startindex) {
        if (length < 0)
          input = UlQ.I(input, 0, input.Length - startindex);
        else {
          // With a 10-character input, offset 3 and length 4, length becomes min(10, 7) = 7, so
          // UlQ.I receives 3 and 7; with no length given it receives 0 and 7.
          length = Math.Min(input.Length, startindex + length);
          input = UlQ.I(input, input.Length - length, input.Length - startindex);
        }
      }
      
      return input;
    }
  }
}
