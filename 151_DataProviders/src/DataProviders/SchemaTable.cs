/*
 * Reads a Schema table. Slot 6 holds the fields vector: GetFieldCount returns its count and
 * GetField opens its entries by index. The version is supplied by the caller, not read from the
 * schema bytes.
 */
namespace DataProviders
{
    /// <summary>
    /// Instance of a table corresponds to the serialized Schema.
    /// </summary>
    internal class SchemaTable : FlatTable
    {
        private int version;

        public SchemaTable(int a, byte[] b, int c) : base(a, b)
        {
            this.version = c;
        }

        public int GetVersion()
        {
            int a = this.version;
            return a;
        }

        public int GetFieldCount()
        {
            int a = this.ReadVtableField(6);
            int length = a != 0 ? this.ReadFieldOffset(a) : 0;
            return length;
        }

        public FieldTable GetField(int a)
        {
            int im = this.ReadVtableField(6);
            FieldTable o;
            bool present = !(im == 0);
            if (!present)
            {
                o = null;
            }
            else
            {
                // Entries are 4 bytes apart. The schema version is passed as the new FieldTable's
                // index argument.
                o = new FieldTable(this.version, this.ReadIndirect(this.ReadVectorStart(im) + a * 4), this.data);
            }
            return o;
        }
    }
}
