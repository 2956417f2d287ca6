/*
 * Represents a column where every slot below Length is null and no buffers are kept. GetObject
 * gives null without looking at the index. Children are rejected, and GetChildren returns an empty
 * list instead of null.
 */
using System;

namespace BigQueryConnector
{
internal sealed class NullVector : ValueVector
{
    public NullVector(FieldEntry entry) : base(entry)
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
        ItemList<ValueVector> children = new ItemList<ValueVector>();
        return children;
    }

    public override void LoadFieldBuffers(OffsetPair node, ItemList<BufferVector> buffers)
    {
        base.LoadFieldBuffers(node, buffers);
    }

    public override object GetObject(int index)
    {
        object value = null;
        return value;
    }

    public override bool IsNull(int index)
    {
        bool result;
        bool outOfRange = index >= Length;
        if (!outOfRange)
        {
            result = true;
        }
        else
        {
            // An index at or beyond Length throws a plain Exception, so Length must already have
            // been set by LoadFieldBuffers.
            throw new Exception();
        }
        return result;
    }
}
}
