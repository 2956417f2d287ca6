/*
 * Converts BigQuery numeric and time text into integers and interval strings. k turns scientific
 * notation into an integer scaled by 10^6. F turns a seconds timestamp into a count built from a,
 * V and Y, and R does the same for a date-time string. Q parses an interval into signed months,
 * days and a time amount. G renders that amount as a "P…Y…M…DT…H…M…S" duration, and X formats
 * separate months, days and microseconds as "Y-M D H:M:S.ffffff".
 */
using dbo230h;
using System;

namespace dbo230h
{
	internal class EKW
	{
		public static long H = 62135596800000000;

		public static long a = 62135596800;

		public static long b = 719162;

		public static long c = 864000000000;

		public static long Y = 10;

		public static long p = 10000;

		public static long V = 10000000;

		public static long r = 1000000;

		/// <summary>
		/// E to n form a unit ladder: O = 60·E and J = 60·O, while M, u and n are 1000 times E, O
		/// and J, so n = 3,600,000,000,000.
		/// </summary>
		public static long E = 1000000;

		public static long O = 60 * E;

		public static long J = 60 * O;

		public static long M = 1000 * E;

		public static long u = 1000 * O;

		public static long n = 1000 * J;

		/// <summary>
		/// Left-pads to six digits: 0 gives "000000", and 1 gives five zeros followed by "1".
		/// </summary>
		private static void AppendMicros(long micros, KKl builder)
		{
			if (micros == 0L)
			{
				builder.at("000000");
			}
			else
			{
				int scale = 1;
				while (micros * scale < 100000L)
				{
					builder.at("0");
					scale *= 10;
				}
				builder.at(micros);
			}
		}

		/// <summary>
		/// Reads the digits after the last 'E' as the exponent and keeps exponent+7 mantissa
		/// digits, rounding on the next digit and padding with zeros. For example, "-1.2345678E2"
		/// keeps 9 digits, finds 8, pads one zero and returns -123456780.
		/// </summary>
		public static long k(string value)
		{
			int expIndex = value.LastIndexOf('E');
			int exponent = 0;
			for (int i = expIndex + 1; i < value.Length; i++)
			{
				exponent = exponent * 10 + (value[i] - 48);
			}
			int sign = 1;
			int start = 0;
			if (value[0] == '-')
			{
				start = 1;
				sign = -1;
			}
			long mantissa = 0L;
			int remaining = exponent + 1 + 6;
			int roundUp = 0;
			for (int i = start; i < value.Length; i++)
			{
				char ch = value[i];
				if (ch == '.')
				{
					continue;
				}
				if (ch == 'E')
				{
					break;
				}
				if (remaining == 0)
				{
					if (ch >= '5')
					{
						roundUp = 1;
					}
					break;
				}
				mantissa = mantissa * 10 + (long)(ch - 48);
				remaining--;
			}
			while (remaining > 0)
			{
				mantissa *= 10L;
				remaining--;
			}
			return (mantissa + (long)roundUp) * (long)sign;
		}

		/// <summary>
		/// Each component has its own sign. For example, months 14, days -3 and micros 3723000001
		/// give "1-2 -3 1:2:3.000001".
		/// </summary>
		public static string X(long months, long days, long micros)
		{
			string monthSign = ((months >= 0) ? "" : "-");
			string daySign = ((days >= 0) ? "" : "-");
			string timeSign = ((micros >= 0) ? "" : "-");
			months = Math.Abs(months);
			days = Math.Abs(days);
			micros = Math.Abs(micros);
			long years = months / 12;
			months %= 12;
			long hours = micros / J;
			micros %= J;
			long minutes = micros / O;
			micros %= O;
			long seconds = micros / E;
			micros %= E;
			KKl builder = new KKl();
			builder.at(monthSign).at(years).at("-")
				.at(months)
				.at(" ");
			builder.at(daySign).at(days).at(" ");
			builder.at(timeSign).at(hours).at(":")
				.at(minutes)
				.at(":")
				.at(seconds)
				.at(".");
			AppendMicros(micros, builder);
			return builder.ToString();
		}

