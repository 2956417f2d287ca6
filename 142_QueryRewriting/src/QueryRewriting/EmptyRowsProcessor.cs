/*
 * Holds back rows that have no columns unless "showemptyrows" is set. ObserveRow records whether
 * the current row has zero columns. NeedsMoreRows and EndsPipeline both return true only for such
 * a row while empty rows are hidden. ProcessRow does nothing.
 */
namespace QueryRewriting
{
    internal class EmptyRowsProcessor : RowProcessorBase
    {
        protected internal bool rowsEmpty;
        protected internal bool showEmptyRows;

        /// <summary>
        /// Passes true for both producesOutput and endsPipeline, though EndsPipeline is overridden
        /// below.
        /// </summary>
        public EmptyRowsProcessor() : base(true, true)
        {
        }

        public override void Start(ImportRequest request)
        {
            showEmptyRows = ImportHelpers.CN(request.WG("showemptyrows"), false);
        }

        public override void ObserveRow(ImportRecord row)
        {
            // Set again for every row, so the flag describes only the row observed last.
            rowsEmpty = row.Bx().Length == 0;
        }

        public override void ProcessRow(ImportRecord row)
        {
        }

        public override bool NeedsMoreRows()
        {
            bool result = rowsEmpty && !showEmptyRows;
            return result;
        }

        public override bool EndsPipeline()
        {
            bool result = NeedsMoreRows();
            return result;
        }
    }
}
