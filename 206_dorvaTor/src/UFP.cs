using System;

namespace dorvaTor {
  /// <summary>
  /// Strips anything between "&lt;" and "&gt;" from the trimmed attribute value.
  /// </summary>
  class UFP : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://formatters.example/string /><output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
    }

    public override string Ge(string input, string[] parameters) {
    	string result = input;
    	if (input.Length > 0) {
    		result = input.Trim();
	      int li1 = result.IndexOf('<');
	      int li2 = li1 >= 0 ? result.IndexOf('>', li1) : -1;
	      // The loop stops once no ">" follows the first "<".
	      while (li1 >= 0 && li2 > 0 && li2 > li1) {
	        // Each pass removes the span from the first "<" to the next ">", inclusive.
	        result = UlQ.I(result, 0, li1) + UlQ.y(result, li2 + 1);
	      	li1 = result.IndexOf('<');
	      	li2 = li1 >= 0 ? result.IndexOf('>', li1) : -1;
	      }

      }
			return result;
    }
	}
}
