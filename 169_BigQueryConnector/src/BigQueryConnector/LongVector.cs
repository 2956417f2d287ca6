/*
 * Returns each element as a 64-bit integer, boxed through GetValueAt or directly through GetInt64.
 * Both read the same Int64 slot, and only the inherited GetObject checks validity first.
 */
namespace BigQueryConnector
{
internal sealed class LongVector : FixedWidthVector
{
    public LongVector(FieldEntry entry) : base(entry)
    {
    }

    public override object GetValueAt(int index)
    {
        // read as 64-bit integer
        object value = DataBuffer.ReadInt64(index);
        return value;
    }

    public override long GetInt64(int index)
    {
        long value = DataBuffer.ReadInt64(index);
        return value;
    }
}
}
