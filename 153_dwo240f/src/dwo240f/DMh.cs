/*
 * Implements DATEADD as an RSB formatter. Mr parses an integer count and a date, then looks up the
 * lowercased datepart in the static JAC table filled by the static constructor. It calls the
 * matching mutator on the parsed Af and returns the date, either with ToString or with DI when a
 * fourth format argument is given.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMh : DMq, MelmeTro.RSBFormatter
	{
		/// <summary>
		/// Maps lowercase datepart names and abbreviations to ids 0 to 12; it is written only by
		/// the static constructor.
		/// </summary>
		private static JAC s;

		public string Info()
		{
			string info = "<rsb:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></rsb:info>";
			return info;
		}







		public override string Mr(string[] cnt)
		{
			// Three or four arguments are accepted: datepart, count, date and an optional output
			// format.
			if (cnt.Length < 3) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

			if (cnt.Length > 4) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

			int intrvlID = 0;

			try {
				// int.Parse rejects non-integer text, and any failure, including a null argument,
				// is rethrown with the raw value.
				intrvlID = int.Parse(cnt[1]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "You must provide an integer. Provided [{0}].", cnt[1]);
			}

			Af aDate;
			try {
				// The date is parsed before the datepart is checked, so a bad date is reported
				// first.
				aDate = Af.a(cnt [2]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "The value is not a valid datetime. Provided [{0}].", cnt[2]);
			}

			string dateFrmt = null;
			if (cnt.Length > 3) {
				dateFrmt = cnt[3];
			}

			// A null datepart becomes the empty string, which is not a key, so it reaches the
			// default branch and throws.
			var lw = cnt[0] == null ? "" : cnt[0].ToLower();

			var mpsID = -1;
			if (s.ContainsKey(lw)) {
				mpsID = (int) s.S(lw);
			}

			var i = mpsID;
			// Return values of the aDate calls are not used; the final text is read from aDate
			// after the switch.
			switch(i) {
				case 0:
					aDate.F(intrvlID);
					break;
				case 1:
					// Quarter reuses the month call j with the count tripled, so a count of 2
					// passes 6. Under C#'s default unchecked arithmetic, counts above 715827882
					// wrap around.
					aDate.j(intrvlID * 3);
					break;
				case 2:
					aDate.j(intrvlID);
					break;
				case 3:
				// Dayofyear, day and weekday all pass the count unchanged to Q.
				case 4:
					aDate.Q(intrvlID);
					break;
				case 5:
					// Week uses the same Q call as day with the count times 7, so a count of 2
					// passes 14.
					aDate.Q(7 * intrvlID);
					break;
				case 6:
					aDate.Q(intrvlID);
					break;
				case 7:
					aDate.c(intrvlID);
					break;
				case 8:
					aDate.U(intrvlID);
					break;
				case 9:
					aDate.n(intrvlID);
					break;
				case 10:
					aDate.G(intrvlID);
					break;
				case 11:
					throw DuB.c("dateadd", "Microsecond is not yet supported.");
				case 12:
					throw DuB.c("dateadd", "Nanosecond is not yet supported.");
				default:
					throw DuB.c("dateadd", "Invalid date part string [{0}].", lw);
			}

			string frmttedAddDt;
			// Without a fourth argument the date is formatted with aDate.ToString; otherwise the
			// given format goes to DI.
			if (dateFrmt == null) {
				frmttedAddDt = aDate.ToString();
			} else {
				frmttedAddDt = aDate.DI(dateFrmt);
			}

			return frmttedAddDt;
		}

		/// <summary>
		/// The runtime runs this once before DMh is first used; the table has the same entries as
		/// in DMZ.
		/// </summary>
		static DMh() {
			s = new JAC();
			s.j("year", 0);
			s.j("yy", 0);
			s.j("yyyy", 0);
			s.j("quarter", 1);
			s.j("qq", 1);
			s.j("q", 1);
			s.j("month", 2);
			s.j("mm", 2);
			s.j("m", 2);
			s.j("dayofyear", 3);
			s.j("dy", 3);
			s.j("y", 3);
			s.j("day", 4);
			s.j("dd", 4);
			s.j("d", 4);
			s.j("week", 5);
			s.j("wk", 5);
			s.j("ww", 5);
			s.j("weekday", 6);
			s.j("dw", 6);
			s.j("hour", 7);
			s.j("hh", 7);
			s.j("minute", 8);
			s.j("mi", 8);
			s.j("n", 8);
			s.j("second", 9);
			s.j("ss", 9);
			s.j("s", 9);
			s.j("millisecond", 10);
			s.j("ms", 10);
			s.j("microsecond", 11);
			s.j("mcs", 11);
			s.j("nanosecond", 12);
			s.j("ns", 12);
		}
	}
	
}
