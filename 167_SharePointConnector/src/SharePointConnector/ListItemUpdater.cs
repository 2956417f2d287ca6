/*
 * Applies an UPDATE statement to a SharePoint list item. Execute initializes from the request,
 * requires a table name, and asks ProcessOperation whether the list-view path applies.
 * ValidateStatement runs on either path and leaves its message in the error field. On the item
 * path, the request row is filled with name#, value# and format# triples built from the list's
 * column definitions and the statement's SET values, plus the item id, and is sent as an
 * UpdateItemOperation. On the list-view path, the rows gathered by AddResponse go to
 * Capabilities.OO, and ThrowIfFailed is called afterwards.
 */
using System;
using System.Collections.Generic;

namespace SharePointConnector
{
    /// <summary>
    /// Provides SharePoint Data Updates.
    /// </summary>
    internal class ListItemUpdater : BulkOperationBase, ICommand, IResponseHandler
    {
        /// <summary>
        /// Performs the Update (INSERT,UPDATE,UPSERT etc.) SharePoint Operations.
        /// </summary>
        /// <param name="stmt">The stmt.</param>
        public void Execute(IRequestContext stmt)
        {
            Initialize(stmt);
            QueryDefinition conn = Query.p().XF();
            string operation = "spsUpdate";
            string newRecordId = "";

            string tablename = conn.x();
            // A statement without a list name stops here, before any request is made.
            if (tablename == null)
            {
                throw ErrorFactory.x("Update", "The list must be specified.", new object[0]);
            }

            bool listView = ProcessOperation(operation, this);

            // Validation runs after ProcessOperation, so a statement that is not a valid UPDATE is
            // rejected on the list-view path too.
            if (!ValidateStatement(Query.p()))
            {
                throw ErrorFactory.x("SharePointException", "The {0} query is invalid. Error: {1}", new object[] { Query.x(), error });
            }

            if(!listView){
                // The table name from the statement is replaced by the internal list name before
                // it goes into the request row.
                BatchRequest internalTablename = Capabilities.Tz(stmt, tablename, false);
                string table = internalTablename.jm("internaltablename");
                Row.bl("list", table);

                // Columns named in the included-columns list are always sent, with an empty value
                // when the statement sets no value for them.
                string includedColumns = ServerEditionResolver.a(Query.p()).ToLower();
                LookupTable<string> includedColumnList = ODataHelper.QB(StringUtil.y(includedColumns, ","));

                try
                {//Validate the datatype of the each field. Exception can be fired over here.

                    ColumnDefinition[] infm = Capabilities.n((IDataContext)Connection, conn.S(), conn.p(), conn.x());

                    Row.vs("name");
                    Row.vs("value");
                    Row.vs("format");

                    ColumnSet<ColumnInfo> exps = Query.p().Xb();

                    // Each column adds at most one name#/value#/format# triple, in the order of
                    // the column definitions. A column that is neither set nor included adds none.
                    foreach (ColumnDefinition ifm in infm)
                    {
                        string key = ifm.k();
                        if (!ifm.t())
                        {//Not an identity column
                            string val = Capabilities.sp(exps, key);

                            // The key is lower-cased before it is compared with the lower-cased
                            // included list, so Title in the schema matches title in the included
                            // columns.
                            if (val == null && includedColumnList.IndexOf(key.ToLower()) !=-1)
                            {
                                Row.bl("name#", ifm.jm("internalcolumnname"));
                                Row.bl("value#","");//null
                                Row.bl("format#", "" + ifm.C());
                                continue;

                            }

                            if (val != null)
                            {
                                Row.bl("name#", ifm.jm("internalcolumnname"));
                                Row.bl("value#", val);
                                Row.bl("format#", "" + ifm.C());
                            }

                        }
                        else
                        {

                            // On this branch, a column whose Z() holds, other than FileRef,
                            // supplies the item id from the request row under its key. Every other
                            // column on this branch is skipped.
                            if (ifm.Z() && !key.Equals("FileRef"))
                            {
                                if (Row.vR(key) != null)
                                {
                                    newRecordId = Row.vR(key);
                                }
                                else
                                {
                                    // This error is thrown inside the try block, so the catch
                                    // below wraps it again as a SharePoint Exception.
                                    throw ErrorFactory.x("Update", "Specify the {0} column  to update data in the {1} table.",
                                        new object[] { key, tablename });
                                }

                            }
                            continue;
                        }
                    }


                }
                catch (Exception e)
                {
                    throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(e), new object[0]);
                }

                // newRecordId stays empty when no column on the key branch supplied one, and the
                // empty string is then sent as itemid.
                Row.bl("itemid", newRecordId);//Add,Update
                ((IQueryExecutor)stmt).bT(new UpdateItemOperation(), Row);
            }
            else
            {
                Capabilities.OO(null, Connection.we(), rows);
                ThrowIfFailed();
            }

        }

        //Validation
        /// <summary>
        /// Validated the UPDATE Statement.
        /// </summary>
        /// <param name="stmt">The statement.</param>
        /// <returns>False if fails to valid. Error stored in a variable.</returns>
        private bool ValidateStatement(ODataStatement stmt)
        {

            // Reset first so that a message from an earlier validation is not reported after a
            // later one passes.
            error = null;
            if (stmt is UpdateStatement)
            {
                using (ColumnEnumerator<ColumnInfo> columns = stmt.Xb().p())
                {
                    // Stops at the first offending SET column. An UPDATE with no SET columns
                    // passes.
                    while (columns.MoveNext())
                    {
                        ColumnInfo pred = columns.Current;
                        if (pred is DocumentNode)
                        {
                            ExpressionNode valueExp = pred.Xi();
                            // A column with no value expression is accepted; only an expression
                            // that fails XN() is rejected.
                            if (valueExp != null && !valueExp.XN())
                            {
                                error = ResourceHelper.k(ErrorFactory.Y, "The value in set clause could not be evaluated.",new string[0]);
                                return false;
                            }
                        }
                        else
                        {
                            error = ResourceHelper.k(ErrorFactory.Y,"The column in set clause MUST be the general column.",new string[0]);
                            return false;
                        }
                    }
                }
            }
            else
            {
                error = ResourceHelper.k(ErrorFactory.Y, "The statement is not an UPDATE statement.",new string[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No Special Update Processing.
        /// </summary>
        /// <returns>Empty String.</returns>
        public string GetOperationName()
        {
            return "";
        }

        private string error = null;


        /// <summary>
        /// Pushes the Result Row into the List
        /// </summary>
        /// <param name="row">The row returned by the request.</param>
        public void AddResponse(PropertyBag row)
        {
            // Every response row is kept for the list-view path and is also handed to RecordError.
            rows.Add(row);

            RecordError(row);
        }

        private LookupTable<PropertyBag> rows = new LookupTable<PropertyBag>();


    }
}
