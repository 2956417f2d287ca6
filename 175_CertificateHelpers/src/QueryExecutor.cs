/*
 * Runs a query against either the request's connection or one built from a connection string. It
 * passes the resulting YG reader to GP.n together with the context, then closes the reader and
 * releases any connection it created. ExecuteQuery takes the query text from the "query" value and
 * the parameters from GP.x(context), then delegates. Failures in the query step or in the two
 * cleanup steps surface as MarketoException2 tagged "select".
 */
using System;

namespace CertificateHelpers
{
    internal class QueryExecutor
    {
        public static void ExecuteQuery(Yn host, RequestContext context, string connectionString)
        {
            // The query and parameter list are read from the context before any connection is
            // opened.
            QueryExecutor.ExecuteWithConnection(host, context, connectionString, context.pJ("query"), GP.x(context));
        }

        public static void ExecuteWithConnection(Yn host, RequestContext context, string connectionString, string query, ItemList<QueryParameter> parameters)
        {
            eP connection = null;
            YG reader = null;
            bool ownsConnection = false;
            Exception error = null;
            try
            {
                // An empty or null connection string means the context's existing connection
                // (GP.I) is used, and it is never passed to Te here.
                bool flag2 = connectionString == null || connectionString.Length <= 0;
                if (flag2)
                {
                    connection = GP.I(context);
                }
                else
                {
                    connection = GP.R(connectionString);
                    host.Q(connection);
                    connection.Tk();
                    ownsConnection = true;
                }
                // When "includepks" converts to true, a fresh MessageList is filled by GP.t and
                // handed on to GP.n. Otherwise GP.e is used and GP.n receives null.
                bool includePrimaryKeys = ValueConverter.b(context.pJ("includepks"));
                MessageList primaryKeys = null;
                bool flag4 = !includePrimaryKeys;
                if (flag4)
                {
                    reader = GP.e(connection, query, parameters, 1);
                }
                else
                {
                    primaryKeys = new MessageList();
                    reader = GP.t(connection, query, parameters, 1, primaryKeys);
                }
                GP.n(reader, context, primaryKeys);
            }
            catch (Exception ex2)
            {
                throw new MarketoException2("select", ex2.Message);
            }
            finally
            {
                // Written even on failure, so the context always records the connection's
                // WV(false) value when a connection was obtained.
                if (connection != null)
                {
                    context.pq().SetAttr("data:connection", connection.WV(false));
                }
                try
                {
                    // The reader is closed before the owned connection goes through Te. Each step
                    // has its own try, so a failure in one does not skip the other.
                    bool flag4 = reader != null;
                    if (flag4)
                    {
                        reader.Close();
                    }
                }
                catch (Exception ex3)
                {
                    error = ex3;
                }
                try
                {
                    bool flag4 = ownsConnection && connection != null;
                    if (flag4)
                    {
                        connection.Te();
                    }
                }
                catch (Exception ex4)
                {
                    // If both cleanup steps fail, this later error overwrites the reader's, and
                    // only the Te message is reported.
                    error = ex4;
                }
            }
            // Cleanup errors are raised only here, after both steps have run. When the main catch
            // already threw, that exception wins and these errors are not reported.
            bool hasError = error != null;
            if (hasError)
            {
                throw new MarketoException2("select", error.Message);
            }
        }
    }
}
