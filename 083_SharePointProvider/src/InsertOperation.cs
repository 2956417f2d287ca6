/*
 * Inserts one item into a SharePoint list, or runs a batch insert through the base class when the
 * query scope holds an INSERTSELECT statement. The single-item path maps the list's display name
 * to its internal name. It then walks all columns and adds the name, value and format keys to
 * Request for each writable column that has an input value, and runs the insert call. HandleRow
 * appends the rows returned by executed actions to Rows, and ProcessResponse reads them after a
 * batch.
 */
using System;

namespace SharePointProvider
{
    /// <summary>
    /// Processes the <code>Insert</code> operation on
    /// a <code>Connection</code>.
    /// </summary>
    class InsertOperation : SharePointOperation, ActivityBase, IMetadataProvider
    {
        public void Execute(ActivityContext context)
        {
            Initialize(context);
            String operation = "spsInsert";
            ILanguageService lservice = (ILanguageService)context.GetService("language.service");
            IRequestParams query = lservice.GetScope("_query");
            IRequestParams qGlobal = lservice.GetScope("_connection");
            // The id input is optional and is copied into Request as it was read.
            string id = context.GetValue("id");
            string listname = context.GetValue("table");

            // Only the list name is required; an insert that sets no column values still reaches
            // the insert call.
            if (listname == null)
            {
                throw ExceptionFactory.Create("Insert", "The list in which the item is to be inserted must be specified.");
            }

            bool isbatch = false;
            isbatch = this.ExecuteBatch(operation, this);
            if (!isbatch)
            {
                IRequestParams ji = context.CreateParams();
                ji.Set("connectionobject", (qGlobal.Get("connectionobject")));
                ji.Set("query:table", (listname));
                IRequestParams[] lists = ((ICommandHost)context).Query(new ListTableVisitor(), ji);

                string internallistname = null;

                // The first case-insensitive name match wins; without a match the internal list
                // name stays null.
                for (int jh = 0; jh < lists.Length; jh++)
                {
                    IRequestParams list = lists[jh];
                    if (list.Get("tablename").ToLower().Equals((listname.ToLower())))
                    {
                        internallistname = list.Get("internaltablename");
                        break;
                    }
                }

                this.Request.Set("id", id);
                this.Request.Set("list", internallistname);
                // Get all the columns.
                IRequestParams[] cols = ((ICommandHost)(context)).Query(new ColumnListQuery(), ji);
                for (int jh = 0; jh < cols.Length; jh++)
                {
                    // Some columns may be read only.
                    IRequestParams col = cols[jh];
                    string name = col.Get("ColumnName");
                    string mappedname = PlatformHelper.MapName(name);
                    // A column is sent only if it is not read-only and its input under the mapped
                    // name is present. The same '#'-suffixed name, value and format keys are set
                    // once for each qualifying column, so two writable columns with values give
                    // two such sets.
                    if (!BoolConverter.Parse(col.Get("IsReadOnly")) && context.GetValue(mappedname) != null)
                    {
                        this.Request.Set("name#", col.Get("internalcolumnname"));
                        this.Request.Set("value#", context.GetValue(mappedname));
                        this.Request.Set("format#", col.Get("systemdatatype"));
                    }
                }
                ((ICommandHost)context).Run(new InsertItemCall(), this.Request);
            } // If not batch.
            else
            {
                // After a batch, Rows holds the insert response, which is turned into the result
                // table.
                ProcessResponse(Rows);
            }// Else batch.
        }

        // Metadata operation overrides.
        public string GetDescription()
        {
            CamlBuilder x = new CamlBuilder();
            x.Append("<rsb:info                     desc='Insert an item in the SharePoint list.'>");
            x.Append("<input name='*'               desc='The columns to be updated.' />");
            x.Append("<output name='*'              desc='The Id and other results from the insert.' />");
            x.Append("</rsb:info>");
            return x.ToString();
        }

        public void HandleRow(IRequestParams c)
        {
            IRow row = ((IRowFactory)c).ToRow();
            Rows.Add(row);
        }//addColumnData
    }//InsertOperation
}//namespace SharePointProvider
