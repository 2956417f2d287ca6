/*
 * Groups one column's name, table, type name, size, CLR type and default text; assigning the
 * struct copies all six fields.
 */
using System;

namespace AccessDataProvider {
    internal struct ColumnDescriptor {
        public string Name;

        public string TableName;

        public string TypeName;

        public int Size;

        public Type DataType;

        public string DefaultValue;
    }
}
