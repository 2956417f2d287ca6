using System;

namespace QueryEngine
{
	/// <summary>
	/// Internal time implementation:
	/// 
	/// Zulu and offset based.
	/// 
	/// </summary>
	internal sealed class OffsetTime : TimeValue
	{
		/// <summary>
		/// Time element is a second value of the day at UTC. So hour minute
		/// combine to form second.
		/// </summary>
		private int seconds;
		/// <summary>
		/// Nanosecond element in final part of time.
		/// </summary>
		private int nanos;
		/// <summary>
		/// Zone offset in hhmm form.
		/// </summary>
		private short offset;

		private static readonly TimeZoneCache zoneCache = new TimeZoneCache();

		// there are no actual leap seconds available. That's 86400 = 24*60*60
		private static readonly long SecondsPerDay = 86400L;

		private static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

		/// <param name="h"> i </param>
		/// 
		/// <param name="m"> i </param>
		/// 
		/// <param name="s"> i </param>
		/// 
		/// <param name="ff"> i </param>
		/// 
		/// <param name="g"> s </param>
		protected internal OffsetTime(int h, int m, int s, int ff, short g)
		{
			// Stored as the UTC second of the day. For example, 10:00 at +0200 gives 36000 - 7200
			// = 28800. The value may go negative or past 86400.
			seconds = h * 3600 + m * 60 + s;
			seconds -= ((g / 100) * 3600) + ((g) % 100) * 60;
			this.nanos = ff;
			offset = g;
		}

		public override int Days()
		{
			// Adds the offset back so the accessors report the local clock fields as parsed.
			int ao = seconds + OffsetSeconds();
			int th = ao / 24 / 3600;
			return th;
		}

		public override int Hours()
		{
			int ao = seconds + OffsetSeconds();
			int tn = (ao / 3600) % 24;
			return tn;
		}

		public override int Minutes()
		{
			int ao = seconds + OffsetSeconds();
			int ts = (ao / 60) % 60;
			return ts;
		}

		public override int Seconds()
		{
			int ao = seconds + OffsetSeconds();
			int ms = ao % 60;
			return ms;
		}

		public override int Milliseconds()
		{
			int us = this.nanos / 1000000;
			return us;
		}

		public override long FractionalNanoseconds()
		{
			long ns = this.nanos;
			return ns;
		}

		public override System.TimeSpan AsTimeSpan()
		{
			// Adds the stored offset, so the result is the local time as parsed.
			System.TimeSpan lc = System.TimeSpan.FromSeconds(OffsetSeconds());
			System.TimeSpan ts = System.TimeSpan.FromMilliseconds(seconds * 1000 + (this.nanos / 1000000)).Add(lc);
			return ts;
		}

		/// <summary>
		/// Output this in human readable form.
		/// </summary>
		public override string Format(TimeValue.FormatOptions opt)
		{
			SqlBuilder tm = new SqlBuilder(22);
			// Converts the UTC seconds to the stored offset's zone, so the printed clock time is
			// the local one, not UTC.
			System.TimeZoneInfo gtz = zoneCache.GetZone(offset);

			System.DateTime d = Epoch.AddSeconds(seconds);

			d = System.TimeZoneInfo.ConvertTime(d, gtz);
			int h = d.Hour;
			int m = d.Minute;
			int s = d.Second;

			tm.Py(h < 10 ? "0" : "").Py(h).Py(m < 10 ? ":0" : ":").Py(m).Py(s < 10 ? ":0" : ":").Py(s);

			if (this.nanos > 0)
			{
				TimeValue.AppendFraction(tm, this.nanos);
			}

			if (this.offset != 0)
			{
				tm.Py(this.offset < 0 ? "-" : "+");
				int ago = System.Math.Abs(this.offset);
				int txo = ago / 100;
				int no = ago % 100;

				// Written as ±hh:mm; for example, -530 prints as "-05:30".
				tm.Py(txo < 10 ? "0" : "").Py(txo).Py(":").Py(no < 10 ? "0" : "").Py(no);
			}
			else if ((opt.MinDigits & 2) != 0)
			{
				tm.Py("Z");
			}
			else
			{
				tm.Py("+00:00");
			}

			string ts = tm.ToString();
			return ts;
		}

		/// <returns>     the hash code for this time. </returns>
		public override int GetHashCode()
		{
			int go = seconds;
			int ac = this.nanos;
			int ah = go ^ ac;
			return ah;
		}

		public override int CompareTo2(TimeValue obj)
		{
			// UTC comparison.
			if (obj is OffsetTime)
			{
				// Compares the UTC seconds of the day, so equal instants at different offsets
				// compare equal; nanoseconds break ties.
				int m1 = seconds;
				int m2 = ((OffsetTime)obj).seconds;
				if (m1 > m2)
				{
					return 1;
				}
				else if (m1 < m2)
				{
					return -1;
				}
				else
				{
					int cmp = this.nanos - ((OffsetTime)obj).nanos;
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
			}
			else
			{
				return base.CompareTo2(obj);
			}
		}

		public override int CompareToClock(TimeValueBox d)
		{
			// Both sides are brought to UTC seconds within a day before comparing. The box's Ja()
			// is subtracted as seconds here, while the fraction is compared in milliseconds.
			long rt = WrapDay(seconds); // real time on this
			// db time.
			long io = d.Jc() * 3600 + d.JI() * 60 + d.Jq();
			int go = d.Ja();
			if (go != 0)
			{
				io = WrapDay(io - go);
			}

			if (rt == io)
			{
				int a = this.nanos / 1000000;
				int b = d.JW();

				if (a == b)
				{
					return 0;
				}
				else if (a > b)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else if (rt > io)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		private int OffsetSeconds()
		{
			// hhmm to seconds; for a negative offset C# division and remainder both keep the sign:
			// -530 gives -18000 - 1800 = -19800.
			int ac = offset / 100 * 3600 + (offset % 100) * 60;
			return ac;
		}

		private static long WrapDay(long s)
		{
			long r;
			// Wraps only once in each direction.
			if (s < 0)
			{
				s += OffsetTime.SecondsPerDay;
			}
			else if (s >= OffsetTime.SecondsPerDay)
			{
				s -= OffsetTime.SecondsPerDay;
			}
			r = s;
			return r;
		}
	}

}
