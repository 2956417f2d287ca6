/*
 * Rewrites a column alias whose operand is a variable whose name starts with "@@" into a
 * SYSTEM_VARIABLE call. CanResolve picks out such nodes and Resolve builds the replacement, so
 * Resolve expects a node that CanResolve has accepted.
 */
namespace QueryRewriting
{
    /// <summary>An identifier written in the @@ form is converted to a SYSTEM_VARIABLE function call.
    ///
    /// </summary>
    /// <seealso cref="QueryRewriting.IResolver2">
    /// </seealso>
    internal sealed class SystemVariableHandler : QueryRewriting.IResolver2
    {
        public QueryRewriting.Expression Resolve(QueryRewriting.Expression2 node)
        {
            // The cast throws if the operand is not a VariableExpression; CanResolve rules that
            // case out beforehand.
            QueryRewriting.VariableExpression variable = (QueryRewriting.VariableExpression)(object)node.GetOperand();
            QueryRewriting.ExpressionList<QueryRewriting.Expression> arguments = new QueryRewriting.ExpressionList<QueryRewriting.Expression>();
            // The variable's name, passed unchanged with its "@@", becomes the single string-kind
            // argument of the call.
            arguments.Add(new QueryRewriting.VariableExpression(QueryRewriting.ValueKind.String, variable.GetName()));
            QueryRewriting.Expression result;
            // An alias on the original node is passed on to the new call.
            bool noAlias = !node.HasAlias();
            if (!noAlias)
            {
                result = new QueryRewriting.AliasedColumn("SYSTEM_VARIABLE", node.GetAlias(), arguments);
            }
            else
            {
                result = new QueryRewriting.AliasedColumn("SYSTEM_VARIABLE", arguments);
            }
            return result;
        }

        public bool CanResolve(QueryRewriting.Expression2 node)
        {
            QueryRewriting.ColumnAlias alias;
            QueryRewriting.VariableExpression variable;
            string name;
            bool result;
            bool check = (object)node is QueryRewriting.ColumnAlias;
            if (!check)
            {
                result = false;
            }
            else
            {
                alias = (QueryRewriting.ColumnAlias)(object)node;
                check = ColumnBinding.IsVariable(alias.GetOperand());
                if (!check)
                {
                    result = false;
                }
                else
                {
                    variable = (QueryRewriting.VariableExpression)(object)alias.GetOperand();
                    name = variable.GetName();
                    // check is false only for a non-null name that starts with "@@", and that is
                    // the only case that returns true: "@@x" gives true, while "@x" or a null name
                    // gives false.
                    check = name == null || !name.StartsWith("@@");
                    if (!check)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
