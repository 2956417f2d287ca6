using System;

namespace fi240Q
{
    /// <summary>
    /// Base class for vectors. 
    ///
    /// A vector provides a sequential access to data, similar to an array.
    /// You can read data from a vector by the index, or iterate the elements in a vector.
    ///
    /// A vector has two basic properties: value count and validity.
    ///
    /// The value count is the total number of elements in the vector, and the valid of an element is whether the element is null.
    /// Elements in a vector are zero-indexed.
    ///
    /// Different vectors may use different data layout. But every vector must have a validity buffer, to track
    /// whether an element in the vector is null.
    /// </summary>
    internal abstract class ArrowVector
    {
        /// <summary>
        /// Holds the column description; Close releases it through x().
        /// </summary>
        protected internal heB field;
        /// <summary>
        /// Taken from the node in LoadBuffers; IsNull relies on it as a shortcut before it reads
        /// any bits.
        /// </summary>
        protected internal int nullCount;
        protected internal int valueCount;
        /// <summary>
        /// One bit per element; bit p &amp; 7 of byte p &gt;&gt; 3 is 1 when the element holds a
        /// value.
        /// </summary>
        protected internal hAs validityBuffer;

        /// <summary>
        /// Construct a vector from its field.
        /// </summary>
        /// <param name="a">the field.</param>
        public ArrowVector(heB a)
        {
            field = a;
        }

        /// <summary>
        /// Get the vector's field.
        /// </summary>
        /// <returns>the field of this vector.</returns>
        public heB GetField()
        {
            heB result = field;
            return result;
        }

        /// <summary>
        /// Get the number of elements in the vector.
        /// </summary>
        /// <returns>number of elements in the vector.</returns>
        public virtual int GetValueCount()
        {
            int result = valueCount;
            return result;
        }

        /// <summary>
        /// Get object representation of the element at provided index.
        ///
        /// Null would be returned for null elements.
        /// </summary>
        /// <param name="p0">index of the element to retrieve.</param>
        /// <returns>Object representation of element at provided index.</returns>
        public abstract object GetObject(int p0);

        /// <summary>
        /// Get the object representation of an element in the vector by key.
        /// </summary>
        /// <param name="p">position of element to get.</param>
        /// <param name="j">key of the element.</param>
        /// <returns>Object value of element.</returns>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual object GetObject(int p, string j)
        {
            // The keyed overloads throw unless a subclass such as MapVector overrides them.
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the byte value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>byte value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual sbyte GetByte(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the byte value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>byte value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual sbyte GetByte(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int16 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>short value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual short GetShort(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int16 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>short value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual short GetShort(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int32 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>int value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual int GetInt(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int32 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>int value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual int GetInt(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int64 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>long value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual long GetLong(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the int64 value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>long value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual long GetLong(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the float value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>float value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual float GetFloat(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the float value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>float value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual float GetFloat(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the double value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>double value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual double GetDouble(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the double value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>double value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual double GetDouble(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the Object value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>Object value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual object GetValue(int p)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the Object value of an element in the vector.
        /// </summary>
        /// <param name="index">position of element to get.</param>
        /// <returns>Object value of element.</returns>
        /// <exception cref="T:System.InvalidOperationException">if the element is null.</exception>
        /// <exception cref="T:System.NotImplementedException">if the vector does not support this method.</exception>
        public virtual object GetValue(int p, string j)
        {
            throw new NotImplementedException("Unsupported operation for vector '" + GetType().Name + "'");
        }

        /// <summary>
        /// Get the can reuse binary data instead copying.
        /// </summary>
        /// <returns>whether can reuse binary data instead copying</returns>
        public virtual bool CanReuseBytes()
        {
            // Only subclasses that return true here fill in TryGetBytes with a shared buffer.
            bool result = false;
            return result;
        }

        /// <summary>
        /// Get the element at the given index.
        /// 
        /// The element is a byte array, represented as a triple
        /// (byte[] arr, int offset, int length), this method sets
        /// the triple values to the underlying source data.
        /// 
        /// Null would be returned for null elements.
        /// 
        /// Since ArrowBuffer itself does not track data type, the encoding is
        /// left as an option for the caller.  
        /// </summary>
        /// <param name="index">tindex of the element to retrieve.</param>
        /// <param name="bytes">the byte array to set the value .</param>
        /// <param name="start">the start index within the byte array.</param>
        /// <param name="length">the length of the byte array.</param>
        /// <param name="encoding">If not null, encode the byte array using this encoding.</param>
        public virtual bool TryGetBytes(int p, out byte[] bytes, out int start, out int length, out System.Text.Encoding encoding)
        {
            // The base version reports that it has no bytes; callers need to fall back to
            // GetObject.
            bytes = null;
            start = 0;
            length = 0;
            encoding = null;
            bool result = false;
            return result;
        }

        /// <summary>
        /// Load the value count and null count of the vector from the given node.
        /// </summary>
        public virtual void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            // Both counts must be loaded before IsNull is called, because its shortcuts depend on
            // them.
            valueCount = (int)(A_0.B());
            nullCount = (int)(A_0.F());
        }

        /// <summary>
        /// When nullCount is 0 or equals valueCount the validity buffer is never read, so it may be
        /// absent in those cases.
        /// </summary>
        public virtual bool IsNull(int p)
        {
            bool result;
            // There are no nulls, so the answer is false without touching the bitmap.
            if (nullCount == 0)
            {
                result = false;

            }
            else if (nullCount == valueCount)
            {
                result = true;
            }
            else
            {
                // A cleared bit means null; for example p = 10 reads bit 2 of byte 1.
                result = (GetValidityBit(p) == 0);
            }

            return result;
        }

        /// <summary>
        /// Returns 0 or 1 and does not check p against valueCount.
        /// </summary>
        protected internal int GetValidityBit(int p)
        {
            int bytes = p >> 3;
            byte b = validityBuffer.L(bytes);
            int rem = p & 7;
            // Bits run from the least significant bit upward inside each byte.
            return (b >> rem) & 1;
        }

        /// <summary>
        /// Initialize the child vectors (for nested vector only, like Map, Struct and List).
        /// </summary>
        public abstract void InitializeChildren(OGI<heB> p0);

        public abstract OGI<ArrowVector> GetChildren();

        /// <summary>
        /// Clean up resources held by this vector.  Child vectors will be closed by their parents.
        /// </summary>
        public virtual void Close()
        {
            // Releases the field and the validity buffer; subclasses release their own buffers
            // after calling this base method.
            field.x();
            ((BufferHolder)(validityBuffer)).n();
        }
    }
}
