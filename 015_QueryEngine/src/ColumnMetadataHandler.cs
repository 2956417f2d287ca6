using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Base class for listing the columns of a table.
    /// </summary>
	internal abstract class ColumnMetadataHandler : EndpointBase, IStatementBuilder, IScriptRunner, IPagedFetch
    {
        /// <summary>
        /// Set to indicate whether the configuration indicates to request
        /// custom fields.
        /// </summary>
        protected internal bool IncludeCustomFields;

        /// <summary>
        /// Contains the columns to return.
        /// </summary>
        protected internal ItemList<SortField> Columns = new ItemList<SortField>();

        /// <summary>
        /// Called to prepare the request for the columns.
        /// </summary>
        public abstract void FetchPage();

        /// <summary>
        /// This is called each time a row is received.
        /// </summary>
        /// <param name="a">The current row.</param>
        public abstract void RunScript(IEntry a);

        public string GetStatement()
        {
            string text = null;
            return text;
        }

        /// <summary>
        /// This is the primary execution method.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            this.ConfigurePaging(a);
            ExecuteFetch();
        }

        /// <summary>
        /// Called to set up instance variables that the command will need.
        /// </summary>
        /// <param name="a">The <see cref="IDocumentNode"/> invoking this command.</param>
        public virtual void ConfigurePaging(IDocumentNode a)
        {
            base.Configure(a);

            IncludeCustomFields = StringHelper.ToBool(Session.GetProperty("IncludeCustomFields"), true);
            HttpMethod = "get";
            Path = "/";
        }

        /// <summary>
        /// Prepares the request, loads the extension columns, sends the request
        /// when custom fields are included and writes the rows.
        /// </summary>
        public virtual void ExecuteFetch()
        {
            this.FetchPage();
            LoadColumns();

            bool rp = !IncludeCustomFields;
            if (!rp)
            {
                this.Settings.SetUrl(Url);
                this.Settings.SetPath(Path);
                this.Settings.SetMethod(this.HttpMethod);

                bool result = SendRequest(Source, Options, this, this.Settings);
            }
            this.WriteSchemaRows();
        }


        /// <summary>
        /// Reads the columns of the table and adds those of type data or input.
        /// </summary>
        public virtual void LoadColumns()
        {
            ConnectionParams cb = CreateParameters();

            string XU = (string)cb.Get(TableName.ToLower());
            if (!StringHelper.IsNullOrEmpty(XU))
            {
                // Errors while reading the columns are ignored.
                try
                {
                    ExtensionColumnReader InfTable = new ExtensionColumnReader(Session, null);
                    System.Collections.Generic.IList<IEntry> DS = InfTable.ReadEntries(InfTable.Load(XU));

                    foreach (IEntry A in DS)
                    {
                        string typ = A.GetString("info:type");
                        if (typ != null && (TextUtil.EqualsIgnoreCase(typ, "data") || TextUtil.EqualsIgnoreCase(typ, "input")))
                        {
                            SortField cx = new SortField(A.GetString("info:name"), TableName, Session.GetSchemaName(), Session.GetCatalogName());
                            MapColumn(A, cx);
                            Columns.Add(cx);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Populates the column with the information of the row.
        /// </summary>
        public virtual SortField MapColumn(IEntry a, SortField c)
        {
            c.HeaderFlag = StringHelper.ToBool(a.GetString("info:iskey"), false);
            c.DataType = StringHelper.Coalesce(a.GetString("info:datatype"), "string");
            c.Tooltip = StringHelper.Coalesce(a.GetString("info:description"), "");
            c.GroupedFlag = StringHelper.ToBool(a.GetString("info:filterable"), false);
            c.Label = StringHelper.Coalesce(a.GetString("other:internalname"), "");
            c.Template = StringHelper.Coalesce(a.GetString("other:filtername"), "");
            c.Summary = StringHelper.Coalesce(a.GetString("other:aggregate"), "");
            c.Width = StringHelper.ToInt(a.GetString("info:columnsize"), -1);
            c.TotalFlag = StringHelper.ToBool(a.GetString("info:isreadonly"), false);
            c.SortFlag = StringHelper.ToBool(a.GetString("info:required"), false);
            c.Expression = StringHelper.Coalesce(a.GetString("info:references"), "");
            c.Value = StringHelper.Coalesce(a.GetString("info:values"), "");
            c.NullableFlag = StringHelper.IsMatch(a.GetString("info:type"), "input");

            //Copy other properties from the source to the target.
            foreach (string name in a.GetNames("other:*"))
            {
                c.SetAttribute(name, a.GetString(name));
            }

            return c;
        }

        /// <summary>
        /// Creates the parameters used to look up the table.
        /// </summary>
        /// <returns>The created parameters.</returns>
        public virtual ConnectionParams CreateParameters()
        {
            ConnectionParams cb = new ConnectionParams();

            return cb;
        }


        /// <summary>
        /// Writes a row for each column.
        /// </summary>
        public virtual void WriteSchemaRows()
        {
            using (ItemEnumerator<SortField> g = Columns.GetItemEnumerator())
            {
                while (g.MoveNext())
                {
                    SortField c = g.Current;

                    // Fill in missing names from the connection.
                    if (StringHelper.IsNullOrEmpty(c.GetCaption()))
                    {
                        c.SetCaption(TableName);
                    }

                    if (StringHelper.IsNullOrEmpty(c.GetTitle()))
                    {
                        c.SetTitle(Session.GetSchemaName());
                    }

                    if (StringHelper.IsNullOrEmpty(c.GetFormat()))
                    {
                        c.SetFormat(Session.GetCatalogName());
                    }

                    Output.SetField("TableName", c.GetCaption());
                    Output.SetField("BaseSchemaName", c.GetTitle());
                    Output.SetField("BaseCatalogName", c.GetFormat());
                    Output.SetField("IsKey", string.Concat(c.IsHeader()));
                    Output.SetField("IsReadOnly", string.Concat(c.IsLast()));
                    Output.SetField("IsRequired", string.Concat(c.IsDescending()));
                    Output.SetField("IsHidden", string.Concat(c.IsHidden()));
                    Output.SetField("ColumnName", c.GetFieldName());
                    Output.SetField("DataTypeName", c.GetDataType());
                    Output.SetField("IsPseudoColumn", string.Concat(c.IsNullable()));
                    Output.SetField("other:internalname", c.GetLabel());
                    Output.SetField("other:filterable", string.Concat(c.IsGrouped()));
                    Output.SetField("other:filtername", c.GetTemplate());
                    Output.SetField("other:aggregate", c.GetSummary());
                    Output.SetField("Description", c.GetTooltip());
                    Output.SetField("Values", c.GetValue());
                    Output.SetField("References", c.GetExpression());
                    if (c.GetWidth() > -1)
                    {
                        Output.SetField("ColumnSize", string.Concat(c.GetWidth()));
                    }

                    // Make the other attributes available as well.
                    IValueHolder ss = c.GetAttributes().GetKeys();
                    while (ss.MoveNext())
                    {
                        string key = (string)ss.GetCurrent();
                        Output.SetField(key, (string)c.GetAttributes().Get(key));
                    }
                    Output.AddRow();
                }
            }
        }

    }
}
