/*
 * Returns the difference between the attribute date and a comparison date, in a chosen interval,
 * through Uni.Me. The arguments are interval, comparison date and input format. The same format is
 * used to convert both dates, the comparison date defaults to Ung.l(), and every exception is
 * rewrapped as a UgQ.
 */
namespace dorvaTor 
{
using System;



internal class USd : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		
		try {
			string sInterval = "Minute";
			string format = null;
			Ung compareDate = Ung.l();
			
			if (args!=null && args.Length > 0) {
				sInterval = Uni.s(args[0], "Minute");

				// The format at args[2] is read before args[1] is converted so that Ung.H can use
				// it. Reversing these steps would convert the comparison date without it.
				if (args.Length > 2) {
					format = args[2];
				}
				if (args.Length > 1 && !Uni.MB(args[1])) {
					compareDate = Ung.H(args[1], format);
				}
			}	
			
			sInterval = sInterval.ToLower();
			// Matching uses the lowercased name, so "Hour" and "HOUR" both give 1. An unrecognised
			// interval leaves -1, and that -1 is still passed to p.
			int direction = -1;

			if (sInterval.Equals("day")) {
				direction = 0;
			} else if (sInterval.Equals("hour")) {
				direction = 1;
			} else if (sInterval.Equals("minute")) {
				direction = 2;
			} else if (sInterval.Equals("second")) {
				direction = 3;
			} else if (sInterval.Equals("millisecond")) {
				direction = 4;
			}
			
			Ung dBinVal = Uni.b(value, Ung.l(), format);
			
			// The attribute date is the receiver of p and compareDate is its argument, together
			// with the interval code.
			return Uni.Me(dBinVal.p(compareDate, direction));
		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
