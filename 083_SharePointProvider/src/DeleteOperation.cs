/*
 * Deletes one SharePoint list item, or hands the whole delete to the base class's batch logic when
 * the query scope holds a DELETESELECT statement. Execute calls Initialize first, then tries
 * ExecuteBatch. If no batch ran, it looks up the internal list name from the display name, finds
 * the key column, reads the item id from the matching input and runs the delete action with
 * Request. In batch mode, executed actions deliver their result rows through HandleRow into Rows,
 * and ProcessResponse turns them into the result table.
 */
using System;

namespace SharePointProvider
{
    /// <summary>
    /// Process the <code>Delete</code> operation on
    /// a <code>Connection</code>.
    /// </summary>
    class DeleteOperation : SharePointOperation, ActivityBase, IMetadataProvider
    {
        public void Execute(ActivityContext context)
        {
            // Must run first: it sets Context and builds Request from the inputs, and ExecuteBatch
            // and the later Request.Set calls depend on both.
            Initialize(context);
            String operation = "spsDelete";
            ILanguageService lservice = (ILanguageService)context.GetService("language.service");
            IRequestParams query = lservice.GetScope("_query");
            IRequestParams constate = lservice.GetScope("_connection");
            String id = "";
            String listname = context.GetValue("table");

            if (id == null || listname == null)
            {
                throw ExceptionFactory.Create("Delete", "The list must be specified.");
            }

            bool isbatch = false;
            // Returns true only when the query scope holds a DELETESELECT; the batch has then
            // already been sent, and its response rows sit in Rows via HandleRow.
            isbatch = this.ExecuteBatch(operation, this);
            if (!isbatch)
            {
                IRequestParams g1 = context.CreateParams();
                g1.Set("connectionobject", (constate.Get("connectionobject")));
                g1.Set("query:table", (listname));
                // The lookup can return several lists, and the loop below takes the first name
                // that matches case-insensitively, so input 'tasks' matches 'Tasks'; with no match
                // internallistname stays null.
                IRequestParams[] lists = ((ICommandHost)context).Query(new ListTableVisitor(), g1);

                string internallistname = null;
                string templatetype = "";

                for (int i = 0; i < lists.Length; i++)
                {
                    IRequestParams list = lists[i];
                    if (list.Get("tablename").ToLower().Equals((listname.ToLower())))
                    {
                        internallistname = list.Get("internaltablename");
                        templatetype = list.Get("basetemplate");
                        break;
                    }
                }

                // Get all the columns.
                IRequestParams[] rows = ((ICommandHost)context).Query(new ColumnListQuery(), g1);
                for (int i = 0; i < rows.Length; i++)
                {
                    IRequestParams row = rows[i];
                    string name = row.Get("ColumnName");
                    string mappedname = PlatformHelper.MapName(name);
                    // Only the first column flagged iskey is used. Its value is read from the
                    // input under the mapped column name, and a missing value stops the delete
                    // with an error naming the column and the list.
                    if (PlatformHelper.ParseBool(row.Get("iskey"), false))
                    {
                        if (context.GetValue(mappedname) != null)
                        {
                            id = context.GetValue(mappedname);
                        }
                        else
                        {
                            throw ExceptionFactory.Create("SharePoint Exception",
                                    "Specify the {0} to delete data from {1}.", name, listname);
                        }
                        break;
                    }
                }

                this.Request.Set("itemid", id);
                // FileRef is passed on only when it is given, which is needed for items in
                // document libraries.
                if (!PlatformHelper.IsEmpty(context.GetValue("fileref")))
                {
                    this.Request.Set("fileref", (context.GetValue("fileref")));
                }
                this.Request.Set("list", internallistname);
                ((ICommandHost)context).Run(new DeleteListItemAction(), this.Request);
            } // If not batch.
            else
            {
                // Rows holds what the batch delete returned, and the SOAP response in its first
                // row is parsed into the result table.
                ProcessResponse(Rows);
            }
        }

        // Metadata operation overrides.
        public string GetDescription()
        {
            CamlBuilder x = new CamlBuilder();
            x.Append("<rsb:info                     desc='Deletes am item from the SharePoint list.'>");
            x.Append("<input name='Id'              desc='The Id of the list item to be deleted.' />");
            x.Append("<input name='FileRef'         desc='A reference to the file to delete if deleting items from a document library.' />");
            x.Append("<output name='*'              desc='The results from the delete operation.' />");
            x.Append("</rsb:info>");
            return x.ToString();
        }

        /// <summary>
        /// Callback through which executed actions deliver each result row; the row is converted
        /// and appended to the shared Rows list.
        /// </summary>
        public void HandleRow(IRequestParams c)
        {
            IRow row = ((IRowFactory)c).ToRow();
            Rows.Add(row);
        }//addColumnData
    }//DeleteOperation
}//namespace SharePointProvider
