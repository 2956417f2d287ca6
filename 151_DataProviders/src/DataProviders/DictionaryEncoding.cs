/*
 * Reads a field's dictionary encoding table: the dictionary id from slot 4, which is 0 when
 * absent, and the optional index type table from slot 6.
 */
namespace DataProviders
{
    internal class DictionaryEncoding : FlatTable
    {
        public long GetId()
        {
            int a = this.ReadVtableField(4);
            long num = a != 0 ? LittleEndianReader.D(this.data, a + this.rootOffset) : 0L;
            return num;
        }

        public FlatTable GetIndexType()
        {
            int a = this.ReadVtableField(6);
            FlatTable hGo;
            bool present = !(a == 0);
            if (!present)
            {
                hGo = null;
            }
            else
            {
                // Slot 6 stores a relative offset, which ReadIndirect turns into the index type
                // table's absolute position.
                hGo = new FlatTable(this.ReadIndirect(a + this.rootOffset), this.data);
            }
            return hGo;
        }
    }
}
