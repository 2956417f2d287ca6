namespace DataProvider {
    /// <summary>
    /// Per-table snapshot from GetBinlogState; BinlogFiles and BinlogSizes are filled in the same
    /// row order.
    /// </summary>
    internal class BinlogState {
        public string Database;
        public string Table;
        public string CurrentFile;
        public string CurrentPosition;
        public RecordList2<string> BinlogFiles = new RecordList2<string>();
        public RecordList2<string> BinlogSizes = new RecordList2<string>();
    }
}
