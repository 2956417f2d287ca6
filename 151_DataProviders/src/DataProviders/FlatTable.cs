/*
 * Reads FlatBuffers tables out of a byte array. rootOffset marks a table, InitVtable finds its
 * vtable, and ReadVtableField turns a slot number into a field offset relative to the table, where
 * 0 means absent. The other helpers follow stored relative offsets to strings, vectors and
 * subtables. Positions passed in are absolute unless the helper adds rootOffset itself.
 */
namespace DataProviders
{
    internal class FlatTable
    {
        public int rootOffset;

        public byte[] data;

        public int vtableOffset;

        public int vtableLength;

        /// <summary>
        /// Create an empty table object.
        /// </summary>
        protected internal FlatTable()
        {
        }

        /// <summary>
        /// consturctor
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public FlatTable(int a, byte[] b)
        {
            this.rootOffset = a;
            this.data = b;
            // The vtable must be located before any accessor runs, so both construction and Reset
            // end with InitVtable.
            this.InitVtable();
        }

        /// <summary>
        /// clear buffer
        /// </summary>
        public void ClearData()
        {
            this.data = null;
        }

        /// <summary>
        /// Gets the value of a string at an offset.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal string ReadString(int a)
        {
            // a is the absolute position of a field holding a relative offset. After following
            // that offset, a points at the string's length prefix, and the string's bytes start 4
            // further on.
            a = a + LittleEndianReader.T(this.data, a);
            int length = LittleEndianReader.T(this.data, a);
            string sNS = KeywordValidator.e(this.data, a + 4, length, KeywordValidator.o);
            return sNS;
        }

        /// <summary>
        /// Gets the offset where a subtable exists or 0 if none exists.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal int ReadVtableField(int a)
        {
            int im;
            // Slots past the vtable's length belong to fields that were not stored, so they read
            // as absent. A table built with the parameterless constructor has vtableLength 0, so
            // every one of its slots reads as absent.
            bool outside = a >= this.vtableLength;
            if (!outside)
            {
                im = LittleEndianReader.N(this.data, this.vtableOffset + a);
            }
            else
            {
                im = 0;
            }
            return im;
        }

        /// <summary>
        /// Gets the value of an offset entry.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal int ReadIndirect(int a)
        {
            int im = a + LittleEndianReader.T(this.data, a);
            return im;
        }

        /// <summary>
        /// Gets the value of an int stored at an offset.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal int ReadFieldOffset(int a)
        {
            a = a + this.rootOffset;
            // The field stores a relative offset to a vector. The value at the vector's start is
            // returned, and callers use it as the element count.
            a = a + LittleEndianReader.T(this.data, a);
            int length = LittleEndianReader.T(this.data, a);
            return length;
        }

        /// <summary>
        /// Return the indexed start of an offset array of tables and/or strings.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal int ReadVectorStart(int a)
        {
            a = a + this.rootOffset;
            // The added 4 bytes step past the vector's leading count, so element i of a 4-byte
            // offset vector sits at the result plus i * 4.
            int im = a + LittleEndianReader.T(this.data, a) + 4;
            return im;
        }

        /// <summary>
        /// Return the indexed subtable of a subtable vector.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected internal FlatTable ReadTable(int a)
        {
            a = a + this.rootOffset;
            int im = a + LittleEndianReader.T(this.data, a);
            FlatTable hGo = new FlatTable(im, this.data);
            return hGo;
        }

        /// <summary>
        /// Reinitialize this object with a new offset/buffer.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public FlatTable Reset(int a, byte[] b)
        {
            this.rootOffset = a;
            this.data = b;
            this.InitVtable();
            FlatTable hGo = this;
            return hGo;
        }

        private void InitVtable()
        {
            // The value stored at the table's root is subtracted from rootOffset to find the
            // vtable. The vtable's first entry is its length, which ReadVtableField checks slots
            // against.
            int length = LittleEndianReader.T(this.data, this.rootOffset);
            this.vtableOffset = this.rootOffset - length;
            this.vtableLength = LittleEndianReader.N(this.data, this.vtableOffset);
        }
    }
}
