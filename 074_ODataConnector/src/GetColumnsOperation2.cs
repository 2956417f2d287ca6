/*
 * Implements the action that lists column descriptors for one table. Execute reads the connection
 * id and table through context.TJ, sets up a ConnectionSession with Y, and picks one of two
 * listings depending on the listpseudocolumns and sysresults values. Any failure in that phase is
 * rewrapped into a single error, and the session's Hc is called on every path. Only after that are
 * the collected items written one by one to the context.
 */
using System;
using System.Data.Common;

namespace ODataConnector
{
    #region AdoGetTableColumns
    internal class GetColumnsOperation2 : IAction
    {
        internal static byte[] CachedBytes;

        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public void Execute(ActionContext context)
        {
            ConnectionSession session = new ConnectionSession();
            ItemList2<ConnectionInfo> columns = null;
            bool listPseudoColumns, systemResults;
            string connectionId, table;
            Exception error;
            ConnectionInfo column;
            bool flag;
            try
            {
                listPseudoColumns = false;
                systemResults = true;
                connectionId = context.TJ(ConnectionSession.bem);
                table = context.TJ("query:table");
                // A null connection id or table throws here. The catch below then rewraps the
                // error with the 'Unable to get table columns.' prefix.
                flag = !(connectionId == null);
                if (!flag)
                {
                    throw new Exception("Connection ID must be specified to get table columns.");
                }
                flag = !(table == null);
                if (!flag)
                {
                    throw new Exception("The table must be specified to get table columns.");
                }
                session.Y(connectionId);
                // HR is called only when Vm returns false, and before any listing is requested.
                flag = session.Vm();
                if (!flag)
                {
                    session.HR();
                }
                // When absent, listpseudocolumns defaults to false and sysresults to true, so with
                // neither value given the S listing runs.
                flag = context.TJ("listpseudocolumns") == null;
                if (!flag)
                {
                    listPseudoColumns = BooleanParser.q(context.TJ("listpseudocolumns"));
                }
                // The pseudo-column listing takes priority: when listpseudocolumns is true,
                // sysresults is never read.
                flag = !listPseudoColumns;
                if (!flag)
                {
                    columns = session.Ub(table);
                }
                else
                {
                    flag = context.TJ("sysresults") == null;
                    if (!flag)
                    {
                        systemResults = BooleanParser.q(context.TJ("sysresults"));
                    }
                    flag = !systemResults;
                    if (!flag)
                    {
                        columns = session.S(table, ListingOptions.ListingKind.lb, true, false);
                    }
                    else
                    {
                        // An explicit false for sysresults ends here. The ScriptException is
                        // caught by the handler below and rethrown through ExceptionFactory2.F
                        // like any other failure.
                        throw new ScriptException("getTableColumns", "The sysresults input is deprecated.");
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
                string operation = "adoGetTableColumns";
                string format = "Unable to get table columns. {0}";
                object[] args = new object[1];
                args[0] = ExceptionFormatter.r(error);
                // Every exception from the try block, including the null checks above, leaves as
                // the exception ExceptionFactory2.F returns. Its message includes the text
                // ExceptionFormatter.r gives for the original error.
                throw ExceptionFactory2.F(operation, format, args);
            }
            finally
            {
                // If Hc throws, its ScriptException replaces any exception already leaving the
                // catch above, so only the Hc error reaches the caller.
                try
                {
                    session.Hc();
                }
                catch (Exception closeError)
                {
                    error = closeError;
                    throw new ScriptException("adoGetTableColumns", error.Message);
                }
            }
            // Items are written only after Hc has run. A null list writes nothing.
            flag = columns == null;
            if (!flag)
            {
                Enumerator<ConnectionInfo> enumerator = columns.o();
                try
                {
                    bool hasNext = enumerator.MoveNext();
                    while (hasNext)
                    {
                        column = enumerator.Current;
                        // For each item, in list order, the item is passed to gM on the object TD
                        // returns, followed by one Tg call.
                        context.TD().gM(column);
                        context.Tg();
                        hasNext = enumerator.MoveNext();
                    }
                }
                finally
                {
                    // Disposes the enumerator only if it implements IDisposable, as foreach would,
                    // and does so even when writing an item throws.
                    IDisposable disposable = enumerator as IDisposable;
                    bool disposeNeeded = !(disposable == null);
                    if (disposeNeeded)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds no members, so it behaves the same as GetColumnsOperation2.
    /// </summary>
    internal class LegacyGetColumnsOperation : GetColumnsOperation2
    {
    }
    #endregion AdoGetTableColumns
}
