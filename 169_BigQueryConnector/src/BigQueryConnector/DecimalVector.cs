/*
 * Reads fixed-width decimal values. It slices byteWidth bytes per element out of the data buffer
 * and decodes them with LittleEndianReader, using the precision and scale given at construction.
 * GetValueAt decodes through ReadDecimalObject and GetValue through ReadDecimal; both use the same
 * slicing and the same byte-order choice.
 */
namespace BigQueryConnector
{
//------------------------------------------------------------------------
// data is stored in little endian, so we need to convert it
//------------------------------------------------------------------------
internal sealed class DecimalVector : FixedWidthVector
{
    private int scale;
    private int precision;
    private int byteWidth;
    internal static char[] ByteOrderBuffer;

    public DecimalVector(FieldEntry entry, int decimalPrecision, int decimalScale, int bitWidth) : base(entry)
    {
        scale = decimalScale;
        precision = decimalPrecision;
        // The width arrives in bits and is turned into bytes. For example, 128 gives a byteWidth
        // of 16, so element 3 starts at byte 3 * 16 = 48.
        byteWidth = bitWidth / 8;
    }

    public override object GetValueAt(int index)
    {
        int start = index * byteWidth;
        byte[] bytes = DataBuffer.ReadBytes(start, byteWidth);
        object value;
        // The bytes are decoded as read only when the allocator's GetFieldOffset() returns 2. For
        // any other value they are reversed in place first.
        bool reverse = !(GetAllocator().GetFieldOffset() == 2);
        if (!reverse)
        {
            value = LittleEndianReader.ReadDecimalObject(bytes, scale, precision);
        }
        else
        {
            ReverseBytes(bytes);
            value = LittleEndianReader.ReadDecimalObject(bytes, scale, precision);
        }

        return value;
    }

    public override object GetValue(int index)
    {
        int start = index * byteWidth;
        byte[] bytes = DataBuffer.ReadBytes(start, byteWidth);
        object value;
        bool reverse = !(GetAllocator().GetFieldOffset() == 2);
        if (!reverse)
        {
            value = LittleEndianReader.ReadDecimal(bytes, scale, precision);
        }
        else
        {
            ReverseBytes(bytes);
            value = LittleEndianReader.ReadDecimal(bytes, scale, precision);
        }
        return value;
    }

    /// <summary>
    /// Swaps bytes from both ends toward the middle, in the array that was passed in. With 16 bytes
    /// it makes 8 swaps; with an odd length the middle byte stays where it is.
    /// </summary>
    private void ReverseBytes(byte[] bytes)
    {
        int position = 0;
        bool more = position < bytes.Length / 2;
        while (more)
        {
            byte swap = bytes[bytes.Length - position - 1];
            bytes[bytes.Length - position - 1] = bytes[position];
            bytes[position] = swap;
            position++;
            more = position < bytes.Length / 2;
        }
    }
}
}
