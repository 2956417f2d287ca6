/*
 * Right-justifies the attribute value to the width in the first parameter by adding fill
 * characters on the left. The fill is the first character of the optional second parameter, or a
 * space when none is given.
 */
using System;

namespace dorvaTor {
  class UFi : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://formatters.example/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
    		
   	 	char fillchar = ' ';
   	 	if (parameters.Length > 1) {
      	fillchar = parameters[1][0];
    	}

    int width = Uni.u(parameters[0], 0);
    // A width no larger than the input's length returns the input unchanged; otherwise "42" with
    // width 5 and "0" gets 3 fill characters and becomes "00042".
    if (input.Length < width) {
      int count = width - input.Length;
      string padding = "";
      for (int i = 0; i < count; i++)
        padding += fillchar;
      return padding + input;
    }
    return input;
    }
  }
}
