/*
 * Reads date values as raw integers and does not convert them to a date type. The unit given at
 * construction picks the element read: unit 0 reads an Int32 and unit 1 an Int64. Any other unit
 * throws NotImplementedException.
 */
using System;

namespace BigQueryConnector
{
//------------------------------------------------------------------------
// unit 0=days, 1=milliseconds
//------------------------------------------------------------------------
internal sealed class DateVector : FixedWidthVector
{
    private short unit;
    public DateVector(FieldEntry entry, short dateUnit) : base(entry)
    {
        unit = dateUnit;
    }

    public override object GetValueAt(int index)
    {
        object value;
        bool other = !(unit == 0);
        if (!other)
        {
            value = DataBuffer.ReadInt32(index);
        }
        else
        {
            other = !(unit == 1);
            if (!other)
            {
                value = DataBuffer.ReadInt64(index);
            }
            else
            {
                throw new NotImplementedException("Unsupported DATE unit: " + unit);
            }
        }

        return value;
    }

    /// <summary>
    /// Each typed getter accepts only the unit whose width matches it. A unit-1 column read through
    /// GetInt32 throws NotImplementedException instead of truncating, and a unit-0 column read
    /// through GetInt64 throws instead of widening.
    /// </summary>
    public override int GetInt32(int index)
    {
        int value;
        bool other = !(unit == 0);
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
        bool other = !(unit == 1);
        if (!other)
        {
            value = DataBuffer.ReadInt64(index);
        }
        else
        {
            throw new NotImplementedException("Unsupported Long value with unit: " + unit);
        }
        return value;
    }
}
}
