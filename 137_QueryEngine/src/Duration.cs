/*
 * Represents a time or duration as one signed count of milliseconds. It is built from day, hour,
 * minute, second and millisecond parts and split back into them on demand by division and
 * remainder. Formatting, hashing and both comparisons all read that single count. TimeValue's
 * parser creates this type when no offset is kept, passing the fraction scaled to three digits.
 */
using System;

namespace QueryEngine
{
	internal sealed class Duration : TimeValue
	{
		/// <summary>
		/// Time element is an absolute millisecond value from 0.
		/// </summary>
		protected internal long TotalMilliseconds;

		/// <param name="d"> i </param>
		/// 
		/// <param name="h"> i </param>
		/// 
		/// <param name="m"> i </param>
		/// 
		/// <param name="s"> i </param>
		/// 
		/// <param name="ff"> i </param>
		protected internal Duration(int d, int h, int m, int s, int ff)
		{
			// Parts are folded to seconds, then scaled, then the milliseconds are added. For
			// example, 1, 2, 3, 4, 5 gives 93784 s, then 93784005 ms.
			this.TotalMilliseconds = d * 24 * 3600 + h * 3600 + m * 60 + s;
			this.TotalMilliseconds *= 1000;
			this.TotalMilliseconds += ff;
		}

		public override int Days()
		{
			int th = (int)(this.TotalMilliseconds / 24 / 3600 / 1000);
			return th;
		}

		public override int Hours()
		{
			// Whole hours modulo 24 give the hour within the day: 93784005 ms is 26 whole hours,
			// so the result is 2.
			int tn = (int)((this.TotalMilliseconds / 3600 / 1000) % 24);
			return tn;
		}

		public override int Minutes()
		{
			int ts = (int)((this.TotalMilliseconds / 60L / 1000L) % 60);
			return ts;
		}

		public override int Seconds()
		{
			int ms = (int)((this.TotalMilliseconds / 1000L) % 60);
			return ms;
		}

		public override int Milliseconds()
		{
			int us = (int)((this.TotalMilliseconds) % 1000);
			return us;
		}

		public override long FractionalNanoseconds()
		{
			// Only milliseconds are stored, so the nanosecond part is the millisecond remainder
			// times one million.
			long ns = (this.TotalMilliseconds % 1000L) * 1000000L;
			return ns;
		}

		public override System.TimeSpan AsTimeSpan()
		{
			System.TimeSpan ts = System.TimeSpan.FromMilliseconds(this.TotalMilliseconds);
			return ts;
		}

		/// <summary>
		/// Formats to human friendly.
		/// </summary>
		public override string Format(TimeValue.FormatOptions opt)
		{
			string f = opt.CustomFormat;
			if (f == null)
			{
				if (this.Milliseconds() == 0)
				{
					f = "HH:mm:ss";
				}
				else
				{
					f = "HH:mm:ss.fff";
				}
			}
			// A millisecond is 10000 ticks, and the pattern prints the time of day of that tick
			// value, so whole days do not appear in the default patterns.
			string s = System.DateTime.FromBinary((this.TotalMilliseconds * 10000L)).ToString(f);
			return s;
		}

		/// <returns>     the hash code for this time. </returns>
		public override int GetHashCode()
		{
			long t = this.TotalMilliseconds;
			// Combines the low and high 32 bits of the count with XOR.
			int h = (int)t ^ (int)(t >> 32);
			return h;
		}

		public override int CompareTo2(TimeValue obj)
		{
			// local comparison.
			if (obj is Duration)
			{
				long cmp = this.TotalMilliseconds - ((Duration)obj).TotalMilliseconds;
				if (cmp > 0)
				{
					return 1;
				}
				else if (cmp < 0)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return base.CompareTo2(obj);
			}
		}

		public override int CompareToClock(TimeValueBox d)
		{
			int hr = 0; // start with 1.1.1970
			int mn = d.Jc();
			int sc = d.JI();
			int ms = d.Jq();
			int ns = d.JW();

			// Uses the same weights as the constructor, with zero days, so the total can be
			// compared directly with TotalMilliseconds.
			long lb = (hr * 24 * 3600 + mn * 3600 + sc * 60 + ms) * 1000 + ns;

			if (this.TotalMilliseconds == lb)
			{
				return 0;
			}
			else if (this.TotalMilliseconds > lb)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}
	}
}
