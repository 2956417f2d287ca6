/*
 * Tests a database connection for a request and always writes "true" or "false" to the context's
 * "result" value. With no connection string it uses the connection from GP.I(context). Otherwise
 * it builds one through GP.R, registers it with host.Q, and releases it through Te afterwards. A
 * failure is rethrown as MarketoException2 only when "failwitherror" converts to true. A failure
 * in Te is always rethrown, unless an exception is already propagating.
 */
using System;
using System.Data.Common;
using System.Web;

namespace CertificateHelpers
{
    internal class ConnectionTester
    {
        public static void TestConnection(Yn host, RequestContext context, string connectionString)
        {
            bool failWithError = false;
            string text = "false";
            eP connection = null;
            bool ownsConnection = false;
            Exception error = null;
            try
            {
                failWithError = ValueConverter.b(context.pJ("failwitherror"));
                // Only the branch that builds its own connection sets ownsConnection. This is what
                // limits the Te call in finally to that connection.
                bool flag3 = connectionString != null && connectionString.Length > 0;
                if (!flag3)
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
                // text becomes "true" only if VX returns without throwing.
                connection.VX();
                text = "true";
            }
            catch (Exception ex2)
            {
                bool flag3 = failWithError;
                if (flag3)
                {
                    throw new MarketoException2("testconnection", ex2.Message);
                }
            }
            finally
            {
                // This runs even when the catch rethrows, so "result" and "data:connection" are
                // always written.
                context.Sm("result", text);
                if (connection != null)
                {
                    context.pq().SetAttr("data:connection", connection.WV(false));
                }
                try
                {
                    // A connection obtained from the context is left as it is.
                    bool flag3 = ownsConnection && connection != null;
                    if (flag3)
                    {
                        connection.Te();
                    }
                }
                catch (Exception ex3)
                {
                    error = ex3;
                }
            }
            // The Te error is raised only after finally completes. If the catch already threw,
            // that exception propagates and this stored error is dropped.
            bool flag4 = error != null;
            if (flag4)
            {
                throw new MarketoException2("testconnection", error.Message);
            }
        }
    }
}
