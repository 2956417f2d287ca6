/*
 * Emits rows, name-value properties and whole table definitions; WriteTable passes sizes, column
 * names, types and values as separate arrays.
 */
namespace AccessDataProvider {
    internal interface IBulkWriter {
        void WriteRow(
            string name, byte[] data, string type,
            string value, string description, bool[] flags
        );
        void WriteProperty(string name, string value);
        void WriteTable(
            string name,
            string type, string source,
            int[] sizes,
            string[] columns, string[] types,
            string[] values
        );
    }
}
