using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Base class for listing the tables of a catalog.
    /// </summary>
	internal abstract class CatalogRequestHandler : EndpointBase, IStatementBuilder, IScriptRunner, IPagedFetch
    {
        /// <summary>
        /// Contains the tables to return.
        /// </summary>
        protected internal System.Collections.Generic.IList<ColumnInfo> Items = new ItemList<ColumnInfo>();

        /// <summary>
        /// This method must be implemented to prepare the request.
        /// </summary>
        public abstract void FetchPage();

        /// <summary>
        /// This is called each time a row is received.
        /// </summary>
        public abstract void RunScript(IEntry p0);

        /// <summary>
        /// Sends the request and writes a row for each table.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            this.ConfigurePaging(a);
            ExecuteFetch();
            WriteRows();
        }

        /// <summary>
        /// Sets up instance variables in relation to the passed command node.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void ConfigurePaging(IDocumentNode a)
        {
            base.Configure(a);

            HttpMethod = "get";
            base.Path = "/";
        }

        /// <summary>
        /// Prepares and sends the request.
        /// </summary>
        public virtual void ExecuteFetch()
        {
            this.FetchPage();
            this.Settings.SetUrl(Url);
            this.Settings.SetPath(Path);
            this.Settings.SetMethod(this.HttpMethod);

            bool result = SendRequest(Source, Options, this, this.Settings);
        }

        public string GetStatement()
        {
            string text = null;
            return text;
        }

        /// <summary>
        /// Writes a row for each table.
        /// </summary>
        public virtual void WriteRows()
        {
            using (System.Collections.Generic.IEnumerator<ColumnInfo> clone = Items.GetEnumerator())
            {
                while (clone.MoveNext())
                {
                    ColumnInfo th = clone.Current;

                    // Fill in missing names from the connection.
                    if (StringHelper.IsNullOrEmpty(th.GetCode()))
                    {
                        th.SetCode(Session.GetSchemaName());
                    }

                    if (StringHelper.IsNullOrEmpty(th.GetMessage()))
                    {
                        th.SetMessage(Session.GetCatalogName());
                    }

                    Output.SetField("BaseCatalogName", th.GetMessage());
                    Output.SetField("BaseSchemaName", th.GetCode());

                    Output.SetField("TableName", th.GetKey());
                    Output.SetField("Description", th.GetPath());
                    IValueHolder pr = th.GetExtras().GetKeys();
                    while (pr.MoveNext())
                    {
                        string key = (string)pr.GetCurrent();
                        Output.SetField(key, (string)th.GetExtras().Get(key));
                    }
                    Output.AddRow();
                }
            }
        }

    }
}
