namespace QueryEngine
{
	/// <summary>
	/// True local time. This has no conversion to UT.
	/// </summary>
	internal sealed class Interval : TimeValue
	{
		private int seconds;
		private int nanos;

		/// <param name="n"> b </param>
		/// 
		/// <param name="d"> i </param>
		/// 
		/// <param name="h"> i </param>
		/// 
		/// <param name="m"> i </param>
		/// 
		/// <param name="s"> i </param>
		/// 
		/// <param name="ff"> i </param>
		protected internal Interval(bool n, int d, int h, int m, int s, int ff)
		{
			// Holds whole seconds and a nanosecond part; a negative value negates both, so they
			// always share a sign.
			this.seconds = d * 24 * 3600 + h * 3600 + m * 60 + s;
			this.nanos = ff;
			if (n)
			{
				this.seconds = -this.seconds;
				this.nanos = -this.nanos;
			}
		}

		/// <param name="ss"> i </param>
		/// 
		/// <param name="ff"> i </param>
		protected internal Interval(int ss, int ff)
		{
			this.seconds = ss;
			this.nanos = ff;
		}

		public override int Days()
		{
			int th = seconds / 24 / 3600;
			return th;
		}

		public override int Hours()
		{
			int tn = (seconds / 3600) % 24;
			return tn;
		}

		public override int Minutes()
		{
			int ts = (seconds / 60) % 60;
			return ts;
		}

		public override int Seconds()
		{
			int ms = seconds % 60;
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
			System.TimeSpan ts = System.TimeSpan.FromMilliseconds(seconds * 1000L + (this.nanos / 1000000));
			return ts;
		}

		/// <summary>
		/// Output is humanly bearable.
		/// </summary>
		public override string Format(TimeValue.FormatOptions opt)
		{
			SqlBuilder tm = new SqlBuilder(23);
			int sec = System.Math.Abs(seconds);
			if (seconds < 0 || nanos < 0)
			{
				tm.Py("-");
			}

			int d;
			int h;
			// Flag bit 1 writes the day count and separator; otherwise days are folded into the
			// hour, so 26 hours prints as "26:00:00".
			if ((opt.Flags & 1) != 0)
			{
				d = sec / 24 / 3600;
				h = (sec / 3600) % 24;
				tm.Py(d).Py(opt.Separator);
			}
			else
			{
				d = 0;
				h = sec / 3600;
			}

			int m = (sec / 60) % 60;
			int s = sec % 60;

			// This will adapt to the fractional part.
			tm.Py(h < 10 ? "0" : "").Py(h).Py(m < 10 ? ":0" : ":").Py(m).Py(s < 10 ? ":0" : ":").Py(s);

			int ns = System.Math.Abs(this.nanos);
			if (ns > 0)
			{
				TimeValue.AppendFraction(tm, ns);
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
			// local comparison.
			if (obj is Interval)
			{
				int m1 = seconds;
				int m2 = ((Interval)obj).seconds;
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
					// Nanoseconds differ by less than 10^9 in magnitude, so this subtraction
					// cannot overflow.
					int cmp = this.nanos - ((Interval)obj).nanos;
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
	}

}
