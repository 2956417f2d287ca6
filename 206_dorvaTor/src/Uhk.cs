/*
 * Returns "true" when Uni.l judges either the attribute value or the first parameter true,
 * checking the input first, and returns "false" otherwise.
 */
using System;

namespace dorvaTor {
  class Uhk : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://formatters.example/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1) {
    		throw new UgQ(Uni.fM(this), "You must provide at least one parameter.");
    	}
    	
    	// A throw from Uni.l is swallowed, so an unreadable side counts as false and evaluation
    	// goes on to the other side.
    	try {
      	if (Uni.l(input, false)) return "true";
      }
      catch (Exception e) {
      }
      try {
      	if (Uni.l(parameters[0], false)) return "true";
      }
      catch (Exception e) {
      }
      return "false";
    	
    }
    
  }
}
