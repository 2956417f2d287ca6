/*
 * Describes one sheet column by its index, name and an integer type code. Index 0 is a column
 * named RowId with code 11. Every other index is named by its column letters, so 3 becomes "C",
 * and starts with code 16 until SetDataType changes it.
 */
using System;

namespace rxo200P
{
    internal sealed class XlsxColumn
    {
        public XlsxColumn(int index)
        {
            if (index == 0)
            {
                this.Name = "RowId";
                this.dataType = 11;
            }
            else
            {
                this.Name = XlsxUtils.ColumnName(index);
                this.dataType = 16;
            }
            this.Index = index;
        }

        private int dataType;

        public readonly string Name;

        public readonly int Index;

        public void SetDataType(int type)
        {
            this.dataType = type;
        }

        public int GetDataType()
        {
            return this.dataType;
        }
    }
}
