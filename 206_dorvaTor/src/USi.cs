/*
 * Converts the attribute value to an Ung through Uni.b and applies a signed count in a chosen
 * interval. The arguments are interval, count, output format and input format, in that order. The
 * defaults are Minute, 1, no output format and no input format. Any exception, including an
 * unknown interval, is rewrapped as a UgQ with Uni.lP text.
 */
namespace dorvaTor 
{
using System;

internal class USi : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		try {
			//default
			string sInterval = "Minute";
			int    iValue = 1;
			string sFormat = null;
			string inputformat = null;

			//any new values?
			if (args != null) {
				// Each argument is read only if it is present. ("day") keeps the count at 1, while
				// ("day","-3") passes -3 to the day branch.
				if (args.Length > 0) {
					sInterval = Uni.s(args[0], "Minute");
				}
				
				if (args.Length > 1) {
					iValue = Uni.u(args[1], 1);
				}

				if (args.Length > 2) {
					sFormat = args[2];
				}

				if (args.Length > 3) {
					inputformat = args[3];
				}

				// When the Uni.MB check on sFormat holds, the output format falls back to
				// inputformat. With a null args array this block is skipped and sFormat stays
				// null.
				if (Uni.MB(sFormat)) {
					sFormat = inputformat;
				}
			}

            Ung dBinVal = Uni.b(value, Ung.l(), inputformat);
			
			// Lowercasing makes interval names case-insensitive. Every branch passes the same
			// iValue and ignores any return value.
			sInterval = sInterval.ToLower();
			
			if (sInterval.Equals("year")) {
				dBinVal.CG(iValue);
			} else if (sInterval.Equals("month")) {
				dBinVal.q(iValue);
			} else if (sInterval.Equals("day")) {
				dBinVal.p(iValue);
			} else if (sInterval.Equals("hour")) {
				dBinVal.d(iValue);
			} else if (sInterval.Equals("minute")) {
				dBinVal.W(iValue);
			} else if (sInterval.Equals("second")) {
				dBinVal.Cb(iValue);
			} else if (sInterval.Equals("millisecond")) {
				dBinVal.y(iValue);
			} else throw new UgQ(Uni.fM(this), "Wrong interval specified.");

			// The string comes from dBinVal itself, so the branch calls above reach the result
			// only through changes to that object.
			return dBinVal.Ca(sFormat);

		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
