/*
 * Reads boolean values stored one per bit in the data buffer. GetValueAt checks the inherited
 * validity bitmap first and gives false for a null slot, while the inherited GetObject gives null
 * for one.
 */
namespace BigQueryConnector
{
internal sealed class BitVector : FixedWidthVector
{
    public BitVector(FieldEntry entry) : base(entry)
    {
    }

    public override object GetValueAt(int index)
    {
        object value;
        bool notNull = !IsNull(index);
        if (!notNull)
        {
            value = false;
        }
        else
        {
            value = !(GetDataBit(index) == 0);
        }

        return value;
    }

    public override object GetValue(int index)
    {
        object value = GetValueAt(index);
        return value;
    }

    private int GetDataBit(int index)
    {
        // Bit i sits in byte i >> 3 at position i & 7, least significant bit first. For example,
        // index 10 reads bit 2 of byte 1, and the bit is then compared with 0 to make the bool.
        int byteIndex = index >> 3;
        byte bits = DataBuffer.ReadByte(byteIndex);
        int bitIndex = index & 7;
        int bit = (int)(bits >> bitIndex & 1);
        return bit;
    }
}
}
