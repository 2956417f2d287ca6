/*
 * Captures, once at construction, the connection, query, state store, page provider and rows@next
 * value from a row source, so paging code reads them through the getters.
 */
namespace App.Buffers {
    /// <summary>
    /// Simple tuple of values for row@next operation
    /// </summary>
    internal class RequestContext {
        private IRowSource request;
        private IRequestContext connection;
        private IRequestTarget query;
        private Yni stateStore;
        private IPageProvider pageProvider;
        private string nextLink;

        public RequestContext(IRowSource source) {
            request = source;
            // Each cast throws InvalidCastException at construction if the object under that key
            // has a different type.
            connection = (IRequestContext)source.Hp("connection");
            query = (IRequestTarget)source.Hp("query");
            this.stateStore = (Yni)source.Hp("statestore");
            pageProvider = (IPageProvider)source.Hp("pageProvider");
            // An empty value here makes ResumeIterator stop when its iterator already exists.
            nextLink = source.Hu("rows@next");
        }

        public IRowSource GetRequest() {
            IRowSource result = request;
            return result;
        }

        public IRequestContext GetConnection() {
            IRequestContext result = connection;
            return result;
        }

        public IRequestTarget GetQuery() {
            IRequestTarget result = query;
            return result;
        }

        public string GetNextLink() {
            string result = nextLink;
            return result;
        }
    }
}
