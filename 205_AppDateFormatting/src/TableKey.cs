/*
 * Stores a partition key, a row key and a table name in separate TextBuffers, with a getter and a
 * setter for each. Nothing here ties the three values together or checks them.
 */
using System;
using System.Data.Common;

namespace App.DateFormatting
{
    internal sealed class TableKey : ICloneable
    {
        private TextBuffer partitionKey = new TextBuffer();
        private TextBuffer rowKey = new TextBuffer();
        private TextBuffer tableName = new TextBuffer();

        public TableKey()
        {
        }

        public string GetPartitionKey()
        {
            string value = partitionKey.c();
            return value;
        }

        public string GetRowKey()
        {
            string value = this.rowKey.c();
            return value;
        }

        public string GetTableName()
        {
            string value = tableName.c();
            return value;
        }

        public void SetPartitionKey(string value)
        {
            partitionKey.D(value);
        }

        public void SetRowKey(string value)
        {
            this.rowKey.D(value);
        }

        public void SetTableName(string value)
        {
            tableName.D(value);
        }

        /// <summary>
        /// Shallow copy: the clone keeps references to the same three TextBuffer objects rather
        /// than new ones.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