		/// <summary>
		/// The first pass counts separators, ignoring a sign at the start of each space-separated
		/// group, to choose the leftmost component. A dash means year-month, two spaces without
		/// dashes mean month-day-time, one space with colons means day-time, and two or more colons
		/// alone mean a bare time. Anything else throws PP.
		/// </summary>
		public static long[] Q(string d)
		{
			int spaces = 0;
			int colons = 0;
			int dashes = 0;
			bool atStart = true;
			for (int i = 0; i < d.Length; i++)
			{
				char ch = d[i];
				if (atStart)
				{
					atStart = false;
					if (ch == '-' || ch == '+')
					{
						continue;
					}
				}
				switch (ch)
				{
				case ' ':
					spaces++;
					atStart = true;
					break;
				case ':':
					colons++;
					break;
				case '-':
					dashes++;
					break;
				}
			}
			int signIndex;
			int part;
			if (spaces >= 2)
			{
				signIndex = 0;
				if (dashes > 0)
				{
					part = 0;
				}
				else
				{
					if (dashes != 0)
					{
						throw new PP("BigQuery", "Invalid interval '" + d + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
					}
					part = 1;
				}
			}
			else if (spaces == 1)
			{
				if (dashes > 0)
				{
					signIndex = 0;
					part = 0;
				}
				else
				{
					if (colons <= 0)
					{
						throw new PP("BigQuery", "Invalid interval '" + d + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
					}
					signIndex = 1;
					part = 2;
				}
			}
			else if (dashes > 0)
			{
				signIndex = 0;
				part = 0;
			}
			else
			{
				if (colons <= 1)
				{
					throw new PP("BigQuery", "Invalid interval '" + d + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
				}
				signIndex = 2;
				part = 3;
			}
			// A sign at the start of a group applies to the next of the three components,
			// beginning at signIndex. Digits accumulate until the expected separator moves parsing
			// to the next part.
			long[] signs = new long[3] { 1L, 1L, 1L };
			long[] parts = new long[7];
			char[] separators = new char[7] { '-', ' ', ' ', ':', ':', '.', 'x' };
			int fractionDigits = 6;
			atStart = true;
			for (int j = 0; j < d.Length; j++)
			{
				char ch = d[j];
				if (atStart)
				{
					if (ch == '-')
					{
						signs[signIndex] = -1L;
						j++;
					}
					else if (ch == '+')
					{
						j++;
					}
					ch = d[j];
					atStart = false;
					signIndex++;
				}
				// At most six fraction digits are accepted. A shorter fraction is padded to six,
				// so ".7" becomes 700000.
				if (part == 6)
				{
					if (fractionDigits == 0)
					{
						throw new PP("BigQuery", "BigQuery only supports microsecond precision in intervals. Cannot have more than 6 digits after the dot.");
					}
					if (ch >= '0' && ch <= '9')
					{
						parts[part] = parts[part] * 10 + (ch - 48);
						fractionDigits--;
						continue;
					}
					throw new PP("BigQuery", "Unexpected '" + ch + "' in interval '" + d + "', expected number.");
				}
				if (ch >= '0' && ch <= '9')
				{
					parts[part] = parts[part] * 10 + (ch - 48);
					continue;
				}
				if (ch != separators[part])
				{
					throw new PP("BigQuery", "Unexpected '" + ch + "' in interval '" + d + "', expected number or '" + separators[part] + "'.");
				}
				atStart = ch == ' ';
				part++;
			}
			while (fractionDigits > 0)
			{
				parts[6] *= 10L;
				fractionDigits--;
			}
			// Months are years·12 plus months. Time is hours·n + minutes·u + seconds·M +
			// fraction·1000, so "4:5:6.7" gives 4n+5u+6M+700000000.
			return new long[3] { signs[0] * (parts[0] * 12 + parts[1]), signs[1] * parts[2], signs[2] * (parts[3] * n + parts[4] * u + parts[5] * M + parts[6] * 1000) };
		}

		/// <summary>
		/// Both year and month carry the month sign and all time fields carry the time sign.
		/// Microseconds come from the sub-second remainder divided by 1000.
		/// </summary>
		public static string G(string d)
		{
			long[] interval = Q(d);
			long months = interval[0];
			long days = interval[1];
			long nanos = interval[2];
			string monthSign = ((months >= 0) ? "" : "-");
			string daySign = ((days >= 0) ? "" : "-");
			string timeSign = ((nanos >= 0) ? "" : "-");
			months = Math.Abs(months);
			days = Math.Abs(days);
			nanos = Math.Abs(nanos);
			long years = months / 12;
			months %= 12;
			long hours = nanos / n;
			nanos %= n;
			long minutes = nanos / u;
			nanos %= u;
			long seconds = nanos / M;
			nanos %= M;
			long micros = nanos / 1000;
			KKl builder = new KKl();
			builder.at("P");
			builder.at(monthSign).at(years).at("Y");
			builder.at(monthSign).at(months).at("M");
			builder.at(daySign).at(days).at("D");
			builder.at("T");
			builder.at(timeSign).at(hours).at("H");
			builder.at(timeSign).at(minutes).at("M");
			builder.at(timeSign).at(seconds).at(".");
			AppendMicros(micros, builder);
			builder.at("S");
			return builder.ToString();
		}

		/// <summary>
		/// Parses by position: digits accumulate until the current part's separator ('-', '-', 'T',
		/// ':', ':', '.'), every character after '.' is a fraction digit, and the fraction is
		/// padded to six digits.
		/// </summary>
		public static long R(string d)
		{
			int part = 0;
			int[] parts = new int[7];
			char[] separators = new char[7] { '-', '-', 'T', ':', ':', '.', 'x' };
			int padding = 6;
			for (int i = 0; i < d.Length; i++)
			{
				char ch = d[i];
				if (part == 6)
				{
					parts[6] = parts[6] * 10 + (ch - 48);
					padding--;
				}
				else if (ch == separators[part])
				{
					part++;
				}
				else
				{
					parts[part] = parts[part] * 10 + (ch - 48);
				}
			}
			while (padding > 0)
			{
				parts[6] *= 10;
				padding--;
			}
			// Adds the fraction, scaled by Y, to the value Pa yields for the six date-time fields.
			long ticks = new Pa(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]).wj().v();
			return ticks + parts[6] * Y;
		}

		public static string F(string d)
		{
			// Exponent notation is converted by k, offset by H and then scaled by Y.
			if (d.Contains("E"))
			{
				long micros = k(d);
				long ticks = (H + micros) * Y;
				return string.Concat(ticks);
			}
			try
			{
				int dot = d.IndexOf('.');
				long seconds;
				int fraction;
				if (dot == -1)
				{
					seconds = aa.PB(d, 0L);
					fraction = 0;
				}
				else
				{
					// padding is 6 minus the number of fraction digits. For "12.5" (dot 2, length
					// 4) padding is 5, giving 500000. Longer fractions are cut to six digits,
					// round up on the seventh, and have negative padding, so no scaling is
					// applied.
					int padding = 6 - (d.Length - dot) + 1;
					seconds = aa.PB(KKa.I(d, 0, dot), 0L);
					string digits = KKa.m(d, dot + 1);
					bool roundUp = false;
					if (digits.Length > 6)
					{
						roundUp = digits[6] - 48 >= 5;
						digits = KKa.I(digits, 0, 6);
					}
					// The fraction takes the sign of the whole string, because seconds are parsed
					// separately.
					fraction = (aa.PP(digits, 0) + (roundUp ? 1 : 0)) * ((d[0] == '-') ? (-1) : 1);
					for (int i = 0; i < padding; i++)
					{
						fraction *= 10;
					}
				}
				long ticks = (a + seconds) * V + fraction * Y;
				return string.Concat(ticks);
			}
			catch (PP)
			{
				// When parsing throws PP, the input string is returned unchanged.
				return d;
			}
		}
	}
}
