using System;
using System.Data;
using System.Globalization;

using Microsoft.Win32;

namespace ralriRen
{
	/// <summary>
	/// This class formats dates in a way that's more programmatically useful than the standard Date
	/// constructor. This class supports RFC1123-compliant dates primarily, but can be extended to handle
	/// non-compliant dates and formats.
	/// </summary>
	internal sealed class fTZ
	{
		/// <summary>
		/// Formats to use if an RFC format is not recognized.
		/// </summary>
		public static string[] A = {"ddd, d MMM yy HH:mm:ss zzz", 
									  "ddd, d MMM yyyy HH:mm:ss zzz", 
									  "d MMM yy HH:mm:ss zzz", 
									  "d MMM yyyy HH:mm:ss zzz",
									  "MM/dd/yyyy HH:mm:ss",
									  "ddd, d MMM yy HH:mm:ss zz", 
									  "ddd, d MMM yyyy HH:mm:ss zz", 
									  "ddd, d MMM yy HH:mm:ss zzz", 
									  "ddd, d MMM yyyy HH:mm:ss zzz", 
									  "ddd, d MMM yy HH:mm:ss z", 
									  "ddd, d MMM yyyy HH:mm:ss z", 
									  "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
									  "dddd, MMMM dd, yyyy h:mm:ss tt",
									  "dddd, MMMM dd yyyy h:mm tt",
									  /* shortcut strings for FormatDateTime() */
									  "R", // RFC1123 here
									  "s", // Sortable date & time in local tz
									  "U", // Sortable date & time in GMT tz
									  "u", // Sortable date & time in GMT
									  "G", // Date & Time
									  "g", // Date, Short Time
									  "F", // Date in Long Format
									  "f", // Date in Short Format
									  "yyMMddHHmmssZ", // SimpleDateFormat's way of writing 2-digit year, militaryTZ
									  "yyyyMMddHHmmssZ", // SimpleDateFormat's way of writing 4-digit year, militaryTZ
									  "yyMMddHHmmsszzzz", // SimpleDateFormat's way of writing 2 digit year, GMT tz
									  "yyyyMMddHHmmsszzzz", // SimpleDateFormat's way of writing 4 digit year, GMT tz
									  "dd-MMM-yyyy HH:mm:ss"}; // Oracle specific

		private static DateTimeFormatInfo enUsFormat = new CultureInfo("en-US").DateTimeFormat;

		private DateTime value;

		/// <summary>
		/// Returns the current date in a useful standard format.
		/// </summary>
		public static string R(string format)
		{ 
			string result = new fTZ().v(format);
			return result; 
		}

		internal static DateTime s(string val)
		{
			DateTime d;
			try
			{
				// The string must match one of the patterns in A exactly, apart from whitespace.
				// Names are read using en-US.
				d = System.DateTime.ParseExact(val, A, enUsFormat, DateTimeStyles.AllowWhiteSpaces);
				try
				{
					RegistryKey rk = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
					if (rk != null)
					{
						bool DisableAutoDaylightTimeSet = ((int)rk.GetValue("DisableAutoDaylightTimeSet", 0)) == 1;
						// the time value given may or may not have DST applied...
						if (!(DisableAutoDaylightTimeSet))
						{
							TimeZone tz = TimeZone.CurrentTimeZone;
							if (tz.IsDaylightSavingTime(d) && !tz.IsDaylightSavingTime(DateTime.Now))
							{
								d = d.AddHours(-1.0);
							}
							else if (!tz.IsDaylightSavingTime(d) && tz.IsDaylightSavingTime(DateTime.Now))
							{
								d = d.AddHours(1.0);
							}
						}
						rk.Close();
					}
				}
				catch {} // there's no guarantee of registry access anyway. Use the date as reported.
			}
			catch (System.Exception)
			{
				// Every parse error, null included, becomes error 202.
				throw new Boo(202, "Date string is in an unknown format.");
			}
			return d;
		}

		internal static string L(DateTime val, string format)
		{
			try
			{
				// The "zzz" specifier gives "+05:00". The replacement turns it into the RFC form
				// "+0500".
				string result = val.ToString(format, enUsFormat);
				// the above line builds bad .net formats using the zzz format...
				return Bod.x(result, "([+-]\\d\\d):(\\d\\d)", "$1$2");
			}
			catch (System.Exception)
			{
			}
			// Reached only when formatting throws. An invalid format string is reported as error
			// 202.
			throw new Boo(202, "Could not understand date format string.");
		}

		/// <summary>
		/// Constructs a new instance, initialized to the current date of the host system.
		/// </summary>
		public fTZ() : this(DateTime.Now)
		{
		}

		/// <summary>
		/// Constructs a new instance, initialized to the specified date.
		/// </summary>
		/// <param name="val">The DateTime value to use for the class.</param>
		public fTZ(DateTime val)
		{
			value = val;
		}

		/// <summary>
		/// Converts this fTZ to a date in the "MM/dd/yyyy HH:mm:ss" format.
		/// </summary>
		public override string ToString()
		{
			string result = v("MM/dd/yyyy HH:mm:ss");
			return result;
		}

		/// <summary>
		/// Converts this fTZ to a valid date, in the specified format.
		/// </summary>
		/// <param name="format">.NET format string (yyyy/MM/dd) describing the desired date output.</param>
		public string v(string format)
		{
			string result = L(g(), format);
			return result;
		}

		/// <summary>
		/// Returns the date value of this fTZ.
		/// </summary>
		public DateTime g()
		{
			DateTime result = value;
			return result;
		}
	}
}
