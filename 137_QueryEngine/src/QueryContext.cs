/*
 * Reads the connection, query, state store, page provider and "rows@next" link from a document
 * editor once, in the constructor, and then serves them through getters. The casts happen in the
 * constructor, so an entry of the wrong type fails there. HasNextRows is true when StringUtil.wF
 * reports the link as non-empty.
 */
namespace QueryEngine {
    internal class QueryContext {
        private IDocumentEditor executionContext;
        private DataConnection connection;
        private CommandParameter query;
        private IFileCache stateStore;
        private IPageIterator pageProvider;
        private string nextRowsLink;
        public QueryContext(IDocumentEditor editor) {
            executionContext = editor;
            connection = (DataConnection)editor.Gi("connection");
            query = (CommandParameter)editor.Gi("query");
            stateStore = (IFileCache)editor.Gi("statestore");
            pageProvider = (IPageIterator)editor.Gi("pageProvider");
            nextRowsLink = editor.vN("rows@next");
        }
        public IDocumentEditor GetExecutionContext() {
            return executionContext;
        }
        public DataConnection GetConnection() {
            return connection;
        }
        public CommandParameter GetQuery() {
            return query;
        }
        public IPageIterator GetPageProvider() {
            return pageProvider;
        }
        public string GetNextRowsLink() {
            return nextRowsLink;
        }
        public bool HasNextRows() {
            return !StringUtil.wF(nextRowsLink);
        }
    }
}
