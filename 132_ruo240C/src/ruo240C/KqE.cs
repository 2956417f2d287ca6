/*
 * Converts DateTime values to and from several compact little-endian byte layouts, and coerces
 * loosely typed objects to bool, integer, double, Guid bytes, DateTime, string or byte arrays. One
 * layout is days since 1900-01-01 plus minutes (4 bytes). Another is days since 1900-01-01 plus
 * 1/300-second units (8 bytes). The others are a 3-byte day count since 0001-01-01, a 3- to 5-byte
 * time of day whose width and unit follow a decimal scale, and that time followed by a 3-byte day
 * count. q and O write their days at offset 0 and their times at offsets 2 and 4, the positions G
 * and C(byte[], long) read from, while j and b(DateTime, short) produce what E(byte[]) and
 * E(byte[], short) read back. All methods are static and share only base values that nothing here
 * changes, and most failures surface as KqY with error number 0.
 */
using System;

namespace ruo240C;

internal class KqE
{
    /// <summary>
    /// One day in 100-nanosecond ticks: 24 × 3600 × 10,000,000.
    /// </summary>
    private static long TicksPerDay = 864000000000L;

    private static long TicksPerMillisecond = 10000L;

    /// <summary>
    /// One millisecond expressed in units of 1/300 second, used by O to turn milliseconds into
    /// those units.
    /// </summary>
    private static double ThreeHundredthsPerMillisecond = 0.3;

    /// <summary>
    /// Tick count of 1900-01-01 00:00, that is 693,595 days × TicksPerDay; decoders add it to turn
    /// a day count from 1900 into absolute ticks.
    /// </summary>
    private static long Ticks1900 = 599266080000000000L;

    private static long AlternateBaseTicks = 552878492032780000L;

    private static long ZeroTicks = 0L;

    /// <summary>
    /// Reference points: q and O count days from Base1900, j counts from BaseYearOne, and dq, dj
    /// and dV compare against all three.
    /// </summary>
    private static DateTime Base1900 = new DateTime(1900, 1, 1);

    private static DateTime Base1753 = new DateTime(1753, 1, 1);

    private static DateTime BaseYearOne = new DateTime(1, 1, 1);

