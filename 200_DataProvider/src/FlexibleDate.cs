using System;
using System.Globalization;
using DataProvider;

namespace DataProvider {
/// <summary>
/// Handles dates, time zones and conversions.
/// </summary>
internal sealed class FlexibleDate
{

  /// <summary>
  /// Date field.
  /// </summary>
  private DateTime dateValue; 

  /// <summary>
  /// Set of allowable formats for ParseExact.
  /// </summary>
  public static string[] ParseFormats=new string[] {
        "ddd, d MMM yy HH:mm:ss zzz",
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
        "R",
        "s",
        "U",
        "u",
        "G",
        "g",
        "F",
        "f",
        "yyMMddHHmmssZ",
        "yyyyMMddHHmmssZ",
        "yyMMddHHmmsszzzz",
        "yyyyMMddHHmmsszzzz",
        "yyyyMMddHHmmssffff",
        "dd-MMM-yyyy HH:mm:ss",
        "yyyy'-'MM'-'dd HH':'mm':'ss",
        "MMM dd yyyy HH:mm:ss"
	};

  private static DateTimeFormatInfo EnglishFormat=new CultureInfo("en-US").DateTimeFormat;

  // For the ease of distinguishing between "set" and "unset" date.
  private static DateTime ZeroDate=new DateTime(0);

  /// <summary>
  /// Determines whether the given date is the "zero" date used for initialization.
  /// </summary>
	private static bool IsZeroDate(DateTime d) {
		return d==ZeroDate;
	}

	/// <summary>
	/// Current date in the format MM/dd/yyyy HH:mm:ss.
	/// </summary>
	/// <returns>The current date.</returns>
	public static string CurrentDateText() {
		return FormatCurrent("MM/dd/yyyy HH:mm:ss");
	}

  /// <summary>
  /// Returns the current date time in the specified format.
  /// </summary>
  /// <param name="format">String format</param>
  /// <returns>The current date in the specified format.</returns>
  public static string FormatCurrent(string format)
  {
    return new FlexibleDate().Format(format);
  }

  /// <summary>
  /// Converts the given date string in one of the allowed formats to a DateTime object. 
  /// </summary>
  /// <param name="s">The string to parse.</param>
	internal static DateTime ParseDate(string s) {
		return ParseDateLenient(s, true);
	}

  /// <summary>
  /// Converts the given date string in one of the allowed formats to a DateTime object. 
  /// </summary>
  /// <param name="s">The string to parse.</param>
  /// <param name="adjustDaylight">Whether to adjust for daylight savings time.</param>
	internal static DateTime ParseDateLenient(string s, bool adjustDaylight) {
		return ParseWithFormats(s, ParseFormats, adjustDaylight);
	}

