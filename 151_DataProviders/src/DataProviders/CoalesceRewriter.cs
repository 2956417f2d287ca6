/*
 * Turns a COALESCE call with two or more arguments into a CASE call with the same alias. Every
 * argument but the last adds a pair: an IS NOT NULL test on that argument, followed by the
 * argument itself. The last argument is appended alone, so COALESCE(x, y, z) gives the list null,
 * x IS NOT NULL, x, y IS NOT NULL, y, z.
 */
namespace DataProviders
{
    internal sealed class CoalesceRewriter : IResolver
    {
        public SqlExpr Resolve(ExprNode a)
        {
            SqlExpr result;
            // Other names come back unchanged. For COALESCE the node is cast to FuncCall, which
            // relies on CanResolve having checked the type.
            if (!KeywordValidator.EqualsIgnoreCase("COALESCE", a.GetName()))
            {
                result = a;
            }
            else
            {
                ExprList<SqlExpr> items = new ExprList<SqlExpr>();
                items.Add(null);
                FuncCall call = (FuncCall)a;
                int index = 0;
                while (index < call.GetArgs().Size() - 1)
                {
                    SqlExpr argument = call.GetArgs().Get(index);
                    BinaryExpr check = new BinaryExpr(argument, ColumnKind.IsNot, new Literal(LiteralFactory.CreateNull()));
                    items.Add(check);
                    items.Add(argument);
                    index++;
                }
                items.Add(call.GetArgs().Get(call.GetArgs().Size() - 1));
                if (call.HasAlias())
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
                result = (KeywordValidator.EqualsIgnoreCase("COALESCE", call.GetName()) && call.GetArgs().Size() > 1);
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
