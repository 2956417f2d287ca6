/*
 * Reads a RecordBatch header and binds every schema column to the entries that describe it.
 * LoadFields creates one builder per field through FieldType. BindArray gives each builder one
 * slot-6 entry and as many slot-8 entries as its layout needs, taking them in order through two
 * cursors and recursing into children depth-first. Dictionary-encoded fields get an integer index
 * type and are kept in per-dictionary lists, while plain fields go into columns, found by name
 * through columnIndexes.
 */
using System;

namespace DataProviders
{
    /// <summary>
    /// RecordIndex is a data sructure to access data that is input using arrow data.
    /// </summary>
    internal class RecordBatchBuilder : FlatTable
    {
        /// <summary>
        /// Version
        /// </summary>
        private int version;

        /// <summary>
        /// Absolute start of the message body. Every NumericVector adds its entry's start value to
        /// it.
        /// </summary>
        private int bodyOffset;

        private int bodyLength;

        /// <summary>
        /// column name and localposition
        /// </summary>
        private TypeMap<string, int> columnIndexes;

        /// <summary>
        /// table object
        /// </summary>
        private TypeMap<long, RetryPolicy> dictionaryTables;

        /// <summary>
        /// VectorBuffer
        /// </summary>
        private TypeMap<long, ItemList<ArrayBuilder>> dictionaryArrays;

        /// <summary>
        /// next field node position
        /// </summary>
        private int fieldNodeIndex = 0;

        /// <summary>
        /// next buffer position
        /// </summary>
        private int bufferIndex = 0;

        /// <summary>
        /// Plain columns, in the order in which LoadFields or LoadDictionaryFields met them.
        /// columnIndexes maps names to positions in this list.
        /// </summary>
        private ItemList<ArrayBuilder> columns = new ItemList<ArrayBuilder>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="f"></param>
        public RecordBatchBuilder(int b, byte[] c, int f) : base(b, c)
        {
            this.version = f;
        }

        public void SetCounts(int b, int c)
        {
            this.bodyOffset = b;
            this.bodyLength = c;
        }

        public void LoadFields(SchemaTable b)
        {
            this.columnIndexes = new TypeMap<string, int>();
            int c = b.GetFieldCount();
            for (int f = 0; f < c; f++)
            {
                FieldTable g = b.GetField(f);
                // The field's value type. It is replaced below by an integer index type when the
                // field is dictionary-encoded, so that such a column is laid out as indexes.
                FieldType i = FieldType.CreateType(g);
                DictionaryEncoding k = g.GetDictionary();
                if (k != null)
                {
                    FlatTable l = k.GetIndexType();
                    if (l == null)
                    {
                        // With no index type in the encoding, the type falls back to
                        // IntType.m(true, 32). Otherwise the index type table decides it.
                        i = IntType.m(true, 32);
                    }
                    else
                    {
                        i = IntType.m(l);
                    }
                    // Both dictionary maps are created together, so checking one of them is
                    // enough.
                    if (this.dictionaryArrays == null)
                    {
                        this.dictionaryArrays = new TypeMap<long, ItemList<ArrayBuilder>>();
                        this.dictionaryTables = new TypeMap<long, RetryPolicy>();
                    }
                    ArrayBuilder m = i.BuildArray();
                    // Binding happens before grouping, so the cursors advance in schema order
                    // whether or not a field is dictionary-encoded.
                    this.BindArray(g, i, m);
                    if (this.dictionaryArrays.ContainsKey(k.GetId()))
                    {
                        RetryPolicy o = this.dictionaryTables.B(k.GetId());
                        ItemList<ArrayBuilder> p = this.dictionaryArrays.B(k.GetId());
                        // The position is taken before Add, so it is the builder's index in that
                        // dictionary's list. For example, two fields sharing id 7 get positions 0
                        // and 1.
                        o.B(g.GetName(), p.CountItems());
                        p.Add(m);
                    }
                    else
                    {
                        ItemList<ArrayBuilder> p0 = new ItemList<ArrayBuilder>();
                        RetryPolicy o0 = new RetryPolicy();
                        o0.B(g.GetName(), p0.CountItems());
                        p0.Add(m);
                        this.dictionaryTables.e(k.GetId(), o0);
                        this.dictionaryArrays.e(k.GetId(), p0);
                    }
                }
                else
                {
                    ArrayBuilder m0 = i.BuildArray();
                    this.BindArray(g, i, m0);
                    // The name maps to the current count, which becomes the builder's index in
                    // columns once Add runs.
                    this.columnIndexes.e(g.GetName(), this.columns.CountItems());
                    this.columns.Add(m0);
                }
            }
        }

