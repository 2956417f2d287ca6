/*
 * Turns an IF call into a CASE call that carries the call's alias. Every argument is copied in
 * order after a leading null entry, so IF(c, x, y) gives null, c, x, y.
 */
using System;
namespace DataProviders
{
    internal sealed class IfRewriter : IResolver
    {
        public SqlExpr Resolve(ExprNode a)
        {
            FuncCall call = (FuncCall)a;
            ExprList<SqlExpr> items = new ExprList<SqlExpr>();
            items.Add(null);
            ExprEnumerator<SqlExpr> enumerator = call.GetArgs().CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SqlExpr argument = enumerator.Current;
                    items.Add(argument);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            FuncCall result = new FuncCall("CASE", ((ExprNode)call).GetAlias(), items);
            return result;
        }
        public bool CanResolve(ExprNode a)
        {
            // Only the node type and name are checked, not the argument count, so Resolve copies
            // whatever arguments the call has.
            bool result = a is FuncCall && KeywordValidator.EqualsIgnoreCase("IF", a.GetName());
            return result;
        }
    }
}
