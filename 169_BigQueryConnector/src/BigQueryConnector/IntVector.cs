/*
 * Reads signed integers of 8, 16, 32 or 64 bits, with the width fixed at construction. GetValueAt
 * boxes each value at its native width. Each typed getter accepts every width up to its own: it
 * reads its own width directly and hands narrower widths to the getter of that width, which widens
 * with the sign kept. A width larger than the getter's type throws ArgumentException.
 */
using System;

namespace BigQueryConnector
{
//------------------------------------------------------------------------
// signed integer
//------------------------------------------------------------------------
internal sealed class IntVector : FixedWidthVector
{
    private int bitWidth;
    public IntVector(FieldEntry entry, int width) : base(entry)
    {
        bitWidth = width;
    }

    public override object GetValueAt(int index)
    {
        byte raw;
        object value;
        switch (bitWidth)
        {
        case 8:
            // The byte is reinterpreted as sbyte, so stored values 128 to 255 come back negative;
            // for example, raw 255 becomes -1.
            raw = DataBuffer.ReadByte(index);
            value = (sbyte) raw;
            break;
        case 16:
            value = DataBuffer.ReadInt16(index);
            break;
        case 32:
            value = DataBuffer.ReadInt32(index);
            break;
        case 64:
            value = DataBuffer.ReadInt64(index);
            break;
        default:
            // Widths outside the four supported ones, such as 24, throw here and never reach the
            // buffer.
            throw new ArgumentException("Unsupported INT bit width: " + bitWidth);
        }

        return value;
    }

    /// <summary>
    /// Only an 8-bit column can be read as sbyte. Wider columns throw even when the stored value
    /// would fit.
    /// </summary>
    public override sbyte GetSByte(int index)
    {
        byte raw;
        sbyte value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            raw = DataBuffer.ReadByte(index);
            value = (sbyte) raw;
        }
        else
        {
            throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }
        return value;
    }

    public override short GetInt16(int index)
    {
        short value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            // The sbyte from GetSByte widens to short with its sign kept, so -1 stays -1.
            value = GetSByte(index);
        }
        else
        {
            other = !(bitWidth == 16);
            if (!other)
            {
                value = DataBuffer.ReadInt16(index);
            }
            else
            {
                throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
            }
        }
        return value;
    }

    public override int GetInt32(int index)
    {
        int value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            // 8-bit values are read through GetSByte and 16-bit values through GetInt16, and both
            // widen with sign extension to int.
            value = GetSByte(index);
        }
        else
        {
            other = !(bitWidth == 16);
            if (!other)
            {
                value = GetInt16(index);
            }
            else
            {
                other = !(bitWidth == 32);
                if (!other)
                {
                    value = DataBuffer.ReadInt32(index);
                }
                else
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }
            }
        }
        return value;
    }

    public override long GetInt64(int index)
    {
        long value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            value = GetSByte(index);
        }
        else
        {
            other = !(bitWidth == 16);
            if (!other)
            {
                value = GetInt16(index);
            }
            else
            {
                other = !(bitWidth == 32);
                if (!other)
                {
                    // Each narrower width goes to the getter of that width and is widened. For
                    // example, a 32-bit -5 becomes the long -5, and a 64-bit column is the only
                    // one read directly here.
                    value = GetInt32(index);
                }
                else
                {
                    other = !(bitWidth == 64);
                    if (!other)
                    {
                        value = DataBuffer.ReadInt64(index);
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Returns the same boxed value as GetValueAt, without the null check that the inherited
    /// GetObject adds.
    /// </summary>
    public override object GetValue(int index)
    {
        object value = GetValueAt(index);
        return value;
    }
}
}
