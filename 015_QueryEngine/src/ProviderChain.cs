/*
 * Runs several requests as one result stream, keeping a pager for only one request at a time.
 * IsOpen moves to a pager for the next request once the current one is exhausted. GetRows keeps
 * pulling until it gets a non-empty batch or runs out of requests, and the other members forward
 * to the current pager.
 */
namespace QueryEngine {
    internal sealed class ProviderChain : IDataSetSource, IStringSetter {
        private int index;
        private DbCommandRequest[] requests;
        private IDataSetSource current;
        private OperationBase operation;
        private ParameterList parameters;
        private int startIndex;
        private int count;
        private string text;
        private ConnectionParams options;

        public ProviderChain(OperationBase a, DbCommandRequest[] d, ParameterList e, int g, int i, string j, ConnectionParams m) {
            this.index = 0;
            text = j;
            requests = d;
            operation = a;
            startIndex = g;
            count = i;
            options = m;
            parameters = e;
            // The first pager is built here, so requests must hold at least one element.
            current = operation.CreatePager(requests[index], parameters, startIndex, count, text, options);
        }

        public Off<IEntry> GetRows() {
            Off<IEntry> a;

            try {
                a = current.GetRows();
            } catch (ResourceNotFoundException) {

                // The exception is rethrown unless HasOption returns true for ThrowsKeyNotFound;
                // in that case the chain moves to the next request or returns an empty batch.
                if (!operation.connection.HasOption("ThrowsKeyNotFound", false))
                    throw;

                if (IsOpen())
                    a = GetRows();
                else
                    a = new Off<IEntry>();
            }

            // Empty or null batches are skipped: if request 0 yields nothing, IsOpen switches to
            // request 1 and its rows are returned.
            while ((a == null || a.S() == 0) && IsOpen()) {
                a = current.GetRows();
            }

            return a;
        }

        public string GetSourceName() {
            string a = current.GetSourceName();
            return a;
        }

        public Off<IEntry> GetRowsCopy() {
            Off<IEntry> a = current.GetRowsCopy();
            return a;
        }

        public ColumnSet GetCursor() {
            ColumnSet a = current.GetCursor();
            return a;
        }

        public bool IsOpen() {
            DbCommandRequest a;

            if (current.IsOpen()) {
                return true;
            } else if (index + 1 >= requests.Length) {
                return false;
            } else {
                index++;
                a = requests[index];
                current = operation.CreatePager(a, parameters, startIndex, count, text, options);
                return true;
            }
        }

        public void Open() {
            current.Open();
        }

        public void SetText(string a) {
            if (current is PageProviderBase)
                ((PageProviderBase)current).SetText(a);
            else if (current is DualPageProvider)
                ((DualPageProvider)current).SetText(a);
        }

    }
}
