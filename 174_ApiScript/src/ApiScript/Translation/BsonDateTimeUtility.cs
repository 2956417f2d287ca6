/*
 * Converts between date text, Unix-epoch milliseconds, 64-bit timestamps that hold seconds in the
 * high 32 bits and an increment in the low 32 bits, and BsonDateTime values.
 */
using System;
using System.Text;

namespace ApiScript.Translation
{
    using System.Globalization;

	internal class BsonDateTimeUtility
	{
		/// <summary>
		/// Shared UTF-8 encoding; BsonReader also uses it to decode strings and names.
		/// </summary>
		public static System.Text.Encoding Utf8 = System.Text.Encoding.UTF8;

		public BsonDateTimeUtility()
		{
		}

		/// <summary>
		/// A tick is 100 ns, so dividing the tick difference from the UTC epoch by 10000 gives
		/// milliseconds. For example, a UTC time one day after the epoch gives 86400000.
		/// </summary>
		public static long ParseToUnixMillis(string text)
		{
			long millis = (System.DateTime.Parse(text, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal).Ticks - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).Ticks) / 10000L;
			return millis;
		}

		/// <summary>
		/// Needs exactly two parts from StringUtility.t with a comma separator, seconds first and
		/// then increment, or it throws. The seconds are shifted into the high word and the
		/// increment is added, so 5 and 3 give 21474836483.
		/// </summary>
		public static long ParseTimestamp(string text)
		{
			string[] parts = StringUtility.t(text, ",");
			if (parts.Length != 2)
			{
				throw new BsonFormatException("The parameter of timestamp is not valid");
			}
			long seconds = StringHelper.vd(parts[0]);
			long increment = StringHelper.vd(parts[1]);
			return (seconds << 32) + increment;
		}

		/// <summary>
		/// Seconds up to int.MaxValue fill the high word and leave the increment at 0. Larger
		/// values clamp the high word at int.MaxValue and put the excess in the increment, so
		/// 2147483650 seconds give increment 3.
		/// </summary>
		public static long ToTimestamp(BsonDateTime value)
		{
			long seconds = value.oM() / 1000L;
			int increment = 0;
			int high;
			if (seconds <= 2147483647L)
			{
				high = (int)seconds;
			}
			else
			{
				high = int.MaxValue;
				increment = (int)(seconds - 2147483647L);
			}
			return ((long)high << 32) + increment;
		}

		public static string FormatDateTime(long millis, DateFormatter formatter)
		{
			// Builds the UTC instant millis after the epoch before it is wrapped and formatted.
			System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime dateTime = epoch.AddMilliseconds((double)millis);
			BsonDateTime value = new BsonDateTime(dateTime);
			value.b(0);

			return formatter.IM(value, null);
		}

		/// <summary>
		/// Uses the same epoch arithmetic as FormatDateTime, then converts the result to the
		/// machine's local time zone.
		/// </summary>
		public static BsonDateTime ToLocalDateTime(long millis)
		{
			System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime dateTime = epoch.AddMilliseconds((double)millis);
			System.DateTime local = dateTime.ToLocalTime();
			return new BsonDateTime(local);
		}
	}

}
