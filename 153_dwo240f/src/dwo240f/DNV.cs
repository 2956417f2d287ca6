using System;
using MelmeTro;

namespace dwo240f {
	class DNV : DMq, RSBFormatter {
		public String Info() {
			string info="<rsb:info title='" +
							  "STR" + " ( " +
							  "float_expression [ , integer_length [ , integer_decimal ] ]" +
							  " )' " +
					  "desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1)" +
						" returns 123.5.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='float_expression' " +
					  "desc='The float expression.' req='true' />" +
					  "<input name='length' " +
					  "desc='The optional total length to return."+
							   " This includes decimal point, sign, digits, and spaces."+
							   " The default is 10.'/>" +
					  "<input name='decimal' " +
					  "desc='The optional number of places to the right of the decimal point."+
							   " The decimal must be less than or equal to 16.'/>" +
					  "<output desc='The string.'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Formats a number into a fixed total width. Example: STR(123.45, 6, 1) gives "123.5";
        /// STR(-5.5, 4, 1) gives "-5.5".
        /// </summary>
        public override String Mr(string[] a) {
			if (a.Length < 1) {
				throw DuB.c("STR", "You must set one parameter.");
			}
			else if (a.Length > 3) {
				throw DuB.c("STR", "You can set at most three parameters.");
			}

			double param1 = 0;
			try {
				param1 = double.Parse(a[0]);
			} catch (Exception e) {
				// This means the string is not a number, throw exception.
				e.GetType();
				throw DuB.c("STR", "You must provide a number to convert.");
			}

			int param2 = 10; // Default 10
			if (a.Length > 1) {
				// Starting at -1 makes an unparsable length fall into the error below.
				param2 = -1;
				try {
					param2 = int.Parse(a[1]);
				} catch (Exception e) {
					// If the string passed in is not an integer, it returns -1.
					e.GetType();
				}
				if (param2 < 0) {
					throw DuB.c("STR", "You must specify a positive number for the length.");
				}
			}

			// length of 0 means no result, return null.
			if (param2 == 0) {
				// A length of zero yields null instead of an empty string.
				return null;
			}

			// Without a third argument this stays -1, so only the integer part is returned.
			int param3 = -1;
			if (a.Length > 2) {
				try {
					param3 = int.Parse(a[2]);
				} catch (Exception e) {
					// If the string passed in is a non-integer, it returns -1.
					e.GetType();
				}
				if (param3 < 0) {
					throw DuB.c("STR", "You must provide a positive number for the decimal parameter.");
				}

				// Decimals are capped at 16 places instead of rejected.
				if (param3 > 16) {
					param3 = 16;
				}
			}

			string str = "";
			if (param1 < 0) {
				str = "-";
				param1 = Math.Abs(param1);
				// The sign takes one place of the total length.
				param2--;
			}

			// A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
			// the length leaves less room) carries into the integer part. Only the fraction is
			// rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
			int shown = Math.Min(param3, param2 - ((long)Math.Floor(param1)).ToString().Length - 1);
			if (shown > 0 && Math.Round(param1 % 1, Math.Min(shown, 15)) >= 1.0) {
				param1 = Math.Floor(param1) + 1.0;
			}
			long res = (long)(Math.Floor(param1));
			string s1 = "";
			// When the integer part does not fit, the whole remaining width is filled with '*';
			// for a negative number the sign is dropped and one fewer '*' is written.
			if (res.ToString().Length > param2) {
				while (param2-- > 0) {
					s1+="*";
				}
				return s1;
			}

			// add number before decimal to result str
			s1 = res + "";
			param2 -= s1.Length;
			str += s1;

			if (param3 <= 0) {
				// don't need to deal with decimal part, return now
				return str;
			}
			else if (param2 <= 1) {
				return str;
			}

			// need to deal with decimal part
			param2--;
			str += ".";

			// get numbers after decimal without the leading 0
			double num = (param1) % 1;
			int count = Math.Min(param2, param3);
			num = Math.Round(num, count);
			// Adding 1 before scaling keeps leading zeros of the fraction; Substring(1) then
			// removes that 1. Example: 0.05 with two places gives 105, written as "05". The
			// fraction is rounded to the count shown, not cut off.
			return str + ((long)Math.Round((num+1)*(Math.Pow(10, count))))
											.ToString().Substring(1, count);
		}
    }
}
