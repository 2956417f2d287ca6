namespace QueryEngine
{
    /// <summary>
    /// Base class for listing tables.
    /// </summary>
	internal abstract class SchemaRequestHandler : EndpointBase, IStatementBuilder, IScriptRunner
    {
        /// <summary>
        /// Contains the catalog, schema, table, and description of each table.
        /// </summary>
        protected internal ItemList<ColumnInfo> Tables = new ItemList<ColumnInfo>();

        /// <summary>
        /// This method must be implemented to prepare the request.
        /// </summary>
        public abstract void Configure();

        /// <summary>
        /// This is called each time a row is received.
        /// </summary>
        /// <param name="a">The current row.</param>
        public abstract void RunScript(IEntry a);

        /// <summary>
        /// Entry-point for the table schema processing.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            Initialize(a);
            Execute2();
            WriteCatalogRows();
        }

        /// <summary>
        /// Sets up instance variables in relation to the passed command node.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void Initialize(IDocumentNode a)
        {
            base.Configure(a);

            HttpMethod = "get";
            Path = "/";
        }

        /// <summary>
        /// Prepares and sends the request.
        /// </summary>
        public virtual void Execute2()
        {
            Configure();
            this.Settings.SetUrl(Url);
            this.Settings.SetPath(Path);
            this.Settings.SetMethod(this.HttpMethod);

            bool result = SendRequest(Source, Options, this, this.Settings);
        }

        /// <summary>
        /// Writes a row for each table.
        /// </summary>
        public virtual void WriteCatalogRows()
        {
            using (ItemEnumerator<ColumnInfo> g = Tables.GetItemEnumerator())
            {
                while (g.MoveNext())
                {
                    ColumnInfo th = g.Current;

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

        /// <summary>
        /// Returns the statement text.
        /// </summary>
        /// <returns>null, always.</returns>
        public string GetStatement()
        {
            string text = null;
            return text;
        }

    }
}
