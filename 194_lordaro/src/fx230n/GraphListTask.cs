/*
 * Wraps one request task as a document source for a JsonDocumentReader, which receives this object
 * and the scope's connection. Process reads the documents and throws the last recorded error if
 * there was any; GetDocument then returns the parsed rows. Fetch runs the request in a single
 * pass, or through the page source when one was given.
 */
namespace fx230n
{
    internal class GraphListTask : IDocumentSource
    {
        protected internal readonly RequestTask Request;
        protected internal readonly DataMap Node;
        protected internal readonly IExecutionScope Scope;
        protected internal readonly PageSource pageProvider;
        protected internal readonly JsonDocumentReader Document;

        /// <summary>
        /// Without a page source, Fetch runs the request once instead of paging it.
        /// </summary>
        public GraphListTask(IExecutionScope scope, DataMap node, RequestTask request) : this(scope, node, request, null)
        {
        }

        public GraphListTask(IExecutionScope scope, DataMap node, RequestTask request, PageSource pageprovider)
        {
            this.Request = request;
            this.Scope = scope;
            this.Node = node;
            this.pageProvider = pageprovider;
            Connection connection = (Connection)scope.Get("connection");
            this.Document = new JsonDocumentReader(connection, this);
        }

        public virtual void Process()
        {
            Document.Read();
            if (Document.GetErrors().Size() > 0)
            {
                // When several errors were recorded, only the last one is thrown.
                throw Document.GetErrors().Get(Document.GetErrors().Size() - 1);
            }
        }

        public virtual RecordList<DataMap> GetDocument()
        {
            return Document.GetDocuments();
        }

        public virtual void Fetch()
        {
            if (pageProvider == null)
            {
                this.Scope.Run((IScopedTask)Request, Node);
            }
            else
            {
                this.Scope.RunPaged((IScopedTask)Request, Node, pageProvider);
            }
        }

        public virtual RecordList<DataMap> Produce()
        {
            // Produces nothing itself; rows come from the reader through GetDocument.
            return null;
        }
    }
}
