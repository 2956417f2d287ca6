namespace DataProviderSettings
{
    /// <summary>
    /// Collects parser callbacks into rows: fields accumulate until EndRecord closes the row.
    /// </summary>
    internal sealed class CsvRecordBuilder : ICsvHandler {
        private IndexedStringList<RowValues> mData;
        private RowValues mRow;

        /// <summary>
        /// Notifies this handler of the data value for the current column.
        /// </summary>
        public void AddField(string columnValue) {
            if (mRow == null) {
                mRow = new RowValues();
            }
            mRow.Add(columnValue);
        }

        /// <summary>
        /// Notifies this handler that the current row ends.
        /// </summary>
        public void EndRecord() {
            // The list is made on the first record, so GetRows returns null when no record ended.
            if (mData == null) {
                mData = new IndexedStringList<RowValues>();
            }
            // A record that got no fields adds a null row.
            mData.Add(mRow);
            mRow = null;
        }

        public IndexedStringList<RowValues> GetRows() {
            IndexedStringList<RowValues> data = mData;
            return data;
        }        
    }

    /// <summary>
    /// Always yields no names, whatever is asked.
    /// </summary>
    internal class EmptyNameResolver : IPartSplitter
    {
        public string[] GetNames(string catalog, string schema, string table)
        {
            string[] nativeCommands = new string[0];
            return nativeCommands;
        }
    }  
}
