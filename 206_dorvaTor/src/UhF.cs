/*
 * Parses the attribute value into an Ung through Uni.b, with the first parameter as an optional
 * format (null when absent). It returns dateTime.I() as text, which the descriptor calls the month
 * from 1 to 12.
 */
using System;

namespace dorvaTor {
  class UhF : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://formatters.example/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></rsb:info>";
    }
		
		public override string Ge(string input, string[] parameters) {
			try {
			  string format = null;
			  if ((parameters != null) && (parameters.Length > 0)) {
			    format = parameters[0];
			  }
				
				Ung dateTime = Uni.b(input, Ung.l(), format);
			  
			  return Uni.MT(dateTime.I());
			}
			catch (Exception e) {
				// Any failure during parsing or formatting is rethrown as UgQ with Uni.lP(e) as
				// its text.
				throw new UgQ(Uni.fM(this), Uni.lP(e));
			}
		}
  }
}
