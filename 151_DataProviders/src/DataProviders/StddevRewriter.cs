/*
 * Renames a STDDEV call to STDEV, keeping its alias and copying every argument in order after a
 * leading null entry. CanResolve checks only the node type and name, so calls with any number of
 * arguments are rewritten.
 */
using System;
namespace DataProviders
{
    internal sealed class StddevRewriter : IResolver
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
            // The alias is passed on as GetAlias returns it, without the HasAlias check that the
            // other rewriters make.
            FuncCall result = new FuncCall("STDEV", ((ExprNode)call).GetAlias(), items);
            return result;
        }
        public bool CanResolve(ExprNode a)
        {
            bool result = a is FuncCall && KeywordValidator.EqualsIgnoreCase("STDDEV", a.GetName());
            return result;
        }
    }
}
