/*
 * Runs a select query and writes its results into the context. Run reads the "query" text and the
 * Zg.r(context) parameters and passes them to Execute. Execute obtains or builds a connection as
 * the connection test does, picks Zg.V or Zg.K depending on "includepks", and hands the reader to
 * Zg.V for output. Any failure becomes a ServiceException tagged "select". In finally the reader
 * is closed and an owned connection is passed to tZ.
 */
using System;

namespace CalendarEvents
{
    class QueryExecutor
    {
        public static void Run(EO provider, ContactWriter context, String connectionString)
        {
            QueryExecutor.Execute(provider, context, connectionString, context.kJ("query"), Zg.r(context));
            return;
        }

        public static void Execute(EO provider, ContactWriter context, String connectionString, String query, ItemList<QueryParameter> parameters)
        {
            DataConnection connection;
            connection = null;
            ReaderBase reader;
            reader = null;
            Boolean ownsConnection;
            ownsConnection = false;
            Exception closeError;
            closeError = null;
            try
            {
                if (connectionString == null || connectionString.Length <= 0)
                {
                    connection = Zg.s(context);
                }
                else
                {
                    connection = Zg.u(connectionString);
                    provider.m(connection);
                    connection.tO();
                    ownsConnection = true;
                }
                Boolean includeKeys;
                // When includepks parses as true, a new ItemList2 goes to Zg.V with the query and
                // again to the output call; otherwise keys stays null for that call.
                includeKeys = ValueParser.ParseBool(context.kJ("includepks"));
                ItemList2 keys;
                keys = null;
                if (includeKeys)
                {
                    keys = new ItemList2();
                    reader = Zg.V(connection, query, parameters, 1, keys);
                }
                else
                {
                    reader = Zg.K(connection, query, parameters, 1);
                }
                Zg.V(reader, context, keys);
            }
            catch (Exception ex)
            {
                // Wraps every failure, keeping only the original message.
                throw new ServiceException("select", ex.Message);
            }
            finally
            {
                if (connection != null)
                {
                    context.kt().SetAttr("data:connection", connection.Nf(false));
                }
                try
                {
                    // The reader is closed before the connection; if both fail, closeError keeps
                    // the connection's exception because it is assigned last.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    closeError = ex;
                }
                try
                {
                    if (ownsConnection && connection != null)
                    {
                        connection.tZ();
                    }
                }
                catch (Exception ex)
                {
                    closeError = ex;
                }
            }
            // Reached only when the try block succeeded, since otherwise the select exception from
            // the catch is already propagating.
            if (closeError != null)
            {
                throw new ServiceException("select", closeError.Message);
            }
        }
    }
}