    /// <summary>
    /// Decodes the 4-byte days-and-minutes layout that q writes, choosing the KYY reader for both
    /// fields by comparing version with KqF.dlx. The value at offset 0 is taken as days after
    /// 1900-01-01, and the one at offset 2 as minutes, turned into milliseconds. Example: days 1
    /// and minutes 90 give 5,400,000 ms, so the result is 1900-01-02 01:30. Any failure, including
    /// ticks outside DateTime's range, is rethrown as KqY.
    /// </summary>
    public static DateTime G(byte[] data, long version)
    {
        try
        {
            int days;
            int milliseconds;
            long ticks;

            if (version >= KqF.dlx)
            {
                days = KYY.m(data, 0);
                milliseconds = KYY.m(data, 2) * 60 * 1000;
            }
            else
            {
                days = KYY.C(data, 0);
                milliseconds = KYY.C(data, 2) * 60 * 1000;
            }

            // The long literal widens milliseconds before the multiplication, so the product in
            // ticks cannot overflow int.
            ticks = TicksPerDay * days + milliseconds * 10000L + Ticks1900;
            return new DateTime(ticks);
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Decodes the 8-byte layout that O writes: days after 1900-01-01 at offset 0 and a count of
    /// 1/300-second units at offset 4, with the KYY reader again chosen by version.
    /// </summary>
    public static DateTime C(byte[] data, long version)
    {
        try
        {
            int days;
            int milliseconds;
            long ticks;
            if (version >= KqF.dlx)
            {
                days = KYY.W(data, 0);
                // Converts 1/300-second units to milliseconds, rounded to nearest: 300 units give
                // (3000 + 1) / 3 = 1000 ms, and 2 units give 21 / 3 = 7 ms (6.67 exact). 303 units
                // written by O for 1010 ms decode back to 1010.
                milliseconds = (((KYY.W(data, 4) * 10) + 1) / 3);
            }
            else
            {
                days = KYY.z(data, 0);
                milliseconds = (((KYY.z(data, 4) * 10) + 1) / 3);
            }

            ticks = TicksPerDay * days + milliseconds * 10000L + Ticks1900;
            return new DateTime(ticks);
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Decodes j's layout: a 3-byte little-endian day count since 0001-01-01, returned as a
    /// DateTime at midnight. Bytes 01 00 00 give 0001-01-02, and an array shorter than three bytes
    /// surfaces as KqY.
    /// </summary>
    public static DateTime E(byte[] data)
    {
        long byte0;
        long byte1;
        long byte2;
        long days;
        long ticks;
        try
        {
            byte0 = (255L & data[0]);
            byte1 = (65280L & (data[1] << 8));
            byte2 = (16711680L & (data[2] << 16));
            days = byte0 | byte1 | byte2;
            ticks = days * TicksPerDay;
            return new DateTime(ticks);
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Decodes a time of day that b(DateTime, short) wrote as a little-endian count of 10^-scale
    /// second units, returned on 0001-01-01. The width follows the scale: 3 bytes up to scale 2, 4
    /// bytes up to scale 4, otherwise 5 bytes.
    /// </summary>
    public static DateTime E(byte[] data, short scale)
    {
        long ticks;
        long byte0;
        long byte1;
        long byte2;
        long byte3;
        long byte4;
        try
        {
            if (scale <= 2)
            {
                byte0 = (255L & data[0]);
                byte1 = (65280L & (data[1] << 8));
                byte2 = (16711680L & (data[2] << 16));
                ticks = byte0 | byte1 | byte2;
            }
            else
            {
                if (scale <= 4)
                {
                    byte0 = (255L & data[0]);
                    byte1 = (65280L & (data[1] << 8));
                    byte2 = (16711680L & (data[2] << 16));
                    // data[3] << 24 is an int, so a byte of 0x80 or more makes it negative; the
                    // mask, applied after widening to long, drops the sign extension and keeps
                    // only bits 24 to 31.
                    byte3 = (4278190080L & (data[3] << 24));
                    ticks = byte0 | byte1 | byte2 | byte3;
                }
                else
                {
                    byte0 = (255L & data[0]);
                    byte1 = (65280L & (data[1] << 8));
                    byte2 = (16711680L & (data[2] << 16));
                    byte3 = (4278190080L & (data[3] << 24));
                    // The fifth byte is widened to long before the shift, because an int shift by
                    // 32 wraps to a shift of 0.
                    byte4 = (1095216660480L & (((long)data[4]) << 32));
                    ticks = byte0 | byte1 | byte2 | byte3 | byte4;
                }
            }

            // Scales the count to 100 ns ticks: at scale 3 the value 1500 becomes 1500 × 10^4 =
            // 15,000,000 ticks, 1.5 seconds after midnight.
            ticks = ((long)(ticks * Math.Pow(10.0d, (double)(7 - scale))));
            return new DateTime(ticks);
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Decodes a time of day in E(byte[], short)'s layout, followed directly by a 3-byte
    /// little-endian day count since 0001-01-01. The time's width of 3, 4 or 5 bytes fixes where
    /// the days start, so at scale 7 the date occupies bytes 5 to 7 and the input needs eight
    /// bytes.
    /// </summary>
    public static DateTime C(byte[] data, short scale, TimeZone timeZone)
    {
        long ticks;
        int dateOffset;
        long byte0;
        long byte1;
        long byte2;
        long byte3;
        long byte4;
        long dateByte0;
        long dateByte1;
        long dateByte2;
        long days;
        try
        {
            if (scale <= 2)
            {
                byte0 = (255L & data[0]);
                byte1 = (65280L & (data[1] << 8));
                byte2 = (16711680L & (data[2] << 16));
                dateOffset = 3;
                ticks = byte0 | byte1 | byte2;
            }
            else
            {
                if (scale <= 4)
                {
                    byte0 = (255L & data[0]);
                    byte1 = (65280L & (data[1] << 8));
                    byte2 = (16711680L & (data[2] << 16));
                    byte3 = (4278190080L & (data[3] << 24));
                    ticks = byte0 | byte1 | byte2 | byte3;
                    dateOffset = 4;
                }
                else
                {
                    byte0 = (255L & data[0]);
                    byte1 = (65280L & (data[1] << 8));
                    byte2 = (16711680L & (data[2] << 16));
                    byte3 = (4278190080L & (data[3] << 24));
                    byte4 = (1095216660480L & (((long)data[4]) << 32));
                    ticks = byte0 | byte1 | byte2 | byte3 | byte4;
                    dateOffset = 5;
                }
            }

            ticks = ((long)(ticks * Math.Pow(10.0d, (double)(7 - scale))));
            ticks *= 100L;
            dateByte0 = (255L & data[dateOffset]);
            dateByte1 = (65280L & (data[dateOffset + 1] << 8));
            dateByte2 = (16711680L & (data[dateOffset + 2] << 16));
            days = dateByte0 | dateByte1 | dateByte2;
            ticks = (ticks / 100) + (days * TicksPerDay);
            return new DateTime(ticks);
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Encodes value as 4 bytes, the layout G reads: days since 1900-01-01, then minutes since
    /// midnight, each as two little-endian bytes.
    /// </summary>
    public static byte[] q(DateTime value)
    {
        byte[] bytes;
        TimeSpan sinceBase;
        long dayTicks;
        long timeTicks;
        int days;
        long minutes;
        try
        {
            bytes = new byte[4];
            sinceBase = value.Subtract(Base1900);
            // Subtracting the time of day leaves a whole number of days, so Days is exact even
            // before 1900. For 1899-12-31 12:00 the span is -0.5 day, which plain truncation would
            // turn into day 0, while this gives -1.
            dayTicks = sinceBase.Subtract(value.TimeOfDay).Days * TicksPerDay;
            // What remains is the time of day in ticks, which is never negative.
            timeTicks = sinceBase.Ticks - dayTicks;
            days = (int)(dayTicks / TicksPerDay);
            // Rounds to the nearest minute with halves going up: 12:00:29 gives 720.48 + 0.5,
            // truncated to 720, while 12:00:30 gives 721.
            minutes = (long)(0.5d + timeTicks / (double)(TicksPerMillisecond * 60L * 1000L));
            // From 23:59:30 the rounding carries into the next day.
            if (minutes == 1440L)
            {
                days++;
                minutes = 0L;
            }
            // Only the low 16 bits of days and minutes are written, low byte first, so 1900-01-03
            // 12:00 becomes 02 00 D0 02.
            bytes[0] = (byte)(255 & days);
            bytes[1] = (byte)(255 & (days >> 8));
            bytes[2] = (byte)(255 & minutes);
            bytes[3] = (byte)(255 & (minutes >> 8));
            return bytes;
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Encodes the date part of value as the 3-byte little-endian day count since 0001-01-01 that
    /// E(byte[]) reads. The time of day is discarded, so 0001-01-02 18:00 gives 01 00 00.
    /// </summary>
    public static byte[] j(DateTime value)
    {
        byte[] bytes;
        TimeSpan sinceBase;
        int days;
        try
        {
            bytes = new byte[3];
            sinceBase = value.Subtract(BaseYearOne);
            days = sinceBase.Subtract(value.TimeOfDay).Days;
            bytes[0] = (byte)(255 & days);
            bytes[1] = (byte)(255 & (days >> 8));
            bytes[2] = (byte)(255 & (days >> 16));
            return bytes;
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Encodes value as the 8-byte layout that C(byte[], long) reads. Days since 1900-01-01 come
    /// first as a signed 32-bit little-endian value, then the time of day in 1/300-second units,
    /// also little-endian.
    /// </summary>
    public static byte[] O(DateTime value)
    {
        byte[] bytes;
        TimeSpan sinceBase;
        long dayTicks;
        long timeTicks;
        int days;
        long fractions;
        try
        {
            bytes = new byte[8];
            sinceBase = value.Subtract(Base1900);
            dayTicks = sinceBase.Subtract(value.TimeOfDay).Days * TicksPerDay;
            timeTicks = sinceBase.Ticks - dayTicks;
            days = (int)(dayTicks / TicksPerDay);
            // Integer division first drops sub-millisecond ticks, and then milliseconds × 0.3 is
            // rounded with halves going up. For 00:00:01.010 this gives 1010 × 0.3 = 303 units.
            fractions = (long)(0.5d + (timeTicks / TicksPerMillisecond) * ThreeHundredthsPerMillisecond);
            // Shifting a negative day count keeps its sign bits, so dates before 1900 are stored
            // in two's complement.
            bytes[0] = (byte)(255 & days);
            bytes[1] = (byte)(255 & (days >> 8));
            bytes[2] = (byte)(255 & (days >> 16));
            bytes[3] = (byte)(255 & (days >> 24));
            bytes[4] = (byte)(255 & fractions);
            bytes[5] = (byte)(255 & (fractions >> 8));
            bytes[6] = (byte)(255 & (fractions >> 16));
            bytes[7] = (byte)(255 & (fractions >> 24));
            return bytes;
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Builds the same 8-byte layout as O, using the fixed day value 25567 and a time taken from
    /// time's members. Milliseconds are (uT() + 500) / 1000, rounded, plus 1000 × uN(), 60,000 ×
    /// up() and 3,600,000 × uo().
    /// </summary>
    public static byte[] L(ti time)
    {
        int days;
        int milliseconds;
        int dayValue;
        int fractions;
        byte[] bytes;
        try
        {
            days = 25567;
            milliseconds = (time.uT() + 500) / 1000 + 1000 * time.uN() + 60000 * time.up() + 3600000 * time.uo();
            // A total of 86,399,999 ms or more moves to midnight of the next day, so the fraction
            // written below stays under a full day's 25,920,000 units.
            if (milliseconds >= 86399999)
            {
                days = days + 1;
                milliseconds = 0;
            }

            dayValue = days;
            // Integer form of milliseconds × 0.3 with halves going up: 1010 ms gives (3030 + 5) /
            // 10 = 303 units.
            fractions = (3 * milliseconds + 5) / 10;
            bytes = new byte[8];
            bytes[0] = (byte)(255 & dayValue);
            bytes[1] = (byte)(255 & (dayValue >> 8));
            bytes[2] = (byte)(255 & (dayValue >> 16));
            bytes[3] = (byte)(255 & (dayValue >> 24));
            bytes[4] = (byte)(255 & fractions);
            bytes[5] = (byte)(255 & (fractions >> 8));
            bytes[6] = (byte)(255 & (fractions >> 16));
            bytes[7] = (byte)(255 & (fractions >> 24));
            return bytes;
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Encodes the time of day of value as a little-endian count of 10^-scale second units, the
    /// inverse of E(byte[], short). Taking Ticks modulo TicksPerDay strips the date, and the width
    /// is 3 bytes up to scale 2, 4 bytes up to scale 4, and 5 bytes beyond that.
    /// </summary>
    public static byte[] b(DateTime value, short scale)
    {
        long fraction;
        byte[] result;
        byte[] bytes;
        try
        {
            fraction = (value.Ticks % TicksPerDay);
            // Scaling by 10^(scale - 7) truncates: 1.5 s is 15,000,000 ticks, which at scale 3
            // gives 1500, written as DC 05 00 00.
            fraction = ((long)(fraction * Math.Pow(10.0d, (double)(scale - 7))));
            if (scale <= 2)
            {
                bytes = new byte[3];
                bytes[0] = (byte)(255 & fraction);
                bytes[1] = (byte)(255 & (fraction >> 8));
                bytes[2] = (byte)(255 & (fraction >> 16));
                result = bytes;
            }
            else
            {
                if (scale <= 4)
                {
                    bytes = new byte[4];
                    bytes[0] = (byte)(255 & fraction);
                    bytes[1] = (byte)(255 & (fraction >> 8));
                    bytes[2] = (byte)(255 & (fraction >> 16));
                    bytes[3] = (byte)(255 & (fraction >> 24));
                    result = bytes;
                }
                else
                {
                    bytes = new byte[5];
                    bytes[0] = (byte)(255 & fraction);
                    bytes[1] = (byte)(255 & (fraction >> 8));
                    bytes[2] = (byte)(255 & (fraction >> 16));
                    bytes[3] = (byte)(255 & (fraction >> 24));
                    bytes[4] = (byte)(255 & (fraction >> 32));
                    result = bytes;
                }
            }
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }

        return result;
    }

    /// <summary>
    /// A null value makes ToString throw NullReferenceException, which is rethrown as KqY.
    /// </summary>
    public static string I(object value)
    {
        try
        {
            return value.ToString();
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// Byte arrays are returned as the same array, and strings and KGl values go through KWU.
    /// Anything else is read as a 64-bit integer and written big-endian with leading zero bytes
    /// dropped. Only IOException from KWU is wrapped in KqY; other exceptions propagate unchanged.
    /// </summary>
    public static byte[] b(object value)
    {
        byte[] result;
        byte[] buffer;
        if ((value is byte[]))
        {
            result = (byte[])value;
        }
        else if ((value is string))
        {
            try
            {
                result = KWU.I(((string)value), Kqv.t);
            }
            catch (System.IO.IOException ex)
            {
                throw new KqY(0, KaK.E(ex));
            }
        }
        else if ((value is KGl))
        {
            try
            {
                result = KWU.W(((KGl)value));
            }
            catch (System.IO.IOException ex)
            {
                throw new KqY(0, KaK.E(ex));
            }
        }
        else
        {
            long number;
            int count;
            try
            {
                // Convert.ToInt64 returns 0 for null, so a null value ends up as an empty array.
                number = Convert.ToInt64(value);
            }
            catch (Exception)
            {
                throw new KqY(0, ErrorMessages.m(value, "Binary"));
            }

            buffer = new byte[8];
            int index = -1;
            // Walks the eight bytes from most to least significant. index stays -1 until the first
            // non-zero byte, after which every byte, zeros included, is copied. 0x0102 gives 01
            // 02, while a negative number keeps all eight bytes because its top byte is non-zero.
            for (int position = 1; position <= 8; position++)
            {
                long current = (255 & (number >> (64 - (position * 8))));
                if (index > -1)
                {
                    buffer[index] = ((byte)current);
                    index++;
                }
                else
                {
                    if (current != 0)
                    {
                        buffer[0] = ((byte)current);
                        index = 1;
                    }
                }
            }

            // index now equals the number of bytes kept; a zero value leaves it at -1 and yields
            // an empty array.
            if (index >= 0)
            {
                count = index;
                result = new byte[count];
                KtU.I(buffer, 0, result, 0, (int)(count));
            }
            else
            {
                result = new byte[0];
            }
        }

        return result;
    }

    /// <summary>
    /// Booleans pass through unchanged. A string is true only when KOR.O accepts it against "True"
    /// and is otherwise false without error. Any other value is converted with C and its lowest bit
    /// decides, so 2 gives false and 3 gives true.
    /// </summary>
    public static bool S(object value)
    {
        string text;
        int number;
        if ((value is bool))
        {
            return (bool)value;
        }
        else
        {
            if ((value is string))
            {
                text = (string)value;
                if (KOR.O(text, "True"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    number = C(value);
                    return (number & 1) > 0;
                }
                catch (Exception)
                {
                    // The KqY thrown by C is replaced by one that names Boolean as the target
                    // type.
                    throw new KqY(0, ErrorMessages.m(value, "Boolean"));
                }
            }
        }
    }

    /// <summary>
    /// Convert.ToInt32 returns 0 for null and rounds fractional values to the nearest even integer,
    /// so 2.5 gives 2; failures become KqY naming Int32.
    /// </summary>
    public static int C(object value)
    {
        try
        {
            return Convert.ToInt32(value);
        }
        catch (Exception)
        {
            throw new KqY(0, ErrorMessages.m(value, "Int32"));
        }
    }

    /// <summary>
    /// Same as C, but with a 64-bit result and Int64 named on failure.
    /// </summary>
    public static long dE(object value)
    {
        try
        {
            return Convert.ToInt64(value);
        }
        catch (Exception)
        {
            throw new KqY(0, ErrorMessages.m(value, "Int64"));
        }
    }

    /// <summary>
    /// Produces 16 Guid bytes. A byte array is copied into a new zero-filled 16-byte array, padded
    /// when shorter and cut at 16 when longer. A string is parsed as a Guid, and a Guid is
    /// converted with ToByteArray. A malformed string throws the parser's own exception unwrapped,
    /// and any other type, null included, throws KqY.
    /// </summary>
    public static byte[] dd(object value)
    {
        byte[] guidBytes;

        if ((value is byte[]))
        {
            guidBytes = new byte[16];
            byte[] source = (byte[])value;
            for (int index = 0; (index < source.Length) && (index < 16); index++)
            {
                guidBytes[index] = source[index];
            }

            return guidBytes;
        }
        else
        {
            if ((value is string))
            {
                return new Guid((string)value).ToByteArray();
            }
            else
            {
                if ((value is Guid))
                {
                    return ((Guid)value).ToByteArray();
                }
                else
                {
                    throw new KqY(0, ErrorMessages.m(value, "Guid"));
                }
            }
        }
    }

    public static double dX(object value)
    {
        try
        {
            return Convert.ToDouble(value);
        }
        catch (Exception)
        {
            throw new KqY(0, ErrorMessages.m(value, "Double"));
        }
    }

    public static DateTime dF(object value)
    {
        DateTime result = y(value, true);
        return result;
    }

    /// <summary>
    /// A DateTime is returned as is, and a TimeSpan becomes that many ticks after 0001-01-01. A
    /// string goes through DateTime.Parse with the current culture, and a ti through its uY.
    /// </summary>
    public static DateTime y(object value, bool strict)
    {
        try
        {
            if ((value is DateTime))
            {
                return (DateTime)value;
            }
            else if ((value is TimeSpan))
            {
                return new DateTime(((TimeSpan)value).Ticks);
            }
            else if ((value is string))
            {
                return DateTime.Parse(((string)value));
            }
            else if ((value is ti))
            {
                return ((ti)value).uY();
            }
            else
            {
                throw new KqY(0, ErrorMessages.m(value, "Datetime"));
            }
        }
        catch (Exception ex)
        {
            // This handler also catches the KqY thrown for an unsupported type, so every failure
            // reaches the caller rewrapped through KaK.E.
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// new Guid(byte[]) needs exactly 16 bytes and produces the hyphenated 36-character form; any
    /// failure becomes KqY.
    /// </summary>
    public static string dN(byte[] data)
    {
        try
        {
            return new Guid(data).ToString();
        }
        catch (Exception ex)
        {
            throw new KqY(0, KaK.E(ex));
        }
    }

    /// <summary>
    /// True when value is at or before 1900-01-01 00:00, equality included.
    /// </summary>
    public static bool dq(DateTime value)
    {
        TimeSpan difference = value.Subtract(Base1900);
        if (difference.Ticks <= 0L)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The same test against 1753-01-01 00:00, also true on equality.
    /// </summary>
    public static bool dj(DateTime value)
    {
        TimeSpan difference = value.Subtract(Base1753);
        if (difference.Ticks <= 0L)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike dq and dj, equality with 0001-01-01 00:00 gives false; only a strictly earlier value
    /// counts.
    /// </summary>
    public static bool dV(DateTime value)
    {
        TimeSpan difference = value.Subtract(BaseYearOne);
        if (difference.Ticks < 0L)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
