/*
 * Multiplies the attribute value, read as a number with fallback 0, by the first parameter, read
 * with fallback 2, or by 2 when no parameter is given. The product is formatted with Uni.MV; input
 * "3" with no parameter gives the formatted 6.
 */
using System;

namespace dorvaTor {
  class Uhc : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://formatters.example/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></rsb:info>";
    }
		
		public override string Ge(string input, string[] parameters) {
			double attrValue = Uni.W(input, 0);
			double paramValue = 2;
			
			if ((parameters != null) && (parameters.Length > 0)) {
				paramValue = Uni.W(parameters[0], 2);
			}
			
			return Uni.MV(attrValue*paramValue);
		}
  }
}
