/*
 * Gives the query and statement actions a base class with a Prepare hook that does nothing unless
 * a subclass overrides it.
 */
using System.Data.Common;

namespace ODataConnector
{
    #region AdoNonQueryOpSystemExecStmt
    internal class OperationBase
    {
        public virtual void Prepare(ConnectionSession session)
        {
        }
    }
    #endregion AdoNonQueryOpSystemExecStmt
}
