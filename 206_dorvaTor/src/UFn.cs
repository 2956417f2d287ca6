/*
 * Splits the attribute value with Uni.r on a delimiter, defaulting to a space, and returns one
 * token counted from the right, where index 1 is the last token.
 */
using System;

namespace dorvaTor {
  class UFn : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://formatters.example/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 2)
    		throw new UgQ(Uni.fM(this), "You must set two paramters.");
    		
      int index = Uni.u(parameters[1], 1);
      
      if ((index == 0) || Uni.MB(input)) return "";

      string delimiter = Uni.MB(parameters[0]) ? " " : parameters[0];

      string[] tokens = Uni.r(input, false, delimiter);

      int numOfTokens = tokens.Length;

      // Positive indexes count from the right and negative ones from the left: with tokens a, b,
      // c, index 1 maps to 2 ("c"), 3 maps to 0 ("a") and -1 maps to 0 ("a"). Index 0 or any value
      // past either end returns an empty string.
      if ((index >= 1) && (index <= numOfTokens))
        index = numOfTokens - index;
      else if ((index < 0) && (numOfTokens + index >= 0))
        index = -1 - index;
      else
        return "";

      return tokens[index];
    }
  }
}