  /// <exception cref="ArchiveException"></exception>
	internal static DateTime ParseWithFormats(string s, string[] formats, bool adjustDaylight) {
		try {

			DateTime date;
			try {
				date=DateTime.ParseExact(s, formats, EnglishFormat, DateTimeStyles.AllowWhiteSpaces); 
			}
			catch (Exception exc) {
			  string[] zones={ "ACDT", "+10:30",
			                    "ACST", "+09:30",
			                    "ADT", "-03:00",
			                    "AEDT", "+11:00",
			                    "AEST", "+10:00",
			                    "AHDT", "-09:00",
			                    "AHST", "-10:00",
			                    "AST", "-04:00",
			                    "AT", "-02:00",
			                    "AWDT", "+09:00",
			                    "AWST", "+08:00",
			                    "BAT", "+03:00",
			                    "BDST", "+02:00",
			                    "BET", "-11:00",
			                    "BST", "-03:00",
			                    "BT", "+03:00",
			                    "BZT2", "-03:00",
			                    "CADT", "+10:30",
			                    "CAST", "+09:30",
			                    "CAT", "-10:00",
			                    "CCT", "+08:00",
			                    "CDT", "-05:00",
			                    "CED", "+02:00",
			                    "CET", "+01:00",
			                    "CEST", "+02:00",
			                    "CST", "-06:00",
			                    "EAST", "+10:00",
			                    "EDT", "-04:00",
			                    "EED", "+03:00",
			                    "EET", "+02:00",
			                    "EEST", "+03:00",
			                    "EST", "-05:00",
			                    "FST", "+02:00",
			                    "FWT", "+01:00",
			                    "GMT", "+00:00",
			                    "GST", "+10:00",
			                    "HDT", "-09:00",
			                    "HST", "-10:00",
			                    "IDLE", "+12:00",
			                    "IDLW", "-12:00",
			                    "IST", "+05:30",
			                    "IT", "+03:30",
			                    "JST", "+09:00",
			                    "JT", "+07:00",
			                    "MDT", "-06:00",
			                    "MED", "+02:00",
			                    "MET", "+01:00",
			                    "MEST", "+02:00",
			                    "MEWT", "+01:00",
			                    "MST", "-07:00",
			                    "MT", "+08:00",
			                    "NDT", "-02:30",
			                    "NFT", "-03:30",
			                    "NT", "-11:00",
			                    "NST", "+06:30",
			                    "NZ", "+11:00",
			                    "NZST", "+12:00",
			                    "NZDT", "+13:00",
			                    "NZT", "+12:00",
			                    "PDT", "-07:00",
			                    "PST", "-08:00",
			                    "ROK", "+09:00",
			                    "SAD", "+10:00",
			                    "SAST", "+09:00",
			                    "SAT", "+09:00",
			                    "SDT", "+10:00",
			                    "SST", "+02:00",
			                    "SWT", "+01:00",
			                    "USZ3", "+04:00",
			                    "USZ4", "+05:00",
			                    "USZ5", "+06:00",
			                    "USZ6", "+07:00",
			                    "UT", "-00:00",
			                    "UTC", "-00:00",
			                    "UZ10", "+11:00",
			                    "WAT", "-01:00",
			                    "WET", "-00:00",
			                    "WST", "+08:00",
			                    "YDT", "-08:00",
			                    "YST", "-09:00",
			                    "ZP4", "+04:00",
			                    "ZP5", "+05:00",
			                    "ZP6", "+06:00",
			                    "Z", "+00:00",
			};
			
			bool found=false;
			int i=0;
			for (i=0; i<zones.Length; i+= 2) {
				if (s.ToUpper().EndsWith(zones[i], StringComparison.Ordinal)) { found=true; break; }
			}
			
			if (found) {
				s=s.Substring(0, s.Length-zones[i].Length)+zones[i+1];
				date=DateTime.ParseExact(s, formats, EnglishFormat, DateTimeStyles.AllowWhiteSpaces);
			}
			else {
				throw exc;
			} 
		}

      if (adjustDaylight) {
        if (ByteConstants.W()) {
          try {
            if (!RegistryReader.IsDaylightTimeDisabled()) {
              // Adjust for daylight savings time if applicable
              TimeZone z=TimeZone.CurrentTimeZone;
              if (z.IsDaylightSavingTime(date) && !z.IsDaylightSavingTime(DateTime.Now)) {
                date=date.AddHours(-1);
              }				
              else if (!z.IsDaylightSavingTime(date) && z.IsDaylightSavingTime(DateTime.Now)) {
                date=date.AddHours(+1);
              }
            }
          }
          catch {}
        }
      }
			return date;
		}
		catch (Exception exc) {
		  throw new ArchiveException(202, "Date string is in an unknown format.");
		}
	}
	/// <summary>
	/// Converts this date into the specified format. 
	/// </summary>
	/// <param name="d">The date to convert.</param>
	/// <param name="format">The desired date format.</param>
	/// <returns>The date as a string.</returns>
	internal static string FormatDate(DateTime d, string format) {
    try {
      string str=d.ToString(format, EnglishFormat);
      // fix up time zone after ending "+" or "-"
      return PatternMatcher.ReplaceMatch(str, "([+-]\\d\\d):(\\d\\d)", "$1$2");
    } catch (Exception exc) {}
    throw new ArchiveException(202, "Could not understand date format string.");
	}



 /// <summary>
 /// Gets the current date in the default format. 
 /// </summary>
  public static string FormatDefault() {
  	return FormatCurrent("");
  }


	public static int GetOffsetHours(DateTime d) {
		TimeZoneInfo tzi=TimeZoneInfo.Local;
		var hours=tzi.GetUtcOffset( IsZeroDate(d)?DateTime.Now:d ).Hours;
		return hours;
	}

  /// <summary>
  /// Creates a Date object initialized to the current date and time.
  /// </summary>
  public static FlexibleDate Create() {
  	return new FlexibleDate();
  }

