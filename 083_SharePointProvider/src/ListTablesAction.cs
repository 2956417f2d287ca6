/*
 * Lists the lists and libraries of a SharePoint site as tables. Execute clears Rows and runs
 * ListsOperation through the context's OV with this object. CollectTables then turns each
 * collected row into tablename, internaltablename, basetemplate and defaultviewurl values, the
 * same keys that ListColumnsAction2.Execute looks up when it resolves a table. AddTable converts
 * each incoming record with IRowFactory.m before adding it to Rows.
 */
namespace SharePointProvider
{
    internal class ListTablesAction : SharePointOperation, ActivityBase, IMetadataProvider
    {
        public void Execute(ActivityContext context)
        {
            Initialize(context);
            Rows.Clear();
            ((ICommandHost)context).OV(new ListsOperation(), this.Request, this);
            CollectTables();
        }

        public void CollectTables()
        {
            ColumnMap tableNameCounts = new ColumnMap();
            ILanguageService languageService = (ILanguageService)this.Context.sq("language.service");
            IRequestParams connection = languageService.qu("_connection");
            bool useSimpleNames = PlatformHelper.Mk(connection.Vi("usesimplenames"), false);
            for (int index = 0; index < Rows.w(); index++)
            {
                IRow list = (IRow)Rows.t(index);
                string tableName = "";
                // The display title goes through PlatformHelper.xJ or xm, depending on
                // usesimplenames, while internaltablename keeps the raw sps:title.
                if (useSimpleNames)
                {
                    tableName = PlatformHelper.xJ(list.K("sps:title"));
                }
                else
                {
                    tableName = PlatformHelper.xm(list.K("sps:title"));
                }

                // Repeated names are numbered within one call: two lists whose titles both give
                // Tasks appear as Tasks and Tasks2, and a third as Tasks3.
                if (tableNameCounts.ContainsKey(tableName))
                {
                    string key = tableName;
                    int count = (int)tableNameCounts.Vu(key);
                    count++;
                    tableName = tableName + count;
                    tableNameCounts.VA(key);
                    tableNameCounts.j(key, count);
                }
                else
                {
                    tableNameCounts.j(tableName, 1);
                }

                this.Context.LM("tablename", tableName);
                this.Context.LM("internaltablename", list.K("sps:title"));
                // Missing basetemplate and defaultviewurl values are written as empty strings
                // instead of null.
                if (list.K("sps:basetemplate") != null)
                {
                    this.Context.LM("basetemplate", list.K("sps:basetemplate"));
                }
                else
                {
                    this.Context.LM("basetemplate", "");
                }

                if (list.K("sps:defaultviewurl") != null)
                {
                    this.Context.LM("defaultviewurl", list.K("sps:defaultviewurl"));
                }
                else
                {
                    this.Context.LM("defaultviewurl", "");
                }

                this.Context.qi();
            }
        }

        public string GetTablesDescriptorXml()
        {
            CamlBuilder builder = new CamlBuilder();
            builder.Vu("<rsb:info                     desc='Executes a stored procedure.'>");
            builder.Vu("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Vu("<output name='tablename'           desc='Displayed table name.' />");
            builder.Vu("<output name='internaltablename'   desc='Internal table name.' />");
            builder.Vu("<output name='basetemplate'        desc='Base template for the table.' />");
            builder.Vu("<output name='defaultviewurl'      desc='A URL to the default view for the list or library.' />");
            builder.Vu("</rsb:info>");
            string descriptor = builder.ToString();
            return descriptor;
        }

        public void AddTable(IRequestParams record)
        {
            IRow row = ((IRowFactory)record).m();
            Rows.Add(row);
        }
    }
}
