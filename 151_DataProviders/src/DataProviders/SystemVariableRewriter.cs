/*
 * Turns a variable reference whose literal text starts with @@ into a SYSTEM_VARIABLE call. The
 * call has one string literal argument holding that text and keeps the alias when there is one, so
 * @@name becomes SYSTEM_VARIABLE('@@name').
 */
namespace DataProviders
{
    internal sealed class SystemVariableRewriter : IResolver
    {
        public SqlExpr Resolve(ExprNode a)
        {
            // The cast to Literal relies on CanResolve having checked the value with
            // ConditionUtil.W and read it as a Literal.
            Literal literal = (Literal)a.GetValue();
            ExprList<SqlExpr> items = new ExprList<SqlExpr>();
            items.Add(new Literal(LiteralType.String, literal.GetText()));
            SqlExpr result;
            if (a.HasAlias())
            {
                result = new FuncCall("SYSTEM_VARIABLE", a.GetAlias(), items);
            }
            else
            {
                result = new FuncCall("SYSTEM_VARIABLE", items);
            }
            return result;
        }
        public bool CanResolve(ExprNode a)
        {
            bool result;
            if (a is VariableRef)
            {
                VariableRef variable = (VariableRef)a;
                if (ConditionUtil.W(variable.GetValue()))
                {
                    Literal literal = (Literal)variable.GetValue();
                    string text = literal.GetText();
                    // The text is checked for null before StartsWith, which would throw on a null
                    // string.
                    if (text != null && text.StartsWith("@@"))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
