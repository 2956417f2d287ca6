namespace BigQueryConnector
{
internal sealed class TimestampVector : FixedWidthVector
{
    public TimestampVector(FieldEntry entry) : base(entry)
    {
    }

    /// <summary>
    /// Raw 64-bit count with no unit conversion.
    /// </summary>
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
