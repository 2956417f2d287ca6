/*
 * Describes one cache-table column: its name, its zero-based read position, and the type name and
 * size passed to the cursor's GetTypeName when the table is created.
 */
namespace QueryEngine {
    internal sealed class ColumnDescriptor {
        /// <summary>
        /// Without an explicit type, a column is a string of size 2000.
        /// </summary>
        public ColumnDescriptor(string name, int ordinal) {
            this.Name = name;
            this.Ordinal = ordinal;
            DataTypeName = "string";
            Size = 2000;
        }

        public ColumnDescriptor(string name, int ordinal, string type, int length) {
            this.Name = name;
            this.Ordinal = ordinal;
            this.DataTypeName = type;
            this.Size = length;
        }

        public readonly string Name;
        public readonly int Ordinal;
        public readonly string DataTypeName;
        public readonly int Size;
    }

}