        public void LoadDictionaryFields(NamedFieldList b)
        {
            this.columnIndexes = new TypeMap<string, int>();
            int c = b.GetCount();
            for (int f = 0; f < c; f++)
            {
                FieldType g = b.GetChild(f);
                ArrayBuilder i = g.BuildArray();
                // A null field table stops BindArray after this array, so no children are bound
                // here.
                this.BindArray(null, g, i);
                this.columnIndexes.e(b.GetName(f), this.columns.CountItems());
                this.columns.Add(i);
            }
        }

        /// <summary>
        /// Get LocalColumn and return VecrotBuffer object
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public ArrayBuilder GetArray(int b)
        {
            ArrayBuilder c = this.columns.GetItemAt(b);
            return c;
        }

        /// <summary>
        /// Get row count
        /// </summary>
        /// <returns></returns>
        public long GetRowCount()
        {
            int b = this.ReadVtableField(4);
            long c;
            bool notV1 = !(this.version == 1);
            if (!notV1)
            {
                // Version 1 reads the row count with a different reader from later versions. An
                // absent slot gives 0.
                c = b != 0 ? LittleEndianReader.T(this.data, b + this.rootOffset) : 0;
            }
            else
            {
                c = b != 0 ? LittleEndianReader.D(this.data, b + this.rootOffset) : 0L;
            }
            return c;
        }

        /// <summary>
        /// Get VectorBuffer from buffer vector
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public OffsetBuffer GetValidityBuffer(int b)
        {
            int c = this.ReadVtableField(6);
            // Entry b of the vector in slot 6, at stride BufferSize(). The result is null when the
            // batch has no such vector.
            OffsetBuffer c2 = !(c == 0) ? new OffsetBuffer(this.ReadVectorStart(c) + b * this.BufferSize(), this.data, this.version) : null;
            return c2;
        }

        /// <summary>
        /// Get FieldNode from field node vector
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public NumericVector GetDataBuffer(int b)
        {
            int c = this.ReadVtableField(8);
            // Entry b of the vector in slot 8, at stride FieldNodeSize(), resolved against the
            // body offset from SetCounts.
            NumericVector f = c != 0 ? new NumericVector(this.ReadVectorStart(c) + b * this.FieldNodeSize(), this.bodyOffset, this.data, this.version) : null;
            return f;
        }

        /// <summary>
        /// add columns and VectorBuffer
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="f"></param>
        private void BindArray(FieldTable b, FieldType c, ArrayBuilder f)
        {
            ItemList<NumericVector> g = new ItemList<NumericVector>();
            LayoutReader i = LayoutReader.T(c);
            // Each array takes exactly one slot-6 entry, whatever its layout.
            OffsetBuffer k = this.GetValidityBuffer(this.bufferIndex);
            this.bufferIndex++;
            // The count from the type's LayoutReader decides how many slot-8 entries this array
            // takes.
            int l = i.P();
            for (int m = 0; m < l; m++)
            {
                int n = this.fieldNodeIndex + m;
                g.Add(this.GetDataBuffer(n));
            }
            // Example: a first field whose layout needs 2 takes slot-6 entry 0 and slot-8 entries
            // 0 and 1. Its first child then takes slot-6 entry 1 and starts at slot-8 entry 2,
            // before any sibling is bound.
            this.fieldNodeIndex = this.fieldNodeIndex + l;
            f.aS(k, g);
            if (b == null)
            {
                return;
            }
            int n0 = b.GetChildCount();
            // Child builders are paired with child schema fields by position, so their order must
            // match the schema's.
            ItemList<ArrayBuilder> io = f.gp();
            for (int m = 0; m < n0; m++)
            {
                FieldTable c0 = b.GetChildField(m);
                ArrayBuilder c2 = io.GetItemAt(m);
                FieldType c3 = FieldType.CreateType(c0);
                // Recursion binds a whole subtree before the caller moves on to the next field,
                // which keeps the cursors in depth-first order.
                this.BindArray(c0, c3, c2);
            }
        }

        /// <summary>
        /// size of FieldNode
        /// </summary>
        /// <returns></returns>
        private int FieldNodeSize()
        {
            int c;
            bool other = this.version != 1 && this.version != 2;
            if (!other)
            {
                // Entries are 24 bytes for versions 1 and 2 and 16 bytes otherwise, matching where
                // NumericVector reads its start and size.
                c = 24;
            }
            else
            {
                c = 16;
            }
            return c;
        }

        /// <summary>
        /// size of Buffer
        /// </summary>
        /// <returns></returns>
        private int BufferSize()
        {
            int c;
            bool notV1 = this.version != 1;
            if (!notV1)
            {
                // Entries are 8 bytes for version 1 and 16 bytes otherwise, matching where
                // OffsetBuffer reads its two values.
                c = 8;
            }
            else
            {
                c = 16;
            }
            return c;
        }
    }
}
