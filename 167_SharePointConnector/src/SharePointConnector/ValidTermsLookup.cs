/*
 * Returns the valid taxonomy terms for one column of a list. Execute requires both list and
 * columnName on the request row. It sends a DescribeListOperation with itself as handler, so that
 * AddResponse fills Rows with the list's field descriptions. It then takes the term store, term
 * set and anchor ids from the first field whose name matches the column. When the store and set
 * ids are found, it sends OpI with the locale, and RemoveEntries writes each returned term as an
 * output row.
 */
using System;
using System.Collections.Generic;

namespace SharePointConnector
{
    /// <summary>
    /// Data Adpater that retrives the terms from specific Column of the list.
    /// </summary>
    internal class ValidTermsLookup : BulkOperationBase, ICommand, IResponseHandler
    {
        /// <summary>
        /// Performs the Execution of the method.
        /// </summary>
        /// <param name="stmt">The actual stmt Encapsulation.</param>
        public void Execute(IRequestContext stmt)
        {
            Initialize(stmt);

            string columnName = Row.vR("columnName");
            string listName = Row.vR("list");
            string localeId = Row.vR("localeId");

            if (ODataHelper.hY(listName) || ODataHelper.hY(columnName))
            {
                throw new jVw("07007", "SharePointException", ErrorFactory.E(
                        "Both a List and an ColumnName must be specified to return GetValidTerms.", new object[0]));
            }

            // Rows is cleared before each of the two requests so that the term results are not
            // mixed with the field descriptions.
            Rows.Clear();
            ((IQueryExecutor)stmt).Re(new DescribeListOperation(), Row, this);

            //Filtering
            string termstoreid = "";
            string termsetid = "";
            string termid = "";

            for (int i = 0; i < Rows.S(); i++)
            {
                ODataMessage row = (ODataMessage)Rows.p(i);

                // Names are compared case-insensitively and the first match ends the search. With
                // no match, nothing more is requested and no rows are written.
                if (row.k("name").ToLower().Equals(columnName.ToLower()))
                {
                    if (!ODataHelper.hY(row.k("termstoreid")))
                    {
                        termstoreid = row.k("termstoreid");
                    }
                    if (!ODataHelper.hY(row.k("termsetid")))
                    {
                        termsetid = row.k("termsetid");
                    }
                    if (!ODataHelper.hY(row.k("anchorid")))
                    {//anchor Id Is TermID
                        termid = row.k("anchorid");
                    }

                    break;
                }
            }
            // A field lacking either the store id or the set id produces no output.
            if (ODataHelper.hY(termstoreid) == false && ODataHelper.hY(termsetid) == false)
            {

                Row.bl("termstoreid", termstoreid);
                Row.bl("termsetid", termsetid);
                // termid is sent only when it contains neither 0000 nor 0-0; otherwise the request
                // goes without it.
                if (termid.IndexOf("0000") == -1 && termid.IndexOf("0-0") == -1)
                {
                    Row.bl("termid", termid);
                }

                Row.bl("lcid", localeId);

                Rows.Clear();
                ((IQueryExecutor)stmt).Re(new OpI(), Row, this);

                RemoveEntries();
            }
        }

        /// <summary>
        /// Writes the retrieved terms to the output.
        /// </summary>
        public void RemoveEntries()
        {
            for (int i = 0; i < Rows.S(); i++)
            {
                ODataMessage row = (ODataMessage)Rows.p(i);
                if (ODataHelper.hY(row.k("id")))
                {
                    continue;//Root element
                }

                ((IItemResult)Request.hR()).H().CU(row.n());
                Request.hs();
            }
        }

        /// <summary>
        /// No Special Update Processing.
        /// </summary>
        /// <returns>Empty String.</returns>
        public string GetOperationName() {

            return "";
        }

        /// <summary>
        /// Pushes the rows into the List
        /// </summary>
        /// <param name="row">The row.</param>
        public void AddResponse(PropertyBag row) {

            ODataMessage message = ((IItemResult)row).H();
            Rows.Add(message);
        }
    }
}
