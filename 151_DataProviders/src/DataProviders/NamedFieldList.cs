/*
 * Schema built from parallel arrays rather than bytes: names[i] is the column name for
 * children[i], as read by RecordBatchBuilder.LoadDictionaryFields.
 */
namespace DataProviders
{
    /// <summary>
    /// Additioanal class to make schema building easier.
    /// </summary>
    internal class NamedFieldList : SchemaTable
    {
        internal string[] names;

        internal FieldType[] children;

        /// <summary>
        /// Additional constructor to make schema building easier.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public NamedFieldList(string[] a, FieldType[] b) : base(0, new byte[4], 0)
        {
            // The base constructor is given a 4-byte array at root 0 only so that it can run. The
            // names and children arrays carry the schema, and the two must have matching lengths.
            this.names = a;
            this.children = b;
        }

        public string GetName(int a)
        {
            string a0 = this.names[a];
            return a0;
        }

        public int GetElementSize()
        {
            // BuildDictionaryBatch uses this as the metadata version, fixing it at 4.
            int ny = 4;
            return ny;
        }

        public int GetCount()
        {
            int ny = this.children.Length;
            return ny;
        }

        public FieldType GetChild(int a)
        {
            FieldType hsY = this.children[a];
            return hsY;
        }
    }
}
