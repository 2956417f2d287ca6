/*
 * Collects parser output as rows: AddValue appends to a current row created on demand, and EndRow
 * moves that row into the list.
 */
namespace DataProvider
{
    internal sealed class CsvRowBuilder : IDisposalHook
    {
        private ResultList<TypeMappingList> rows;
        private TypeMappingList currentRow;

        public void AddValue(string a)
        {
            if (currentRow == null)
            {
                currentRow = new TypeMappingList();
            }
            currentRow.Add(a);
        }

        public void EndRow()
        {
            if (rows == null)
            {
                rows = new ResultList<TypeMappingList>();
            }
            // An EndRow with no AddValue before it adds a null row; GetRows stays null until the
            // first EndRow.
            rows.Add(currentRow);
            currentRow = null;
        }

        public ResultList<TypeMappingList> GetRows()
        {
            return rows;
        }
    }
}
