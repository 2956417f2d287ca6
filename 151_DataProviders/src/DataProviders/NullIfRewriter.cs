/*
 * Turns a two-argument NULLIF(a, b) into a CASE call, keeping the alias when there is one. After
 * the leading null, the list holds a IS NULL AND b IS NULL, then NULL, then a IS NULL OR b IS
 * NULL, then a, then a <> b, then a, and finally NULL. Read as condition and result pairs like the
 * other CASE rewriters, a = 1 and b = 1 fails every test and gives the final NULL. With a = 1 and
 * b = 2, evaluation reaches a <> b and gives 1.
 */
namespace DataProviders
{
    internal sealed class NullIfRewriter : IResolver
    {
        public SqlExpr Resolve(ExprNode a)
        {
            SqlExpr result;
            if (!KeywordValidator.EqualsIgnoreCase("NULLIF", a.GetName()))
            {
                result = a;
            }
            else
            {
                FuncCall call = (FuncCall)a;
                ExprList<SqlExpr> items = new ExprList<SqlExpr>();
                items.Add(null);
                items.Add(new CaseExpr(new BinaryExpr(call.GetArgs().Get(0), ColumnKind.Is, new Literal(LiteralFactory.CreateNull())), LogicalOperator.And, new BinaryExpr(call.GetArgs().Get(1), ColumnKind.Is, new Literal(LiteralFactory.CreateNull()))));
                items.Add(new Literal(LiteralFactory.CreateNull()));
                items.Add(new CaseExpr(new BinaryExpr(call.GetArgs().Get(0), ColumnKind.Is, new Literal(LiteralFactory.CreateNull())), LogicalOperator.Or, new BinaryExpr(call.GetArgs().Get(1), ColumnKind.Is, new Literal(LiteralFactory.CreateNull()))));
                items.Add(call.GetArgs().Get(0));
                items.Add(new BinaryExpr(call.GetArgs().Get(0), ColumnKind.NotEqual, call.GetArgs().Get(1)));
                items.Add(call.GetArgs().Get(0));
                items.Add(new Literal(LiteralFactory.CreateNull()));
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
                // Requires exactly two arguments, since Resolve reads positions 0 and 1 without
                // checking the count.
                result = (KeywordValidator.EqualsIgnoreCase("NULLIF", call.GetName()) && 2 == call.GetArgs().Size());
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
