/*
 * Base for vectors that keep one value per slot in a single data buffer. LoadFieldBuffers must run
 * before any read, because it is the only place that sets ValidityBuffer and DataBuffer. GetObject
 * checks the validity bitmap and calls the subclass's GetValueAt only for slots that are not null.
 */
using System;

namespace BigQueryConnector
{
internal abstract class FixedWidthVector : ValueVector
{
    public BufferVector DataBuffer;
    public abstract object GetValueAt(int index);
    public FixedWidthVector(FieldEntry entry) : base(entry)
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
        // Exactly two buffers are required, validity at position 0 and data at position 1. The
        // check runs after base.LoadFieldBuffers, so Length and NullCount are already updated when
        // a wrong count throws.
        bool valid = buffers.Size() == 2;
        if (!valid)
        {
            object[] parts = new object[4];
            parts[0] = "Illegal buffer count, expected ";
            parts[1] = 2;
            parts[2] = ", got: ";
            parts[3] = buffers.Size();
            throw new ArgumentException(string.Concat(parts));
        }
        ValidityBuffer = buffers.Get(0);
        DataBuffer = buffers.Get(1);
    }

    public override object GetObject(int index)
    {
        object value;
        bool notNull = !IsNull(index);
        if (!notNull)
        {
            value = null;
        }
        else
        {
            value = GetValueAt(index);
        }

        return value;
    }

    public override void ClearBuffers()
    {
        // Releases the validity buffer through the base, then the data buffer.
        base.ClearBuffers();
        DataBuffer.Release();
    }
}
}
