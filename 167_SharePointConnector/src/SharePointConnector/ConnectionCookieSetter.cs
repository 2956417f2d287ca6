/*
 * Fetches a cookie for a SharePoint connection and keeps its value and expiry in two public
 * fields. ApplyConnectionCookie takes the connection from the request context and issues a
 * GetCookieOperation, passing itself as the response handler. It then reads the first row that
 * AddResponse stored in index, and clears index afterwards.
 */
using System;

namespace SharePointConnector
{
    /// <summary>
    /// Procides SharePoint Database Connection.
    /// </summary>
    internal class ConnectionCookieSetter : BulkOperationBase, IResponseHandler
    {
        public string cookieValue;
        public string cookieExpires;

        private ItemList index = new ItemList();

        /// <summary>
        /// Executes the Connection Operation.
        /// </summary>
        /// <param name="speSchemaConn">The SharePoint Service Communication Link.</param>
        /// <param name="stmt">The request values.</param>
        public void ApplyConnectionCookie(IRequestContext speSchemaConn, PropertyBag stmt)
        {
            Connection = (ClientConnection)speSchemaConn.Yl("connection");
            ((IQueryExecutor)speSchemaConn).Re(new GetCookieOperation(), stmt, this);

            try
            {
                if (index.S() > 0)
                {
                    ODataMessage row = (ODataMessage)index.p(0);
                    if (row.B("cookie") > 0)
                    {
                        cookieValue = row.k("cookie");
                    }
                    if (row.B("expires") > 0)
                    {
                        cookieExpires = row.k("expires");
                    }
                    else
                    {
                        //gives a default expiration.
                        string expiration = (long)((DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalMinutes) + "";
                        // The fallback is the number of whole minutes from the Unix epoch to one
                        // day after now in UTC, so it is 1440 more than the same count taken for
                        // the current moment.
                        cookieExpires = expiration;
                    }
                }

            }
            catch (Exception)
            {
                // Any exception while reading the row, including a failed cast to ODataMessage, is
                // replaced by this error with a fixed message.
                throw ErrorFactory.x("SharePoint Exception", "Connection set property failed.", new object[0]);
            }

            // Clearing stops rows from one call being read as the first row on the next call.
            index.Clear();
        }

        /// <summary>
        /// Push the Rows.
        /// </summary>
        /// <param name="row">The row.</param>
        public void AddResponse(PropertyBag row)
        {
            ODataMessage cookieRow = ((IItemResult)row).H();
            index.Add(cookieRow);
        }
    }
}
