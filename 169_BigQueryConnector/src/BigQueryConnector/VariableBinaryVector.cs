/*
 * Reads variable-length byte values. LoadFieldBuffers takes exactly three buffers: validity, then
 * the two it stores as DataBuffer and OffsetBuffer, by position. GetObject reads an element's
 * start and end as Int32 values from DataBuffer and cuts that byte range out of OffsetBuffer.
 */
using System;

namespace BigQueryConnector
{
internal class VariableBinaryVector : ValueVector
{
    protected internal BufferVector OffsetBuffer;
    protected internal BufferVector DataBuffer;
    public VariableBinaryVector(FieldEntry entry) : base(entry)
    {
    }

    public override void SetChildren(ItemList<FieldEntry> children)
    {
        bool empty = children.Size() <= 0;
        if (!empty)
        {
            throw new ArgumentException("primitive type vector can not have children");
        }
    }

    public override ItemList<ValueVector> GetChildren()
    {
        ItemList<ValueVector> children = null;
        return children;
    }

    public override void LoadFieldBuffers(OffsetPair node, ItemList<BufferVector> buffers)
    {
        base.LoadFieldBuffers(node, buffers);
        bool valid = buffers.Size() == 3;
        if (!valid)
        {
            object[] parts = new object[4];
            parts[0] = "Illegal buffer count, expected ";
            parts[1] = 3;
            parts[2] = ", got: ";
            parts[3] = buffers.Size();
            throw new ArgumentException(string.Concat(parts));
        }
        ValidityBuffer = buffers.Get(0);
        DataBuffer = buffers.Get(1);
        OffsetBuffer = buffers.Get(2);
    }

    public override object GetObject(int index)
    {
        int start, length;
        object value;
        // A null element, or a DataBuffer with zero capacity, returns null without reading any
        // positions.
        bool hasValue = !IsNull(index) && DataBuffer.ReadCapacity() != 0L;
        if (!hasValue)
        {
            value = null;
        }
        else
        {
            // Element i runs from the Int32 at i to the Int32 at i + 1, so one more entry than
            // there are elements is read. For example, starts 4 and 9 give 5 bytes from position
            // 4.
            start = DataBuffer.ReadInt32(index);
            int end = DataBuffer.ReadInt32(index + 1);
            // Rejects a negative start, an end before the start, or an end past the capacity of
            // the buffer the bytes come from. Each of these throws ArgumentException with both
            // values.
            bool inRange = start >= 0 && end >= start && (long)end <= (long)OffsetBuffer.ReadCapacity();
            if (!inRange)
            {
                throw new ArgumentException("Illegal value offsets at index " + index + ": " + start + ", " + end);
            }
            length = end - start;
            value = OffsetBuffer.ReadBytes(start, length);
        }
        return value;
    }

    public override void ClearBuffers()
    {
        // The base releases validity first, then the two buffers loaded in LoadFieldBuffers.
        base.ClearBuffers();
        OffsetBuffer.Release();
        DataBuffer.Release();
    }
}
}
