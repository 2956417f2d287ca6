/*
 * Represents a signed duration as a whole-second count plus a nanosecond part; for negative values
 * both are negated together. The getters split the seconds into days, hours, minutes and seconds.
 * FormatWith renders an optional day field, then hh:mm:ss and a fraction. Comparison with another
 * ElapsedTime goes by seconds first and then by nanoseconds.
 */
using System;

namespace DataProvider
{
  internal sealed class ElapsedTime : TimeOfDay
  {
    private int totalSeconds;
    private int nanoseconds;

    protected internal ElapsedTime(bool negative, int days, int hours, int minutes, int seconds, int nanos)
    {
      // Example: 1 day, 2 h, 3 min and 4 s give 86400 + 7200 + 180 + 4 = 93784 seconds.
      totalSeconds = ((days * 24) * 3600) + (hours * 3600) + (minutes * 60) + seconds;
      nanoseconds = nanos;
      bool flag = !negative;
      if (!flag)
      {
        totalSeconds = -totalSeconds;
        nanoseconds = -nanoseconds;
      }
    }

    protected internal ElapsedTime(int seconds, int nanos)
    {
      totalSeconds = seconds;
      nanoseconds = nanos;
    }

    public override int GetDays()
    {
      // Integer division truncates toward zero, so for a negative duration every component is
      // negative too. For -3661 s, hours, minutes and seconds are each -1.
      int result = (totalSeconds / 24 / 3600);
      return result;
    }

    public override int GetHours()
    {
      int result = (totalSeconds / 3600 % 24);
      return result;
    }

    public override int GetMinutes()
    {
      int result = (totalSeconds / 60 % 60);
      return result;
    }

    public override int GetSeconds()
    {
      int result = (totalSeconds % 60);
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

    public override System.TimeSpan ToTimeSpan()
    {
      // The multiplication by TicksPerSecond widens totalSeconds to long. Nanoseconds become ticks
      // at 100 ns each, so anything below 100 ns is dropped.
      System.TimeSpan result = System.TimeSpan.FromTicks(totalSeconds * TimeSpan.TicksPerSecond + nanoseconds / 100);
      return result;
    }

    public override string FormatWith(TimeOfDay.FormatOptions options)
    {
      SqlBuilder builder = new SqlBuilder(23);
      int days, hours, minutes, seconds;
      int absSeconds = Math.Abs(totalSeconds);
      int absNanos;
      string text;
      // A minus sign goes out when either part is negative; the fields after it use absolute
      // values.
      bool flag = (totalSeconds >= 0 && nanoseconds >= 0);
      if (!flag)
      {
        builder.NM("-");
      }

      // Bit 1 of MinimumWidth selects a separate day field followed by PaddingCharacter; without
      // that bit, all hours go into the hour field. For 93784 s this gives days 1 and hours 2, or
      // hours 26.
      flag = (options.MinimumWidth & 1) == 0;
      if (!flag)
      {
        days = (absSeconds / 24) / 3600;
        hours = absSeconds / 3600 % 24;
        builder.NM(days).NM(options.PaddingCharacter);
      }
      else
      {
        days = 0;
        hours = (absSeconds / 3600);
      }

      minutes = absSeconds / 60 % 60;
      seconds = absSeconds % 60;
      // Values under 10 get "0" or ":0" before them, so each field shows two digits.
      builder.NM(hours < 10 ? "0" : "").NM(hours).NM(minutes < 10 ? ":0" : ":").NM(minutes).NM(seconds < 10 ? ":0" : ":").NM(seconds);
      absNanos = Math.Abs(nanoseconds);
      flag = absNanos > 0;
      // The fraction is written only when the nanosecond part is nonzero.
      if (flag)
      {
        TimeOfDay.AppendFraction(builder, absNanos);
      }

      text = builder.ToString();
      return text;
    }

    public override int GetHashCode()
    {
      int seconds = totalSeconds;
      int nanos = nanoseconds;
      int hash = (seconds ^ nanos);

      return hash;
    }

    public override int CompareToTimeOfDay(TimeOfDay other)
    {
      int ownSeconds, otherSeconds, nanosDifference, result;
      // Any other kind of TimeOfDay is left to the base comparison.
      bool flag = !(other is ElapsedTime);
      if (!flag)
      {
        ownSeconds = totalSeconds;
        otherSeconds = ((ElapsedTime)other).totalSeconds;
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
            nanosDifference = nanoseconds - ((ElapsedTime)other).nanoseconds;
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
  }
}
