/*
 * Runs a paged GET request. SetStatement configures the endpoint with the root path and the get
 * method, reads the next-page token from the rows@next request property and the page provider from
 * the document. ExecuteFetch then lets the subclass build the page request in FetchPage before the
 * request is sent. Each returned row goes through RunScript, which counts it and calls the read,
 * loaded and end hooks in that order; only the end hook does work here, closing the row in the
 * document.
 */
using System.Windows.Forms;


namespace QueryEngine
{
    internal abstract class PagedOperation : EndpointBase, IStatementBuilder, IPagedOperation, IScriptRunner
    {
        protected internal int RecordCount = 0;
        protected internal string NextToken;
        protected internal IStringSetter Pager;

        public virtual void SetStatement(IDocumentNode node)
        {
            this.ConfigurePaging(node);
            ExecuteFetch();
        }

        public virtual void ConfigurePaging(IDocumentNode node)
        {
            Configure(node);

            ResourcePath = "/";
            this.HttpMethod = "get";

            NextToken = RequestProperties.Get("rows@next");
            // A PageProvider object of another type makes this cast throw, and a null object
            // leaves Pager null.
            this.Pager = (IStringSetter)Document.GetObject("PageProvider");
        }

        public virtual void ExecuteFetch()
        {
            this.FetchPage();

            base.WebRequest.SetUrl(base.Url);
            base.WebRequest.SetPath(ResourcePath);
            base.WebRequest.SetMethod(this.HttpMethod);
            Send(RequestConnector, RequestProperties, this, base.WebRequest);
        }

        #region IReadXRow Members
        public string GetStatement()
        {
            string functionReturnValue = null;

            return functionReturnValue;
        }

        public virtual void RunScript(IEntry row)
        {
            this.RecordCount += 1;
            this.OnRecordRead(row);
            this.OnRecordLoaded(row);
            this.OnRecordEnd(row);
        }

        public virtual void OnRecordLoaded(IEntry row)
        {
        }

        public virtual void OnRecordRead(IEntry row)
        {
        }

        public virtual void OnRecordEnd(IEntry row)
        {
            Document.EndRow();
        }
        #endregion

        public abstract void FetchPage();

        protected PagedOperation()
        {
        }
    }
}
