/*
 * Represents a time of day with a fixed zone offset. It stores UTC seconds, a nanosecond part, and
 * the offset in hours-and-minutes form such as 130 or -530. The getters add the offset back to
 * report local fields. FormatWith converts through a cached fixed-offset zone from TimeZoneCache
 * and writes the offset suffix, and the comparisons work on the UTC seconds. WrapToDay brings
 * seconds that moved past either end of a day back into one day for CompareToDateTimeParts.
 */
using System;

namespace DataProvider
{
  internal sealed class ZonedTimeOfDay : TimeOfDay
  {
    /// <summary>
    /// Shared by all instances, so the TimeZoneInfo for each offset is built once and reused.
    /// </summary>
    private static TimeZoneCache ZoneCache;
    private int utcSeconds;
    private int nanoseconds;
    /// <summary>
    /// Holds hours times 100 plus minutes, signed: 130 is +01:30 and -530 is -05:30.
    /// </summary>
    private short offset;
    private static long SecondsPerDay = 86400L;
    private static DateTime Epoch;

    static ZonedTimeOfDay()
    {
      ZoneCache = new TimeZoneCache();
      Epoch = new DateTime(621355968000000000, DateTimeKind.Utc);
    }

    protected internal ZonedTimeOfDay(int hours, int minutes, int seconds, int nanos, short zoneOffset)
    {
      utcSeconds = hours * 3600 + minutes * 60 + seconds;
      // Local 10:00 at offset 130 gives 36000 - 5400 = 30600 UTC seconds. Just after midnight with
      // a positive offset the value goes negative: 00:30 at offset 100 gives -1800.
      utcSeconds -= (zoneOffset / 100) * 3600 + (zoneOffset % 100) * 60;
      nanoseconds = nanos;
      offset = zoneOffset;
    }

    public override int GetDays()
    {
      // Adding the offset back recovers the local seconds, so the fields are the ones that were
      // given, not UTC.
      int localSeconds = utcSeconds + GetOffsetSeconds();
      int result = (localSeconds / 24 / 3600);
      return result;
    }

    public override int GetHours()
    {
      int localSeconds = utcSeconds + GetOffsetSeconds();
      int result = (localSeconds / 3600 % 24);
      return result;
    }

    public override int GetMinutes()
    {
      int localSeconds = utcSeconds + GetOffsetSeconds();
      int result = (localSeconds / 60 % 60);
      return result;
    }

    public override int GetSeconds()
    {
      int localSeconds = utcSeconds + GetOffsetSeconds();
      int result = (localSeconds % 60);
      return result;
    }

    public override int GetMilliseconds()
    {
      int result = (nanoseconds / 1000000);
      return result;
    }

    public override long GetNanoseconds()
    {
      long result = nanoseconds;
      return result;
    }

    /// <summary>
    /// A time of day with an offset is never treated as negative.
    /// </summary>
    public override bool IsNegative()
    {
      bool result = false;
      return result;
    }

    public override TimeSpan ToTimeSpan()
    {
      // Uses the stored zone offset, so the result is the local time as it was given.
      TimeSpan localOffset = TimeSpan.FromSeconds(GetOffsetSeconds());
      TimeSpan result = TimeSpan.FromTicks(utcSeconds * TimeSpan.TicksPerSecond + nanoseconds / 100).Add(localOffset);

      return result;
    }

    public override string FormatWith(TimeOfDay.FormatOptions options)
    {
      SqlBuilder builder = new SqlBuilder(22);
      int hour, minute, second;
      // The UTC seconds are placed on Epoch and converted into the zone for this offset, so hour,
      // minute and second come from the local wall time. A negative utcSeconds still yields the
      // local time of day.
      TimeZoneInfo zone = ZoneCache.GetZone(offset);
      DateTime local = Epoch.AddSeconds(utcSeconds);
      local = TimeZoneInfo.ConvertTime(local, zone);
      hour = local.Hour;
      minute = local.Minute;
      second = local.Second;
      builder.NM(hour < 10 ? "0" : "").NM(hour).NM(minute < 10 ? ":0" : ":").NM(minute)
        .NM(second < 10 ? ":0" : ":").NM(second);
      int absOffset, offsetHours, offsetMinutes;
      string text;
      // A fraction is written only for a positive nanosecond part.
      bool flag = (nanoseconds > 0);
      if (flag)
      {
        TimeOfDay.AppendFraction(builder, nanoseconds);
      }
      flag = (offset == 0);
      if (flag)
      {
        // Bit 2 of options.Step chooses "Z" over "+00:00" for a zero offset.
        flag = (options.Step & 2) != 0;
        if (flag)
        {
          builder.NM("Z");
        }
        else
        {
          builder.NM("+00:00");
        }
      }
      else 
      {
        // The offset is written as a sign, two-digit hours, a colon and two-digit minutes, so -530
        // becomes "-05:30" and 130 becomes "+01:30".
        builder.NM(offset < 0 ? "-" : "+");
        absOffset = Math.Abs(offset);
        offsetHours = (absOffset / 100);
        offsetMinutes = (absOffset % 100);
        builder.NM(offsetHours < 10 ? "0" : "").NM(offsetHours).NM(":").NM(offsetMinutes < 10 ? "0" : "").NM(offsetMinutes);
      }

      text = builder.ToString();
      return text;
    }

