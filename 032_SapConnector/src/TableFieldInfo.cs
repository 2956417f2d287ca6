/*
 * Mutable value type describing one table field; each assignment copies all six members.
 */
using System;

namespace SapConnector
{
    internal struct TableFieldInfo
    {
        public string FieldName;
        public string DataType;
        public string FieldLabel;
        public int FieldLength;
        public Type ClrType;
        public string DefaultValue;
    }
}
