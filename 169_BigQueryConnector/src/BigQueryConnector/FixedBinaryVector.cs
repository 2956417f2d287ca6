/*
 * Returns each fixed-size binary value as a byte array, cut as one slice of byteWidth bytes per
 * element from the data buffer.
 */
namespace BigQueryConnector
{
internal sealed class FixedBinaryVector : FixedWidthVector
{
    private int byteWidth = -1;
    public FixedBinaryVector(FieldEntry entry) : base(entry)
    {
    }

    public override object GetValueAt(int index)
    {
        object value;
        // byteWidth starts at -1 as a marker. The first call reads the width from the field's type
        // and caches it, so later calls skip that lookup. For example, a width of 4 makes element
        // 2 read bytes 8 to 11.
        bool known = byteWidth >= 0;
        if (!known)
        {
            byteWidth = ((FixedSizeBinaryTypeBase) ArrowTypeBase.Create(Allocator)).ReadByteWidth();
        }
        value = DataBuffer.ReadBytes(index * byteWidth, byteWidth);
        return value;
    }
}
}