    public override int GetHashCode()
    {
      int seconds = utcSeconds;
      int nanos = nanoseconds;
      // Uses only UTC seconds and nanoseconds, so equal instants at different offsets hash alike,
      // consistent with the comparison below.
      int hash = (seconds ^ nanos);

      return hash;
    }

    public override int CompareToTimeOfDay(TimeOfDay other)
    {
      int ownSeconds, otherSeconds, nanosDifference, result;
      bool flag = !(other is ZonedTimeOfDay);
      if (!flag)
      {
        // Compares utcSeconds, so 10:00+0100 and 09:00+0000 are the same instant and compare
        // equal.
        ownSeconds = utcSeconds;
        otherSeconds = ((ZonedTimeOfDay)other).utcSeconds;
        flag = ownSeconds <= otherSeconds;
        if (!flag)
        {
          result = 1;
        }
        else
        {
          flag = ownSeconds >= otherSeconds;
          if (!flag)
          {
            result = -1;
          }
          else
          {
            nanosDifference = nanoseconds - ((ZonedTimeOfDay)other).nanoseconds;
            flag = nanosDifference <= 0;
            if (!flag)
            {
              result = 1;
            }
            else
            {
              flag = nanosDifference >= 0;
              if (!flag)
              {
                result = -1;
              }
              else 
              {
                result = 0;
              }
            }
          }
        }
      }
      else 
      {
        result = base.CompareToTimeOfDay(other);
      }

      return result;
    }

    public override int CompareToDateTimeParts(DateTimeParser other)
    {
      // Both sides are reduced to seconds within one day before comparing. The parser's three
      // parts are weighted 3600, 60 and 1, and a nonzero other.Ep() is subtracted before wrapping.
      long ownSeconds = WrapToDay(utcSeconds);
      long otherSeconds = other.Ew() * 3600 + other.Eg() * 60 + other.EQ();
      int otherOffset = other.Ep();
      int ownMillis, otherMillis, result;
      bool flag = otherOffset == 0;
      if (!flag)
      {
        otherSeconds = WrapToDay(otherSeconds - otherOffset);
      }

      flag = !(ownSeconds == otherSeconds);
      if (!flag)
      {
        // Equal seconds are tie-broken at millisecond precision only, against other.EX().
        ownMillis = (nanoseconds / 1000000);
        otherMillis = other.EX();
        flag = !(ownMillis == otherMillis);
        if (!flag)
        {
          result = 0;
        }
        else
        {
          flag = ownMillis <= otherMillis;
          if (!flag)
          {
            result = 1;
          }
          else 
          {
            result = -1;
          }
        }
      }
      else
      {
        flag = ownSeconds <= otherSeconds;
        if (!flag)
        {
          result = 1;
        }
        else 
        {
          result = -1;
        }
      }

      return result;
    }

    private int GetOffsetSeconds()
    {
      // Uses the same hhmm split as the constructor: 130 gives 3600 + 1800 = 5400 seconds.
      int result = (offset / 100) * 3600 + (offset % 100) * 60;

      return result;
    }

    /// <summary>
    /// Applies at most one day of correction: -1800 becomes 84600 and 90000 becomes 3600. Exactly
    /// 86400 is left as is, and values more than one day out of range stay out of range.
    /// </summary>
    private static long WrapToDay(long seconds)
    {
      long result;
      bool flag = seconds >= 0;
      if (!flag)
      {
        seconds += SecondsPerDay;
      }
      else
      {
        flag = seconds <= SecondsPerDay;
        if (!flag)
        {
          seconds -= SecondsPerDay;
        }
      }

      result = seconds;
      return result;
    }
  }
}
