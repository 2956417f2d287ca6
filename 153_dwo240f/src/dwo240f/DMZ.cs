/*
 * Implements DATEDIFF as an RSB formatter. Mr requires three arguments: a datepart name and two
 * dates parsed with Af.a. It maps the lowercased datepart to an id through the static JAC table
 * filled by the static constructor, then returns endDt.l(startDt, k) as text for the supported
 * units. All other units throw.
 */
using System;
using System.Data;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMZ : DMq, MelmeTro.RSBFormatter
	{
		/// <summary>
		/// Maps lowercase datepart names and abbreviations to ids 0 to 12. The static constructor
		/// fills it once; Mr only reads it.
		/// </summary>
		private static JAC s;

		public string Info()
		{
			string info = "<rsb:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
		    if (cnt.Length != 3) {
		        throw DuB.c(LA.hn(this), "You must set three parameters.");
		    }

			Af startDt;
			try {
				// Both dates are parsed before the datepart is looked up, so an invalid date is
				// reported even when the datepart is also invalid. Any exception from Af.a is
				// replaced by a message that quotes the raw text.
				startDt = Af.a(cnt [1]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "The value is not a valid datetime. Provided [{0}].", cnt[1]);
			}

			Af endDt;
			try {
				endDt = Af.a(cnt [2]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "The value is not a valid datetime. Provided [{0}].", cnt[2]);
			}

			// Lowercasing makes the lookup case-insensitive: "HH" becomes "hh", which is id 7. A
			// null datepart becomes the empty string, which is not a key.
			var lw = cnt[0] == null ? "" : cnt[0].ToLower();

			// Unknown names keep -1 and fall to the default branch, which throws with the
			// lowercased text.
			var mpsID = -1;
			if (s.ContainsKey(lw)) {
				mpsID = (int) s.S(lw);
			}

			string delta;
			var i = mpsID;
			// Only day (4), hour (7), minute (8), second (9) and millisecond (10) are computed,
			// passing 0 to 4 as the second argument of endDt.l. Every other id throws.
			switch(i) {
				case 0:
					throw DuB.c("datediff", "Year is not yet supported.");
				case 1:
					throw DuB.c("datediff", "Quarter is not yet supported.");
				case 2:
					throw DuB.c("datediff", "Month is not yet supported.");
				case 3:
					throw DuB.c("datediff", "Dayofyear is not yet supported.");
				case 4:
					// The difference is taken on endDt with startDt as the argument. For example,
					// "minute" resolves to id 8 and calls endDt.l(startDt, 2).
					delta = endDt.l(startDt, 0).ToString();
					break;
				case 5:
					throw DuB.c("datediff", "Week is not yet supported.");
				case 6:
					throw DuB.c("datediff", "Weekday is not yet supported.");
				case 7:
					delta = endDt.l(startDt, 1).ToString();
					break;
				case 8:
					delta = endDt.l(startDt, 2).ToString();
					break;
				case 9:
					delta = endDt.l(startDt, 3).ToString();
					break;
				case 10:
					delta = endDt.l(startDt, 4).ToString();
					break;
				case 11:
					throw DuB.c("datediff", "Microsecond is not yet supported.");
				case 12:
					throw DuB.c("datediff", "Nanosecond is not yet supported.");
				default:
					throw DuB.c("DataException", "Invalid date part string [{0}].", lw);
			}

			return delta;
		}

		/// <summary>
		/// The runtime runs this before DMZ is first used, so s is filled before any Mr call. Note
		/// that "y" maps to dayofyear, "m" to month, "n" to minute and "s" to second.
		/// </summary>
		static DMZ() {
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
