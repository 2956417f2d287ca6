/*
 * Turns an IIF call with exactly three arguments into a CASE call. The list is a leading null
 * followed by the three arguments in order, so IIF(c, x, y) gives null, c, x, y. The alias is kept
 * only when the call has one.
 */
namespace DataProviders
{
    internal sealed class IifRewriter : IResolver
    {
        public SqlExpr Resolve(ExprNode a)
        {
            SqlExpr result;
            if (!KeywordValidator.EqualsIgnoreCase("IIF", a.GetName()))
            {
                result = a;
            }
            else
            {
                FuncCall call = (FuncCall)a;
                ExprList<SqlExpr> items = new ExprList<SqlExpr>();
                items.Add(null);
                // Reads positions 0 to 2 without checking the count, relying on CanResolve having
                // required exactly three arguments.
                items.Add(call.GetArgs().Get(0));
                items.Add(call.GetArgs().Get(1));
                items.Add(call.GetArgs().Get(2));
                if (a.HasAlias())
                {
                    result = new FuncCall("CASE", ((ExprNode)call).GetAlias(), items);
                }
                else
                {
                    result = new FuncCall("CASE", items);
                }
            }
            return result;
        }
        public bool CanResolve(ExprNode a)
        {
            bool result;
            if (a is FuncCall)
            {
                FuncCall call = (FuncCall)a;
                result = (KeywordValidator.EqualsIgnoreCase("IIF", call.GetName()) && 3 == call.GetArgs().Size());
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
