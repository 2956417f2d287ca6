/*
 * Keeps a time as one total-seconds count plus a nanosecond remainder, and derives days, hours,
 * minutes and seconds from that count by division and modulo. Comparison with another instance
 * orders by seconds, then nanoseconds; any other TimeOfDay kind falls back to the base TimeSpan
 * comparison.
 */
using System;

namespace DataProvider
{
	/// <summary> A Time object holding whole seconds and nanoseconds.
	/// </summary>
	sealed class PreciseTimeOfDay:TimeOfDay
	{
		protected internal int TotalSeconds;
		
		private int nanoseconds;
		
		
		protected internal PreciseTimeOfDay(int a, int b, int c, int d, int e)
		{
			// Folds every part into seconds; for example (0, 1, 2, 3, n) gives 3600 + 120 + 3 =
			// 3723.
			this.TotalSeconds = a * 24 * 3600 + b * 3600 + c * 60 + d;
			this.nanoseconds = e;
		}
		
		public override int GetDays()
		{
			int ret_eu = this.TotalSeconds / 24 / 3600;
			return ret_eu;
		}
		
		public override int GetHours()
		{
			// Wraps at 24, so 3723 seconds gives 3723 / 3600 = 1, and 1 % 24 = 1.
			int ret_eb = this.TotalSeconds / 3600 % 24;
			return ret_eb;
		}
		
		public override int GetMinutes()
		{
			int ret_ee = this.TotalSeconds / 60 % 60;
			return ret_ee;
		}
		
		public override int GetSeconds()
		{
			int ret_ei = this.TotalSeconds % 60;
			return ret_ei;
		}
		
		public override int GetMilliseconds()
		{
			// Truncates, so 1,500,000 ns gives 1 ms.
			int ret_eR = this.nanoseconds / (1000 * 1000);
			return ret_eR;
		}
		
		public override long GetNanoseconds()
		{
			long ret_nano = this.nanoseconds;
			return ret_nano;
		}
		
		public override System.TimeSpan ToTimeSpan()
		{
			// A tick is 100 ns, so seconds scale by 10^7 and any remainder below 100 ns is
			// dropped.
			System.TimeSpan ret_towd = TimeSpan.FromTicks(TotalSeconds * 10000000L + this.nanoseconds / 100);
			return ret_towd;
		}
		
		public override System.String FormatWith(TimeOfDay.FormatOptions a)
		{
			System.DateTime jd = new System.DateTime(TotalSeconds * 10000000L + nanoseconds / 100);
			//Indeterminate date, due to lack of date info
			System.String timePat = a.Pattern;
			if (timePat == null)
			{
				// Milliseconds are shown only when nonzero; 1,500,000 ns selects the pattern with
				// "fff".
				if (this.GetMilliseconds() == 0)
				{
					timePat = "HH:mm:ss";
				}
				else
				{
					timePat = "HH:mm:ss.fff";
				}
			}
			
			System.String jdtime = jd.ToString(timePat);
			
			return jdtime;
		}
		
		
		public override int GetHashCode()
		{
			int low_k = TotalSeconds;
			int high_k = nanoseconds;
			int ret_hash = low_k ^ high_k;
			return ret_hash;
		}
		
		public override int CompareToTimeOfDay(TimeOfDay value2)
		{
			PreciseTimeOfDay v2;
			
			if (value2 is PreciseTimeOfDay)
			{
				v2 = (PreciseTimeOfDay) value2;
				// Only the sign of the difference is used.
				int comp = TotalSeconds - v2.TotalSeconds;
				
				if (comp > 0) 
					return  1; 
				else if (comp < 0) return -1;
				
				comp = nanoseconds - v2.nanoseconds;
				
				if (comp > 0) 
					return  1; 
				else if (comp < 0)
					return -1;
				
				return 0;
			}

            return base.CompareToTimeOfDay(value2);
		}
		
		public override int CompareToDateTimeParts(DateTimeParser c)
		{
			int ret_compare = 0;
			int hour = c.Ew();
			int min = c.Eg();
			int sec = c.EQ();
			int mills = c.EX();
			long nanos = c.s() % 1000;
			
			const int ndays = 0;
			// Builds nanoseconds since midnight from the parser's fields, with days fixed at zero.
			long nthisTime = (((((ndays * 24 * 3600 + hour * 3600 + min * 60 + sec) * 1000 + mills) * 1000000L) + nanos * 100));
			
			// The long literal makes the product 64-bit, so a full day in nanoseconds fits.
			long nthisTime2 = this.TotalSeconds * 1000000000L + this.nanoseconds;
			
			if (nthisTime2 == nthisTime) 
				ret_compare = 0;
            else if (nthisTime2 > nthisTime) 
                ret_compare = 1;
            else 
                ret_compare = -1;
            
            return ret_compare;
        }
    }
}
