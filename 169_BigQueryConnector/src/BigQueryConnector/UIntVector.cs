/*
 * Reads unsigned integers of 8, 16, 32 or 64 bits and returns each in a type wide enough for its
 * full unsigned range: short for 8 bits, ReadChar's result for 16, long for 32 and BigNumber for
 * 64. The reads for 32 and 64 bits are signed, so those widths are masked to remove the sign. The
 * typed getters widen from narrower widths, and none of them accepts a 64-bit column.
 */
using System;

namespace BigQueryConnector
{
//------------------------------------------------------------------------
// unsigned integer
//------------------------------------------------------------------------
internal sealed class UIntVector : FixedWidthVector
{
    private int bitWidth;
    public UIntVector(FieldEntry entry, int width) : base(entry)
    {
        bitWidth = width;
    }

    #region implemented members of FixedWidthVector

    public override object GetValueAt(int index)
    {
        byte raw;
        long signed;
        BigNumber number;
        object value;
        switch (bitWidth)
        {
        case 8:
            raw = DataBuffer.ReadByte(index);
            // Storing the value as a short keeps it non-negative; for example, raw 200 gives 200.
            value = (short) (255 & raw);
            break;
        case 16:
            value = DataBuffer.ReadChar(index);
            break;
        case 32:
            signed = DataBuffer.ReadInt32(index);
            // The signed Int32 widens to long and is masked with 4294967295, which is 2^32 - 1.
            // For example, a stored -1 becomes 4294967295.
            value = 4294967295L & signed;
            break;
        case 64:
            // A 64-bit value can exceed long, so it is wrapped in a BigNumber and ANDed with
            // UInt64Mask, the value 2^64 - 1.
            number = BigNumber.FromInt64(DataBuffer.ReadInt64(index));
            value = UInt64Mask.And(number);
            break;
        default:
            throw new NotImplementedException("Unsupported INT bit width: " + bitWidth);
        }

        return value;
    }

    public override short GetInt16(int index)
    {
        byte raw;
        short value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            raw = DataBuffer.ReadByte(index);
            // Only 8-bit columns fit GetInt16, and the mask keeps the result between 0 and 255.
            value = (short) (255 & raw);
        }
        else
        {
            throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        return value;
    }

    public override int GetInt32(int index)
    {
        int value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            // Exact conversion since we allow widening
            value = GetInt16(index);
        }
        else
        {
            // GetInt32 accepts 8 and 16-bit columns; a 32-bit column throws because its unsigned
            // range goes beyond int.
            other = !(bitWidth == 16);
            if (!other)
            {
                value = DataBuffer.ReadChar(index);
            }
            else
            {
                throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
            }
        }

        return value;
    }

    #endregion

    public override long GetInt64(int index)
    {
        long signed, value;
        bool other = !(bitWidth == 8);
        if (!other)
        {
            // Exact conversion since we allow widening
            value = GetInt16(index);
        }
        else
        {
            other = !(bitWidth == 16);
            if (!other)
            {
                value = DataBuffer.ReadChar(index);
            }
            else
            {
                other = !(bitWidth == 32);
                if (!other)
                {
                    signed = DataBuffer.ReadInt32(index);
                    // Uses the same mask as GetValueAt, giving a long between 0 and 4294967295.
                    value = 4294967295L & signed;
                }
                else
                {
                    // 64-bit columns throw here because their values can exceed long, so
                    // GetValueAt is the way to read them.
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }
            }
        }
        return value;
    }

    public override object GetValue(int index)
    {
        object value = GetValueAt(index);
        return value;
    }

    /// <summary>
    /// Parsed once from sixteen hex f digits, which is 2^64 - 1, and shared by every instance.
    /// </summary>
    private static BigNumber UInt64Mask = new BigNumber("ffffffffffffffff", 16);
}
}
