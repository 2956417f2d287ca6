/*
 * Turns the attribute value into an Ung through Uni.b, with an optional format in args[0], and
 * maps A() to an English weekday name.
 */
namespace dorvaTor 
{
using System;

internal class USS : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		try {
			string format = null;
			if (args != null && args.Length>0) {
				format = args[0];
			}

			Ung dBinValue = Uni.b(value, Ung.l(), format);

			// Subtracting one and mapping -1 to 6 makes an A() of 1 read Monday and an A() of 0
			// read Sunday. An A() of 7 also lands on 6.
			int iDayOfWeek = dBinValue.A()-1;

			if (iDayOfWeek < 0) {
				iDayOfWeek=6;
			}

			switch (iDayOfWeek) {
				case 0:
					return "Monday";
				case 1:
					return "Tuesday";
				case 2:
					return "Wednesday";
				case 3:
					return "Thursday";
				case 4:
					return "Friday";
				case 5:
					return "Saturday";
				case 6:
					return "Sunday";				
				default:
					// Reached for any A() outside 0 to 7. Like any conversion error, this UgQ is
					// caught below and rethrown as a new UgQ built from Uni.lP.
					throw new UgQ(Uni.fM(this), "Unknown day of week.");

			}
		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
