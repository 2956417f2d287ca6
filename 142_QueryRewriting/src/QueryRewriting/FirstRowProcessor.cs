/*
 * Applies table information to rows until one has been processed. Start looks up the table named
 * by "transform:tableName" through the request's connection. ProcessRow passes the row's Bk() map,
 * that information and "other:internalname" to DbTypeConverter.rr, then marks a row as written.
 * After that, NeedsMoreRows returns false.
 */
namespace QueryRewriting
{
    internal class FirstRowProcessor : RowProcessorBase
    {
        protected internal SettingValue tableInfo;
        protected internal string tableName;
        protected internal bool rowWritten = false;
        private bool continueAfterFirstRow = false;

        public FirstRowProcessor()
        {
        }

        public override void Start(ImportRequest request)
        {
            tableName = request.WG("transform:tableName");
            tableInfo = DbTypeConverter.S((IClusterContext) (ConnectionCore) request.Wl("connection"), tableName);
        }

        public override void ProcessRow(ImportRecord row)
        {
            DbTypeConverter.rr((ProviderEventArgs) (object) row.Bk(), tableInfo, "other:internalname");
            rowWritten = true;
        }

        public override bool NeedsMoreRows()
        {
            bool result;
            if (this.continueAfterFirstRow)
            {
                result = true;
            }
            else
            {
                // Stays true until one row has been processed, unless continueAfterFirstRow is
                // set.
                result = !rowWritten;
            }
            return result;
        }
    }
}
