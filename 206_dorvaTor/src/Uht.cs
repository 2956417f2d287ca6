/*
 * Formats the attribute value, read as a number with fallback 0, as an en-US percentage. The
 * decimal count comes from the first parameter, 2 by default.
 */
using System;
using System.Globalization;

namespace dorvaTor {
  class Uht : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://formatters.example/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      int current = 2;
      if (parameters != null && parameters.Length > 0) {
        current = Uni.u(parameters[0], 2);
      }
			double origValue = Uni.W(input, 0);
			NumberFormatInfo fmt = new CultureInfo("en-US", false).NumberFormat;
			// Negative counts keep the culture's own digit setting; 0.1234 with count 1 is scaled
			// by 100 and shown as 12.3 with the percent sign.
			if (current >= 0)
				fmt.PercentDecimalDigits = current;
			return origValue.ToString("P", fmt);
    }
  }
}
