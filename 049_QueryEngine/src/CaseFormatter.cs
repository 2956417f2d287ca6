/*
 * Wraps an optional case function, resolved by name, used to build case-matched filter literals.
 * The constructor binds the name as a call with one string argument. When the name resolves,
 * ApplyCase turns a literal into its cased form, either computed directly for built-in UPPER and
 * LOWER or by invoking the function, and other built-ins become a call expression.
 */
using System;

namespace QueryEngine
{
    internal sealed class CaseFormatter
    {
        public CaseFormatter(int ordinal, string functionName, AdapterOptions options)
        {
            // A null or empty name leaves function null, so HasMatcher is false and context stays
            // null.
            this.function = (IdentifierComparer.IsNullOrEmpty(functionName) ? null : this.ResolveFunction(options, functionName));
            this.ordinal = ordinal;
            bool flag = this.function != null;
            if (flag)
            {
                this.context = new TableScanNode.SourceDescriptorAdapter(((IConnectionSettings)options).GetEvaluationContext());
                this.arguments = new object[1];
                this.builder = new TextBuilder();
            }
        }

        /// <summary>
        /// Binds a call to functionName with a single string literal argument, so the function
        /// resolves as a one-argument string function.
        /// </summary>
        private FunctionDefinition ResolveFunction(AdapterOptions options, string functionName)
        {
            ColumnList<ExpressionBase> args = new ColumnList<ExpressionBase>();
            args.Add(new ColumnRef(ValueKind.String, "any"));
            RoutineReference routine = new RoutineReference(functionName, args);
            Expression2 expression = BindingCache.Instance.Bind(routine);
            EvaluationContext evaluationContext = ((IConnectionSettings)options).GetEvaluationContext();
            return expression.CreateFunction(evaluationContext);
        }

        public int GetOrdinal()
        {
            return this.ordinal;
        }

        /// <summary>
        /// Evaluates m to its text first. UPPER and LOWER are applied in place, other built-ins
        /// wrap m in a call, and non-built-ins are invoked with the text. A string result becomes a
        /// new literal, so 'abc' with UPPER gives 'ABC'; any other result returns m unchanged.
        /// </summary>
        public ExpressionBase ApplyCase(ExpressionBase m)
        {
            string text = m.EvaluateNull().AsString("");
            object obj2;
            bool flag = this.function.IsBuiltIn();
            if (flag)
            {
                bool flag2 = IdentifierComparer.NamesEqual(this.function.GetName(), "UPPER");
                if (flag2)
                {
                    obj2 = ((text == null) ? null : text.ToUpper());
                }
                else
                {
                    bool flag3 = IdentifierComparer.NamesEqual(this.function.GetName(), "LOWER");
                    if (flag3)
                    {
                        obj2 = ((text == null) ? null : text.ToLower());
                    }
                    else
                    {
                        ColumnList<ExpressionBase> args = new ColumnList<ExpressionBase>();
                        args.Add(m);
                        RoutineReference routine = new RoutineReference(this.function.GetName(), args);
                        return routine;
                    }
                }
            }
            else
            {
                this.arguments[0] = text;
                obj2 = this.function.Invoke(this.context, this.arguments);
            }
            return (obj2 is string) ? new ColumnRef(new ColumnMeta(ValueKind.String, (string)obj2)) : m;
        }

        public bool HasMatcher()
        {
            return this.function != null;
        }

        public string GetMatcherName()
        {
            // Empty string when no function was resolved.
            return (this.function != null) ? this.function.GetName() : "";
        }

        private int ordinal;

        private FunctionDefinition function;

        private EvaluationContextBase context;

        private TextBuilder builder;

        private object[] arguments = new object[1];
    }
}
