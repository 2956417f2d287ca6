/*
 * Deletes a run of characters from the attribute value. The run starts at the index in the first
 * parameter and spans the optional count in the second, which defaults to the rest of the string.
 */
using System;
using System.Collections.Generic;

namespace dorvaTor {
  class UFV : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://formatters.example/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
			if (Uni.MB(input)) {
				return "";
			}

      // Negative start indexes are raised to 0; a start at or past the end, or a count of zero or
      // less, returns input unchanged.
      int startat = Math.Max(Uni.u(parameters[0], 0), 0);
      if (startat >= input.Length) return input;
      
      int charcount = (parameters.Length > 1) ? (Uni.u(parameters[1], input.Length)) : input.Length;
      if (charcount <= 0) return input;

      // The count is cut to the characters that remain, so "abcdef" with 2 and 10 removes 4
      // characters and gives "ab".
      return input.Remove(startat, Math.Min(charcount, input.Length - startat));
    }
  }
}
