using System;

namespace QueryEngine
{
    /// <summary>
    /// Provides a base implementation for reading a table page by page.
    /// Descendants must prepare the request in <see cref="FetchPage"/>.
    /// </summary>
	internal abstract class PagedRequestHandler : EndpointBase, IStatementBuilder, IScriptRunner, IPagedFetch
    {
        /// <summary>
        /// Contains the token to pass to fetch the next page.
        /// </summary>
        protected internal string NextPageToken;

        /// <summary>
        /// Contains the paging state provider.
        /// </summary>
        protected internal IStringSetter PageProvider;

        /// <summary>
        /// Contains the page size to use.
        /// </summary>
        protected internal int PageSize;

        /// <summary>
        /// Contains the rows limit to use.
        /// </summary>
        protected internal int PageSizeLimit;

        /// <summary>
        /// Contains the offset query parameter.
        /// </summary>
        protected internal string CurrentPage;
        
        /// <summary>
        /// Contains the source of the incoming rows.
        /// </summary>
        protected internal ConnectionParams Cursor = null;

        /// <summary>
        /// Contains the results.
        /// </summary>
        protected internal ConnectionParams Results = new ConnectionParams();

        /// <summary>
        /// Contains the total number of rows that were received so far.
        /// </summary>
        protected internal int RowCount = 0;

        /// <summary>
        /// Contains a boolean indicating whether client-side paging is in use or not.
        /// </summary>
        protected internal bool UseClientPaging = false;

        /// <summary>
        /// Contains the first executing request flag.
        /// </summary>
        private bool firstRequest = true;

        /// <summary>
        /// Called to prepare the request for the current page.
        /// </summary>
        public abstract void FetchPage();

        /// <summary>
        /// This function is called to execute a query.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            this.ConfigurePaging(a);
            ExecuteFetch();
        }

        /// <summary>
        /// Sets up instance variables in relation to the passed command node.
        /// </summary>
        /// <param name="a">The <see cref="IDocumentNode"/> invoking this command.</param>
        public virtual void ConfigurePaging(IDocumentNode a)
        {
            Configure(a);

            Path = "/";
            base.HttpMethod = "get";

            this.NextPageToken = Options.GetString("rows@next");

            this.PageProvider = (IStringSetter)a.GetObject("PageProvider");
            PageSize = PageSizeLimit = StringHelper.ToInt(Options.GetString("PageSize"), 500);
            UseClientPaging = (StringHelper.ToBool(Options.GetString("UseClientSidePaging"), false) && this.UsesClientPaging());
        }

        /// <summary>
        /// Applies the paging settings and sends the request.
        /// </summary>
        public virtual void ExecuteFetch()
        {
            // Adds logic to handle client- or server-side paging.
            this.ApplyPaging();

            bool rp = !firstRequest; // Send the request unless paging is handled by the client.
            if (!rp)
            {
                SendRequest(Source, Options, this, this.Settings);
            }
        }

        /// <summary>
        /// Sets up client- or server-side paging and the request settings
        /// for each selected column.
        /// </summary>
        protected internal virtual void ApplyPaging()
        {
            int[] eq;
            int tw;
            ColumnDefinition ise;
            string freew, fer;
            IValueHolder b;
            QueryParameter ti;

            if (UseClientPaging)
            {
                if (StringHelper.IsNullOrEmpty(this.NextPageToken))
                {
                    ((DualPageProvider)this.PageProvider).SetPageSize(PageSizeLimit);
                    ((DualPageProvider)this.PageProvider).SetStartRow(StringHelper.ToInt(CurrentPage, 0));
                    this.PageProvider.SetText("foo");
                    firstRequest = false;
                    return;
                }
                else
                {
                    eq = new int[1];

                    CurrentPage = StringHelper.ToText(DualPageProvider.ParseClientPage(NextPageToken, eq));

                }
            }
            else
            {
                CurrentPage = StringHelper.Coalesce(NextPageToken, StringHelper.Coalesce(CurrentPage, "0"));
            }

            if (Paging != null)
            {
                Paging.SetPageSize(PageSize);
                Paging.SetOffset(CurrentPage);
                Paging.Apply();
            }

            this.FetchPage(); // Call the subclass to prepare the request.

            for (tw = 0; tw < SelectedColumns.GetCount(); tw++)
            {
                ise = SelectedColumns.GetAt(tw); // Get this column.

                if (!StringHelper.IsNullOrEmpty(ise.GetProperty("other:aggregate")))
                {
                    freew = (base.Path + ise.GetProperty("other:aggregate"));
                    Settings.SetColumnPath(ise.GetName(), freew);
                }

                fer = ise.GetProperty("other:delimitedxpath");
                if (!StringHelper.IsNullOrEmpty(fer))
                {
                    Settings.SetColumnXPath(ise.GetName(), fer);
                }

                // Allow subclasses to set additional properties for this column.
                ApplyField(ise);
            }

            if (Paging != null)
            {
                b = Paging.GetParameters().GetKeys();
                while (b.MoveNext())
                {
                    ti = Paging.GetParameters().GetParameter((string)b.GetCurrent());
                    if (ti.Column() != null && StringHelper.ToBool(ti.Column().GetProperty("other:mirror"), false))
                    {
                        Options.Set(ti.Column().GetName().ToLower(), ti.GetValue());
                    }
                }
            }

            Options.Set("usetransformsink", "true");
            Options.Set("transform:tableName", TableName);
            Settings.SetUrl(Url);
            Settings.SetPath(base.Path);
            Settings.SetMethod(base.HttpMethod);

        }

        /// <summary>
        /// This function is called for each selected column.
        /// Descendants use it to specify properties on the column.
        /// </summary>
        /// <param name="a">The current column.</param>
        public virtual void ApplyField(ColumnDefinition a)
        {
        }

        /// <summary>
        /// Allows the subclass to disable client-side paging.
        /// </summary>
        /// <returns>true to allow client-side paging.</returns>
        public virtual bool UsesClientPaging()
        {
            return true;
        }

        public virtual void Finish()
        { }
        public virtual void OnAdd(IEntry a)
        { }
        public virtual void BeforeAdd(IEntry a)
        { }

        /// <summary>
        /// Sent for result rows that are added.
        /// </summary>
        /// <param name="a">The incoming row.</param>
        public virtual void AddItem(IEntry a)
        {
            Output.AddRow();
        }

        /// <summary>
        /// Called when each incoming row is added.
        /// </summary>
        /// <param name="a">The row to add.</param>
        public virtual void RunScript(IEntry a)
        {
            RowCount++; // Increment directly upon entry.
            if (Cursor == null)
            {
                Cursor = (ConnectionParams)a.GetSource();
            }

            this.BeforeAdd(a);
            this.OnAdd(a);
            this.AddItem(a);
        }
        
        public string GetStatement()
        {
            string text = null;
            return text;
        }
    }
}