  /// <summary>
  /// Creates a Date object initialized to the current date and time.
  /// </summary>
  public FlexibleDate() : this(DateTime.Now) {}

  /// <summary>
  /// Creates a Date object with a given date and time.
  /// </summary>
  /// <param name="d">The given date and time.</param>
  public FlexibleDate(DateTime d) {
    dateValue=d;
  }

  /// <summary>
  /// String constructor, parses the date from one of the allowed formats.
  /// </summary>
  /// <param name="s">The string to construct the date from.</param>
  public FlexibleDate(string s) : this(ParseDate(s)) {} 


  /// <summary>
  /// Constructs based on a presumable milliseconds since the epoch - this is JavaScript style.
  /// </summary>
  /// <param name="msFromEpoch">The number of milliseconds from the epoch (JavaScript style = UTC).</param>
	public FlexibleDate(long msFromEpoch) {
	  DateTime baseDt=new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	  baseDt=baseDt.AddMilliseconds(msFromEpoch);
		dateValue=baseDt.ToLocalTime();
	}


  /// <summary>
  /// Attempts to construct from the given format.
  /// </summary>
  /// <param name="date">The date string.</param>
  /// <param name="format">The string format to try.</param>
  public FlexibleDate(string date, string format) : this(ParseWithFormats(date, new string[]{format}, false)) {}


  /// <summary>
  /// Returns this date in a format fit for display.
  /// </summary>
  public override string ToString() {
  	return Format("MM/dd/yyyy HH:mm:ss");
  }

  /// <summary>
  /// Returns this date in the format specified. 
  /// </summary>
  /// <param name="format">The format in which to return a string representation.</param>
  /// <returns>A string representation of this date.</returns>
  public string Format(string format) {
  	return FormatDate(dateValue, format);
  }

  public DateTime ToDateTime() {
    return dateValue;
  }

  /// <summary>
  /// Returns the UTC milliseconds from epoch (JavaScript). 
  /// </summary>
  public long ToUnixMilliseconds() {
    DateTime d=new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    return (long)((dateValue.ToUniversalTime())-d).TotalMilliseconds;
  }

  /// <summary>
  /// Returns the time zone-adjusted milliseconds from epoch (Java).
  /// </summary>
  public long ToLocalMilliseconds() {
    DateTime d=new DateTime(1970, 1, 1, 0, 0, 0);
    return  (long)(dateValue-d).TotalMilliseconds;
  }

  /// <summary>
  /// Writes this date in UTC in the given format.
  /// </summary>
  /// <param name="format">Format of the string to return.</param>
  /// <returns>A string representation of this date, in UTC. </returns>
  public string FormatUtc(string format) {
    return FormatDate(dateValue.ToUniversalTime(), format);
  }

  /// <summary>
  /// Gets the zone offset in hours.
  /// </summary>
  /// <returns>An integer indicating the number of hours in this date's zone.</returns>
	public int UtcOffsetHours() {
		return GetOffsetHours(ToDateTime());
	}

  /// <summary>
  /// Gets the zone offset as (+|-)##:##.
  /// </summary>
  /// <returns>String representation of the zone as +/-hh:mm.</returns>
  public string UtcOffsetText() {
    int zone=this.UtcOffsetHours();
    string mins=zone>0 ? zone.ToString() : (-zone).ToString();
    return zone<=-10 ? "-"+mins+":00" : (zone<0 ? "-0"+mins+":00" : (zone<10 ? "+0"+mins+":00" : "+"+mins+":00"));
  }


  public int GetYear() {
    return dateValue.Year;
  }

  /// <summary>
  /// Adds the specified number of hours.
  /// </summary>
  /// <param name="hours">Negative quantity to subtract.</param>
  /// <returns>This Date.</returns>
  public FlexibleDate AddHours(int hours) {
    dateValue=dateValue.AddHours(hours);
    return this;
  }

  public FlexibleDate AddMilliseconds(long ms) {
    dateValue=dateValue.AddMilliseconds(ms);
    return this;
  }

  public FlexibleDate AddSeconds(int seconds) {
    dateValue=dateValue.AddSeconds(seconds);
    return this;
  }


  public int CompareDates(FlexibleDate d) {
	  return ToDateTime().CompareTo(d.ToDateTime());
  }

}
}
