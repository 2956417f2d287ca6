/*
 * Implements the action that lists table descriptors. Execute sets up a ConnectionSession from the
 * value keyed by ConnectionSession.bem, reads the sysresults, includinghidden and tablename
 * values, and asks session.a for a list in TableListingMode.HL. It follows the same pattern as the
 * column listing: failures are rewrapped, Hc runs on every path, and items are written to the
 * context afterwards.
 */
using System;
using System.Data.Common;

namespace ODataConnector
{
    #region AdoGetTables
    internal class GetTablesOperation : IAction
    {
        public string GetDescription()
        {
            // The connection input's name is spliced in from ConnectionSession.bem, so the markup
            // stays in step with the key Execute reads.
            string description = "<rsb:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix='ado' name='http://www.adoops.example/ns?AdoOps/'/><input name='" + ConnectionSession.bem + "' desc='The connection string used to initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></rsb:info>";
            return description;
        }

        public void Execute(ActionContext context)
        {
            ConnectionSession session = new ConnectionSession();
            ItemList2<ConnectionInfo> tables = null;
            bool systemResults, includeHidden;
            Exception error;
            ConnectionInfo tableInfo;
            bool flag;
            try
            {
                session.Y(context.TJ(ConnectionSession.bem));
                flag = session.Vm();
                if (!flag)
                {
                    session.HR();
                }
                // Unlike the column listing, these values are parsed without a null check, so
                // BooleanParser.q receives whatever TJ returns.
                systemResults = BooleanParser.q(context.TJ("sysresults"));
                includeHidden = BooleanParser.q(context.TJ("includinghidden"));
                tables = session.a(TableListingMode.HL, context.TJ("tablename"), systemResults, includeHidden);
            }
            catch (Exception ex)
            {
                error = ex;
                string operation = "adoGetTables";
                string format = "Unable to get table metadata. Error: {0}";
                object[] args = new object[1];
                args[0] = ExceptionFormatter.V(error);
                // Uses ExceptionFormatter.V, not r as in the column listing, to format the cause
                // placed in the 'Unable to get table metadata' message.
                throw ExceptionFactory2.F(operation, format, args);
            }
            finally
            {
                try
                {
                    // A failure from Hc throws a new ScriptException, which replaces any exception
                    // already leaving the catch.
                    session.Hc();
                }
                catch (Exception closeError)
                {
                    error = closeError;
                    throw new ScriptException("adoGetTables", error.Message);
                }
            }
            // The list is null here only if session.a returned null, and in that case nothing is
            // written.
            flag = tables == null;
            if (!flag)
            {
                Enumerator<ConnectionInfo> enumerator = tables.o();
                try
                {
                    bool hasNext = enumerator.MoveNext();
                    while (hasNext)
                    {
                        tableInfo = enumerator.Current;
                        // Each descriptor is passed to gM on the object TD returns, followed by
                        // one Tg call, in list order.
                        context.TD().gM(tableInfo);
                        context.Tg();
                        hasNext = enumerator.MoveNext();
                    }
                }
                finally
                {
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
    /// Adds no members, so it behaves the same as GetTablesOperation.
    /// </summary>
    internal class LegacyGetTablesOperation : GetTablesOperation
    {
    }
    #endregion AdoGetTables
}
