/*
 * Applies a configured single-argument string function, such as a casing function, to literal
 * nodes during rewriting. The constructor compiles the named function once against the host's
 * context. ApplyCase then does one of three things: it evaluates the function on a node's literal
 * text, applies UPPER or LOWER directly, or wraps the node in a call. HasFilter must be true
 * before ApplyCase is called, because ApplyCase dereferences the compiled expression.
 */
using System;
using System.Text;
namespace QueryRewriting
{
    internal sealed class CaseFilter
    {
        private readonly int position;
        private readonly IExpression expression;
        private readonly ProviderContext context;
        /// <summary>
        /// Single-slot argument buffer reused for every Invoke; slot 0 is overwritten with each
        /// node's text.
        /// </summary>
        private readonly object[] arguments = new object[1];
        public CaseFilter(int position, string functionName, IConnectionHost host)
        {
            // A null or empty name leaves expression null, which HasFilter reports as no filter.
            // The host must be a ConnectionBase, since both CreateExpression and the context setup
            // below cast it.
            this.expression = StringUtil.IsNullOrEmpty(functionName) ? null : this.CreateExpression(host, functionName);
            this.position = position;
            bool noExpression = this.expression == null;
            if (!noExpression)
            {
                this.context = new SqlQueryNode.ContextAdapter(((ConnectionBase)(object)host).GetContext());
                this.arguments = new object[1];
            }
        }
        private IExpression CreateExpression(IConnectionHost host, string functionName)
        {
            // Compiles functionName applied to one string variable placeholder, so the resulting
            // expression takes a single string argument.
            ExpressionList<Expression> callArguments = new ExpressionList<Expression>();
            callArguments.Add(new VariableExpression(ValueKind.String, "any"));
            AliasedColumn call = new AliasedColumn(functionName, callArguments);
            IQueryExecutor executor = FormulaFactory.Instance.Compile(call);
            ContextBase scope = ((ConnectionBase)(object)host).GetContext();
            IExpression result = executor.GetExpression(scope);
            return result;
        }
        public int GetPosition()
        {
            int result = this.position;
            return result;
        }
        public Expression ApplyCase(Expression node)
        {
            // A null literal text flows through to a null value, which makes the method return the
            // original node.
            string text = node.GetLiteral().GetString("");
            object value;
            bool notConstant = !this.expression.IsConstant();
            // A constant expression is matched by name. UPPER and LOWER use .NET culture-sensitive
            // casing, so 'abc' becomes 'ABC'. Any other name produces a call node name(node) for
            // the query to evaluate.
            if (!notConstant)
            {
                bool notUpper = !StringUtil.NamesEqual(this.expression.GetText(), "UPPER");
                if (!notUpper)
                {
                    value = text == null ? null : text.ToUpper();
                }
                else
                {
                    bool notLower = !StringUtil.NamesEqual(this.expression.GetText(), "LOWER");
                    if (!notLower)
                    {
                        value = text == null ? null : text.ToLower();
                    }
                    else
                    {
                        ExpressionList<Expression> callArguments = new ExpressionList<Expression>();
                        callArguments.Add(node);
                        AliasedColumn call = new AliasedColumn(this.expression.GetText(), callArguments);
                        return call;
                    }
                }
            }
            else
            {
                this.arguments[0] = text;
                value = this.expression.Invoke(this.context, this.arguments);
            }
            // Only a string result becomes a new string literal; a null or non-string result keeps
            // the input node unchanged.
            Expression result = value is string ? new VariableExpression(new SqlValue(ValueKind.String, (string)value)) : node;
            return result;
        }
        public bool HasFilter()
        {
            bool result = !(this.expression == null);
            return result;
        }
        public string GetValueText()
        {
            string result = this.expression != null ? this.expression.GetText() : "";
            return result;
        }
    }
}
