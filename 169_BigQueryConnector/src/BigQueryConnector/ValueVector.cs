/*
 * Base for the column vectors. It holds the field entry, the element and null counts and the
 * validity bitmap, and uses them to answer IsNull. LoadFieldBuffers sets Length and NullCount from
 * the node, and subclasses set their own buffers after calling it. Every typed getter here throws
 * NotImplementedException, so a subclass can answer only the reads it overrides.
 */
namespace BigQueryConnector
{
internal abstract class ValueVector
{
    /// <summary>
    /// Holds the FieldEntry passed to the constructor; GetAllocator returns it and ClearBuffers
    /// calls its Clear.
    /// </summary>
    protected internal FieldEntry Allocator;
    /// <summary>
    /// Both counts are valid only after LoadFieldBuffers, and IsNull depends on both of them.
    /// </summary>
    protected internal int NullCount;
    protected internal int Length;
    /// <summary>
    /// One bit per element, read by GetBit; a 0 bit marks a null element.
    /// </summary>
    protected internal BufferVector ValidityBuffer;
    public abstract object GetObject(int index);
    public abstract void SetChildren(ItemList<FieldEntry> children);
    public abstract ItemList<ValueVector> GetChildren();
    public ValueVector(FieldEntry entry)
    {
        Allocator = entry;
    }

    public FieldEntry GetAllocator()
    {
        FieldEntry entry = Allocator;
        return entry;
    }

    #region virtual methods
    public virtual void ClearBuffers()
    {
        // Clears the entry and releases the validity buffer; the subclass overrides release their
        // own buffers after calling this.
        Allocator.Clear();
        ValidityBuffer.Release();
    }

    public virtual object GetObject(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    /// <summary>
    /// This is the default for every typed getter: it throws NotImplementedException naming the
    /// concrete vector, for example when GetSingle is called on an IntVector.
    /// </summary>
    public virtual sbyte GetSByte(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual sbyte GetSByte(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual short GetInt16(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual short GetInt16(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual int GetInt32(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual int GetInt32(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual long GetInt64(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual long GetInt64(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual float GetSingle(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual float GetSingle(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual double GetDouble(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual double GetDouble(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual object GetValue(int index)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }

    public virtual object GetValue(int index, string name)
    {
        throw new System.NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
    }


    public virtual bool IsNullable()
    {
        bool result = false;
        return result;
    }

    /// <summary>
    /// The default reports no byte view: every out parameter is set to null or 0, and false is
    /// returned.
    /// </summary>
    public virtual bool TryGetBytes(int index, out byte[] bytes, out int offset, out int count, out System.Text.Encoding encoding)
    {
        bytes = null;
        offset = 0;
        count = 0;
        encoding = null;
        bool result = false;
        return result;
    }

    public virtual int GetLength()
    {
        int length = Length;
        return length;
    }

    public virtual void LoadFieldBuffers(OffsetPair node, ItemList<BufferVector> buffers)
    {
        // The node's start value becomes Length and its end value becomes NullCount, each cast to
        // int.
        Length = (int)node.ReadStart();
        NullCount = (int)node.ReadEnd();
    }

    //--------------------------------------------------------------------------------
    // Number of nulls in the vector.  In the case of unions, this can be either:
    //   1. Equal to length, if the arrow metadata concept of "nullability" was used
    //   2. Zero, if not.
    //--------------------------------------------------------------------------------
    public virtual bool IsNull(int index)
    {
        bool result;
        // The two shortcuts skip the bitmap entirely. NullCount 0 makes no index null, and
        // NullCount equal to Length makes every index null. ValidityBuffer is read only between
        // those cases; for example, Length 10 with NullCount 3 checks bit i.
        bool notMatched = !(NullCount == 0);
        if (!notMatched)
        {
            result = false;
        }
        else
        {
            notMatched = !(NullCount == Length);
            if (!notMatched)
            {
                result = true;
            }
            else
            {
                result = GetBit(index) == 0;
            }
        }

        return result;
    }

    protected internal int GetBit(int index)
    {
        // Same bit addressing as BitVector, least significant bit first: index 13 reads bit 5 of
        // byte 1.
        int byteIndex = index >> 3;
        byte bits = ValidityBuffer.ReadByte(byteIndex);
        int bitIndex = index & 7;
        int bit = (int) (bits >> bitIndex & 1);
        return bit;
    }
    #endregion
}
}
