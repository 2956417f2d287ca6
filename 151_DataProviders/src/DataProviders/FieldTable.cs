/*
 * Reads one schema Field table, whose name, nullability, type code, type table, dictionary
 * encoding and children sit in vtable slots 4 through 14. FieldType.CreateType dispatches on the
 * type code and reads the type table. Child fields are reached through the same vector walk that
 * SchemaTable uses for top-level fields.
 */
namespace DataProviders
{
    /// <summary>
    /// base class of Field
    /// </summary>
    internal class FieldTable : FlatTable
    {
        /// <summary>
        /// Holds whatever the creator passes: SchemaTable.GetField passes its schema version, and
        /// GetChildField copies the parent's value into each child.
        /// </summary>
        private int index;

        public FieldTable(int a, int b, byte[] c) : base(b, c)
        {
            this.index = a;
        }

        public int GetIndex()
        {
            int a = this.index;
            return a;
        }

        public string GetName()
        {
            int a = this.ReadVtableField(4);
            string str = a != 0 ? this.ReadString(a + this.rootOffset) : null;
            return str;
        }

        public bool IsNullable()
        {
            int a = this.ReadVtableField(6);
            // An absent field means not nullable. Otherwise any non-zero byte counts as true.
            bool nullable = a != 0 && this.data[a + this.rootOffset] != 0;
            return nullable;
        }

        public byte GetTypeCode()
        {
            int a = this.ReadVtableField(8);
            // An absent code reads as 0, which FieldType.CreateType rejects.
            byte thisb = a != 0 ? this.data[a + this.rootOffset] : (byte) 0;
            return thisb;
        }

        public FlatTable GetTypeTable()
        {
            int a = this.ReadVtableField(10);
            FlatTable hGo = a != 0 ? this.ReadTable(a) : null;
            return hGo;
        }

        public DictionaryEncoding GetDictionary()
        {
            int a = this.ReadVtableField(12);
            DictionaryEncoding hE;
            DictionaryEncoding c;
            bool present = !(a == 0);
            if (!present)
            {
                c = null;
            }
            else
            {
                hE = new DictionaryEncoding();
                // The parameterless DictionaryEncoding has no vtable until Reset gives it this
                // absolute table position and the shared data array.
                hE.Reset(this.ReadIndirect(a + this.rootOffset), this.data);
                c = hE;
            }
            return c;
        }

        /// <summary>
        /// vector of Child schema.
        /// </summary>
        /// <returns></returns>
        public int GetChildCount()
        {
            int a = this.ReadVtableField(14);
            int length = a != 0 ? this.ReadFieldOffset(a) : 0;
            return length;
        }

        /// <summary>
        /// Offset between child each schema.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public FieldTable GetChildField(int a)
        {
            int im = this.ReadVtableField(14);
            FieldTable o;
            bool present = !(im == 0);
            if (!present)
            {
                o = null;
            }
            else
            {
                // Child entries are 4 bytes apart and each holds a relative offset. The index a
                // must stay below GetChildCount(), because no bounds check is made here.
                o = new FieldTable(this.index, this.ReadIndirect(this.ReadVectorStart(im) + a * 4), this.data);
            }
            return o;
        }
    }
}
