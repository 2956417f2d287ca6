/*
 * Holds one column's descriptive metadata (display label, name, table, original name and table)
 * plus integer type, length, decimals, flags and charset. All of it is fixed at construction and
 * exposed only through getters. The two shorter constructors derive the table and original fields
 * from name and label, while the ten-argument constructor takes every field as given.
 */
namespace App.Keyed
{
    internal sealed class ColumnDefinition
    {
        private string label;

        private string name;

        private string table;

        private string originalName;

        private string originalTable;

        private int columnType;
        private int length;
        private int decimals;
        private int flags;
        private int charset;

        /// <summary>
        /// Delegates with qualified false, so table and originalTable both become empty strings.
        /// </summary>
        public ColumnDefinition(string name, string label, int columnType, int length, int decimals, int flags, int charset) : this(name, label, columnType, length, decimals, flags, charset, false)
        {
        }

        /// <summary>
        /// When qualified is true, table copies name and originalTable copies label; otherwise both
        /// are empty strings. originalName always takes label. Example: name "id", label "ID",
        /// qualified false gives table "", originalName "ID" and originalTable "".
        /// </summary>
        public ColumnDefinition(string name, string label, int columnType, int length, int decimals, int flags, int charset, bool qualified)
        {
            this.label = label;
            this.name = name;
            table = qualified ? name : "";
            originalName = label;
            originalTable = qualified ? label : "";
            this.columnType = columnType;
            this.length = length;
            this.decimals = decimals;
            this.flags = flags;
            this.charset = charset;
        }

        public ColumnDefinition(string label, string name, string table, string originalName, string originalTable, int columnType, int length, int decimals, int flags, int charset)
        {
            this.label = label;
            this.name = name;
            this.table = table;
            this.originalName = originalName;
            this.originalTable = originalTable;
            this.columnType = columnType;
            this.length = length;
            this.decimals = decimals;
            this.flags = flags;
            this.charset = charset;
        }

        public string GetLabel()
        {
            return label;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetTable()
        {
            return table;
        }

        public string GetOriginalName()
        {
            return originalName;
        }

        public string GetOriginalTable()
        {
            return originalTable;
        }

        public int GetColumnType()
        {
            return this.columnType;
        }

        public int GetLength()
        {
            return length;
        }

        public int GetDecimals()
        {
            return decimals;
        }

        public int GetFlags()
        {
            return this.flags;
        }

        public int GetCharset()
        {
            return charset;
        }
    }
}
