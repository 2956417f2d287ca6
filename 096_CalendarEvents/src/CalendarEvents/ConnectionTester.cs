/*
 * Tests a data connection and writes "true" or "false" to the context's "result" attribute. With
 * no connection string it uses Zg.s(context). Otherwise it builds its own connection from the
 * string, passes it to provider.m, calls tO on it and marks it owned, so that tZ is called on it
 * in finally.
 */
using System;

namespace CalendarEvents
{
    class ConnectionTester
    {
        public static void TestConnection(EO provider, ContactWriter context, String connectionString)
        {
            String success;
            DataConnection connection;
            connection = null;
            Boolean ownsConnection;
            ownsConnection = false;
            Exception closeError;
            closeError = null;
            Boolean failWithError;
            failWithError = false;
            success = "false";
            try
            {
                // Read inside the try, so a failure here also reports "false"; errors are
                // swallowed unless failwitherror parses as true.
                failWithError = ValueParser.ParseBool(context.kJ("failwitherror"));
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
                connection.aZ();
                // success becomes "true" only when aZ returns without throwing.
                success = "true";
            }
            catch (Exception ex)
            {
                if (failWithError)
                {
                    throw new ServiceException("testconnection", ex.Message);
                }
            }
            finally
            {
                // Runs in finally, so the result is written whether the test succeeded, failed
                // quietly or rethrew.
                context.tD("result", success);
                if (connection != null)
                {
                    context.kt().SetAttr("data:connection", connection.Nf(false));
                }
                try
                {
                    // Only a connection created here is passed to tZ; one from Zg.s(context) is
                    // not.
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
            // A tZ failure is raised after finally, and only when no earlier exception is already
            // propagating.
            if (closeError != null)
            {
                throw new ServiceException("testconnection", closeError.Message);
            }
        }
    }
}
