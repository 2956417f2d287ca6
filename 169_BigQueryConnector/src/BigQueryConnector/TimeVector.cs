/*
 * Reads time values as raw integers whose width follows the unit: units 0 and 1 read an Int32 and
 * units 2 and 3 read an Int64. Any other unit throws NotImplementedException.
 */
using System;

namespace BigQueryConnector
{
//------------------------------------------------------------------------
// seconds, millis, microsecond, nanos
//------------------------------------------------------------------------
internal sealed class TimeVector : FixedWidthVector
{
    private int bitWidth;
    private short unit;

    public TimeVector(FieldEntry entry, short timeUnit, int width) : base(entry)
    {
        unit = timeUnit;
        bitWidth = width;
    }

    public override object GetValueAt(int index)
    {
        object value;
        switch (unit)
        {
        case 0: // seconds
        case 1: // milliseconds
                {
                    value = DataBuffer.ReadInt32(index);
                    break;
                }
        case 2: // microseconds
        case 3: // nanoseconds
                {
                    value = DataBuffer.ReadInt64(index);
                    break;
                }
        default:
                {
                    throw new NotImplementedException("Unsupported TIME unit: " + unit);
                }
        }
        return value;
    }

    public override int GetInt32(int index)
    {
        int value;
        // other is false only for units 0 and 1, so only those read an Int32; unit 2 or 3 throws
        // instead of narrowing.
        bool other = unit != 0 && !(unit == 1);
        if (!other)
        {
            value = DataBuffer.ReadInt32(index);
        }
        else
        {
            throw new NotImplementedException("Unsupported Integer value with unit: " + unit);
        }
        return value;
    }

    public override long GetInt64(int index)
    {
        long value;
        // In the same way, only units 2 and 3 pass, and unit 0 or 1 throws instead of widening to
        // long.
        bool other = unit != 3 && !(unit == 2);
        if (!other)
        {
            value = DataBuffer.ReadInt64(index);
        }
        else
        {
            throw new NotImplementedException("Unsupported Long value unit: " + unit);
        }
        return value;
    }
}
}
