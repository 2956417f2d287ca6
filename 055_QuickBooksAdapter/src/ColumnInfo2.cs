/*
 * Holds one column's ordinal, name, label, data type and native type; a new instance starts with
 * empty name and label, both types set to "string" and ordinal zero.
 */
#region

using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal sealed class ColumnInfo2
    {
        // Fields
        public int Ordinal;
        public string DataType;
        public string Label;
        public string NativeType;
        public string Name;

        // Methods
        public ColumnInfo2()
        {
            Name = "";
            Label = "";
            this.DataType = "string";
            this.NativeType = "string";
            this.Ordinal = 0;
        }
    }
}
