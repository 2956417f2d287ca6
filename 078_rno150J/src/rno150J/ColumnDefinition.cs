/*
 * Describes one result column: its name, label, table, original table and original name, plus
 * integer charset, length, data type, flags and decimals. Fields are set only by the constructors,
 * or by CopyWithName on a fresh copy, so an instance never changes through its own members once
 * handed out. Copy and CopyWithName both go through the private copy constructor, which duplicates
 * every field, and the getters return the fields as stored.
 */
namespace rno150J
{
    internal sealed class ColumnDefinition
    {
        private string name;
        private string table;
        private string originalTable;
        private string label;
        private string originalName;
        private int charset;
        private int length;
        private int dataType;
        private int flags;
        private int decimals;

        public ColumnDefinition(string table, string name, int charset, int length, int dataType, int flags, int decimals)
            : this(table, name, charset, length, dataType, flags, decimals, false)
        {
        }

        /// <summary>
        /// The label always starts equal to name. With keepOriginal false, originalTable and
        /// originalName are empty strings rather than null; with true they repeat table and name.
        /// The seven-argument overload passes false.
        /// </summary>
        public ColumnDefinition(string table, string name, int charset, int length, int dataType, int flags, int decimals, bool keepOriginal)
        {
            this.name = name;
            this.table = table;
            originalTable = keepOriginal ? table : "";
            label = name;
            originalName = keepOriginal ? name : "";
            this.charset = charset;
            this.length = length;
            this.dataType = dataType;
            this.flags = flags;
            this.decimals = decimals;
        }

        /// <summary>
        /// Takes name before table, the reverse of the other two public constructors, so moving
        /// arguments between overloads without reordering silently swaps the two values. Every
        /// field is taken as given, with no defaulting.
        /// </summary>
        public ColumnDefinition(string name, string table, string originalTable, string label, string originalName, int charset, int length, int dataType, int flags, int decimals)
        {
            this.name = name;
            this.table = table;
            this.originalTable = originalTable;
            this.label = label;
            this.originalName = originalName;
            this.charset = charset;
            this.length = length;
            this.dataType = dataType;
            this.flags = flags;
            this.decimals = decimals;
        }

        private ColumnDefinition(ColumnDefinition source)
        {
            name = source.name;
            table = source.table;
            originalTable = source.originalTable;
            label = source.label;
            originalName = source.originalName;
            charset = source.charset;
            length = source.length;
            dataType = source.dataType;
            flags = source.flags;
            decimals = source.decimals;
        }

        public static ColumnDefinition Copy(ColumnDefinition source)
        {
            return new ColumnDefinition(source);
        }

        /// <summary>
        /// Copies every field from source, then overwrites only name and label. Source is left
        /// unchanged, and table, original names and type data carry over.
        /// </summary>
        public static ColumnDefinition CopyWithName(ColumnDefinition source, string name, string label)
        {
            ColumnDefinition copy = new ColumnDefinition(source);
            copy.name = name;
            copy.label = label;
            return copy;
        }

        public string GetName()
        {
            return name;
        }

        public string GetTable()
        {
            return table;
        }

        public string GetOriginalTable()
        {
            return originalTable;
        }

        public string GetLabel()
        {
            return label;
        }

        public string GetOriginalName()
        {
            return originalName;
        }

        public int GetCharset()
        {
            return charset;
        }

        public int GetLength()
        {
            return length;
        }

        public int GetDataType()
        {
            return dataType;
        }

        public int GetFlags()
        {
            return flags;
        }

        public int GetDecimals()
        {
            return decimals;
        }
    }
}
