/*
 * Reads interval values whose shape depends on the unit and on the value from the allocator's
 * GetFieldOffset(). Unit 0 yields a single Int32. Unit 1 yields an object array of two Int32
 * parts. When GetFieldOffset() is not 1, unit 2 yields a three-element array: two longs widened
 * from Int32 parts, then an Int64 part. Any other combination throws NotImplementedException.
 */
using System;

namespace BigQueryConnector
{
internal sealed class IntervalVector : FixedWidthVector
{
    private short unit;
    public IntervalVector(FieldEntry entry, short intervalUnit) : base(entry)
    {
        unit = intervalUnit;
    }

    public override object GetValueAt(int index)
    {
        int value0, value1, part0, part1;
        Object[] parts;
        long longPart;
        object result;
        bool other = !(GetAllocator().GetFieldOffset() == 1);
        if (!other)
        {
            other = !(unit == 0);
            if (!other)
            {
                // When GetFieldOffset() is 1, each element spans two Int32 slots, so element 3
                // reads slots 6 and 7 and returns the value from slot 6.
                value0 = DataBuffer.ReadInt32(index * 2);
                value1 = DataBuffer.ReadInt32(index * 2 + 1);
                result = value0;
            }
            else
            {
                other = !(unit == 1);
                if (!other)
                {
                    // Unit 1 uses the same two-slot stride under either GetFieldOffset() value and
                    // returns both parts boxed, in slot order.
                    part0 = DataBuffer.ReadInt32(index * 2);
                    part1 = DataBuffer.ReadInt32(index * 2 + 1);
                    parts = new Object[2];
                    parts[0] = part0;
                    parts[1] = part1;
                    result = parts;
                }
                else
                {
                    throw new NotImplementedException("Unsupported TIMESTAMP unit: " + unit);
                }
            }
        }
        else
        {
            other = !(unit == 0);
            if (!other)
            {
                // Here unit 0 uses one Int32 slot per element, so element 3 reads slot 3.
                result = DataBuffer.ReadInt32(index);
            }
            else
            {
                other = !(unit == 1);
                if (!other)
                {
                    part0 = DataBuffer.ReadInt32(index * 2);
                    part1 = DataBuffer.ReadInt32(index * 2 + 1);
                    parts = new Object[2];
                    parts[0] = part0;
                    parts[1] = part1;
                    result = parts;
                }
                else
                {
                    other = !(unit == 2);
                    if (!other)
                    {
                        // For unit 2 an element takes four Int32 slots. For example, element 1
                        // reads Int32 slots 4 and 5, then the Int64 at (4 + 2) / 2 = 3. This
                        // matches the 128-bit buffer that TypeLayout gives interval unit 2.
                        value0 = DataBuffer.ReadInt32(index * 4);
                        part0 = DataBuffer.ReadInt32(index * 4 + 1);
                        longPart = DataBuffer.ReadInt64((index * 4 + 2) / 2);
                        parts = new Object[3];
                        parts[0] = (long) value0;
                        parts[1] = (long) part0;
                        parts[2] = longPart;
                        result = parts;
                    }
                    else
                    {
                        throw new NotImplementedException("Unsupported INTERVAL unit: " + unit);
                    }
                }
            }
        }
        return result;
    }
}
}
