/*
 * Represents a time of day, optionally with a day count, as one whole-second count plus a
 * nanosecond remainder. Every field accessor, the TimeSpan, the formatted text and the comparisons
 * are derived from those two numbers. The Add methods go through TimeOfDay's wrapping helpers, so
 * each result is folded back into a single day. Clone copies both fields through the private
 * constructor.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SecondsTimeOfDay : TimeOfDay
	{
	/// <summary>
	/// Holds days, hours, minutes and seconds as one count: 1 day 1:01:01 is 86400 + 3600 + 60 + 1
	/// = 90061.
	/// </summary>
	protected internal int TotalSeconds;
	/// <summary>
	/// Sub-second part in nanoseconds: Milliseconds divides it by 1,000,000 and AsTimeSpan divides
	/// it by 100 to get ticks.
	/// </summary>
	private int nanoseconds;

    /// <summary>
    /// The last argument goes straight into the nanosecond field, so FromHmsMilli scales
    /// milliseconds by 1,000,000 before calling this.
    /// </summary>
    protected internal SecondsTimeOfDay(int d, int h, int m, int s, int ms)
    {
        TotalSeconds = d * 24 * 3600 + h * 3600 + m * 60 + s;
        nanoseconds = ms;
    }
    private SecondsTimeOfDay(int i, int microsecond)
    {
        this.TotalSeconds = i;
        this.nanoseconds = microsecond;
    }

    public override int Days()
    {
        // With 90061 seconds, Days gives 1, Hours gives 25 % 24 = 1, Minutes gives 1501 % 60 = 1
        // and Seconds gives 1.
        int result = TotalSeconds / 24 / 3600;
        return result;
    }

    public override int Hours()
    {
        int result = (TotalSeconds / 3600) % 24;
        return result;
    }

    public override int Minutes()
    {
        int result = (TotalSeconds / 60) % 60;
        return result;
    }

    public override int Seconds()
    {
        int result = (TotalSeconds % 60);
        return result;
    }

    public override int Milliseconds()
    {
        int result = nanoseconds / 1000000;
        return result;
    }

    public override long Nanoseconds()
    {
        long result = nanoseconds;
        return result;
    }

    public override TimeSpan AsTimeSpan()
    {
        // One tick is 100 ns: 3661 s and 500,000,000 ns give 36,610,000,000 + 5,000,000 ticks,
        // which is 1:01:01.5.
        TimeSpan result = TimeSpan.FromTicks(TotalSeconds * 10000000L + nanoseconds / 100);
        return result;
    }

    public override void AddHours(int h)
    {
        // Wrapping folds the result into 0..86399, so any day count held in TotalSeconds is lost
        // after an Add.
        TotalSeconds = TimeOfDay.WrapAddHours(TotalSeconds, h);
    }

    public override void AddMinutes(int m)
    {
        TotalSeconds = TimeOfDay.WrapAddMinutes(TotalSeconds, m);
    }

    public override void AddSeconds(int s)
    {
        TotalSeconds = TimeOfDay.WrapAddSeconds(TotalSeconds, s);
    }

    public override void AddMilliseconds(int ms)
    {
        int[] plus = TimeOfDay.AddSecondsAndFraction(TotalSeconds, nanoseconds, ms);
        TotalSeconds = plus[0];
        nanoseconds = plus[1];
    }

    public override TimeOfDay Clone()
    {
        TimeOfDay result = new SecondsTimeOfDay(TotalSeconds, nanoseconds);
        return result;
    }

    public override string FormatWith(FormatOptions formatter)
    {
        // A null pattern picks a default that shows milliseconds only when they are non-zero, so a
        // fraction below one millisecond is not shown then.
        string format = formatter.Pattern;
        if (format == null)
        {
            if (Milliseconds() == 0)
            {
                format = "HH:mm:ss";
            }
            else
            {
                format = "HH:mm:ss.fff";
            }
        }
        // The ticks are read as a DateTime on its first day, so HH shows the hour within the day
        // and no day count is printed by these patterns.
        string result =
            new DateTime(TotalSeconds * 10000000L + nanoseconds / 100)
            .ToString(format);
        return result;
    }

    public override int GetHashCode()
    {
        int result = TotalSeconds;
        int p = nanoseconds;
        result ^= p;
        return result;
    }

    public override int CompareWith(TimeOfDay that)
    {
        // Two instances compare seconds first, then nanoseconds; any other TimeOfDay falls back to
        // comparing AsTimeSpan values.
        if (that is SecondsTimeOfDay)
        {
            SecondsTimeOfDay localThat = (SecondsTimeOfDay)that;
            int temp;
            if ((temp = TotalSeconds - localThat.TotalSeconds) > 0)
            {
                return 1;
            }
            else if (temp < 0)
            {
                return -1;
            }
            if ((temp = nanoseconds - localThat.nanoseconds) > 0)
            {
                return 1;
            }
            else if (temp < 0)
            {
                return -1;
            }
            return 0;
        }
        return base.CompareWith(that);
    }

    public override int CompareWithLocal(DateValue that)
    {
        int day = 0;
        int hour   = that.cD();
        int minute = that.ci();
        int second = that.cO();
        int millis = that.ck();
        long micro = that.b() % 10000;
        // Both sides are brought to nanoseconds: the local named seconds holds milliseconds
        // (1:00:00.5 gives 3,600,500), which are multiplied by 1,000,000 and added to b() % 10000
        // times 100. Because day stays 0, only this instance can contribute days to the
        // comparison.
        long seconds = 
            (day * 24 * 3600 + hour * 3600 + minute * 60 + second) * 1000 + millis;
        long microseconds = seconds * 1000000 + micro * 100;
        long localsec = TotalSeconds * 1000000000L + nanoseconds;
        if (localsec == microseconds)
        {
            return 0;
        }
        else if (localsec > microseconds)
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
