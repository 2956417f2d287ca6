using System;
using System.Collections.Generic;

namespace SharePointConnector
{
    /// <summary>
    /// Executes the list view operations.
    /// </summary>
    internal class ListViewOperation : BulkOperationBase, ICommand
    {
        //Operation adapters used to map the operation to the DataAdapter
        /// <summary>
        /// Factory method to return the specific tableData<br />
        /// DataAdapter for the operation called
        /// </summary>
        public static ICommand CreateOperation(string operation)
        {
            // Maps the operation name to its handler; an unknown name throws rather than returning
            // null.
            ICommand dataAdapter = null;
            if (operation.Equals("spsListViews"))
            {
                dataAdapter = new OjC();
            }
            else if (operation.Equals("spsAddView"))
            {
                dataAdapter = new OSn();
            }
            else if (operation.Equals("spsUpdateView"))
            {
                dataAdapter = new Ojb();
            }
            else if (operation.Equals("spsDeleteView"))
            {
                dataAdapter = new OpS();
            }
            else
            {
                throw new FeedState("operation", "The operation [" + operation + "] has not been mapped.");
            }
            return dataAdapter;
        }

        /// <summary>
        /// Performs the Execution by the Operation to the concerned methods.
        /// </summary>
        /// <param name="stmt">The stmt.</param>
        public void Execute(IRequestContext stmt)
        {
            Initialize(stmt);//Add Connection to the bucket

            if (ODataHelper.hY(stmt.YY("operationname")))
            {
                throw ErrorFactory.x("SharePointException", "The input, '{0}' must be specified.",
                    new object[] { "operationname" });
            }
            string operationName = stmt.YY("operationname");

            Row.bl("nextpage", Row.vR("rows@next"));
            SetViewColumns(Query.p().M(), Row);
            // Runs after SetViewColumns, so an "id" of the form list|view overrides any list or
            // viewid copied from the statement.
            ParseViewId(Row);

            //Executte the respective function.
            Rows.Clear();
            ((IQueryExecutor)stmt).bT(CreateOperation(operationName), Row);

            if (Query != null && Query.d() != null && Query.d().x() != null && Query.d().x().XN())
            {
                limit = Query.d().C();
            }
        }

        /// <summary>
        /// Identifies the Table (List) and User Defined View. These information are updated into the request.
        /// </summary>
        /// <param name="request">The SharePoint Service Request Encapsulation.</param>
        private void ParseViewId(PropertyBag request)
        {

            if (!ODataHelper.hY(request.vR("id")))
            {

                string[] ids = ODataHelper.Lh(request.vR("id"), "|");
                // The id must split into exactly two parts on "|"; anything else is rejected as
                // invalid.
                if (!(ids.Length == 2))
                {
                    throw ErrorFactory.x("SharePoint Exception", "Invalid Id.", new object[0]);
                }
                request.bl("list", ids[0]);
                request.bl("viewid", ids[1]);
            }
        }

        /// <summary>
        /// Perform the ViewData Updates
        /// </summary>
        /// <param name="internalTableName">The internal name of the List.</param>
        /// <param name="request">The SharePoint Service Request Encapsulation.</param>
        private void SetViewColumns(string internalTableName, PropertyBag request)
        {

            ColumnDefinition[] columns = Capabilities.n((IDataContext)Connection, null, null, internalTableName);

            ColumnSet<ColumnInfo> exps = Query.p().Xb();

            //Verification
            if (Query.r() == StatementKind.Update)
            {
                // An UPDATE on the views table may set only the single column Fields.
                if (!(exps.x() == 1 && ODataHelper.Ko(exps.G(0).H(), "fields")))
                {
                    throw ErrorFactory.x("", "Only [Fields] column can be updated for Views table.", new object[0]);
                }

            }


            foreach (ColumnDefinition column in columns)
            {

                string columnName = column.k();
                string value = Capabilities.sp(exps, columnName);

                // Only columns with a non-empty value in the statement are copied into the
                // request.
                if (!ODataHelper.hY(value))
                {
                    request.bl(columnName, value);
                }

            }

        }

        /// <summary>
        /// Returns a special information about the SharePoint Processing.
        /// </summary>
        /// <returns>Empty String.</returns>
        public string GetOperationName()
        {
            string specialProcessing = "";

            return specialProcessing;
        }

        private int limit = -1;

    }
}
