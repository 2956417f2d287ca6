/*
 * Optionally applies a named SQL function to literal values and column expressions when key
 * conditions are built. The constructor resolves the function once from a one-argument call bound
 * to the session's parameter set; a blank name leaves the formatter inactive, which HasFormat
 * reports. ApplyCase folds the function into a literal where it can and otherwise returns a call
 * expression, and GetFormatText gives the name used to wrap columns.
 */
namespace QueryEngine
{
    internal sealed class ParameterFormatter
    {
        private int index;
        private FunctionResult function;
        private EvaluationContext context;
        private SqlBuilder builder;
        /// <summary>
        /// Single-slot argument buffer, reused by every non-deterministic evaluation.
        /// </summary>
        private object[] arguments = new object[1];
        public ParameterFormatter(int index, string functionName, IResultSource source)
        {
            function = IdentifierUtil.IsBlank(functionName) ? null : CreateFunction(source, functionName);
            this.index = index;
            bool noFunction = function == null;
            if (!noFunction) 
            {
                context = new AggregateNode.MetadataProvider(((ISessionContext)source).GetCursorFactory());
                arguments = new object[1];
                builder = new SqlBuilder();
            }
        }

        private FunctionResult CreateFunction(IResultSource source, string functionName)
        {
            NodeList<Expr> parameters = new NodeList<Expr>();
            // The function is resolved from a call with a single string constant argument.
            parameters.Add(new BoolConstant(DataKind.String, "any"));
            AggregateTerm call = new AggregateTerm(functionName, parameters);
            ConvertedNode converted = ExpressionConverter.Instance.Convert(call);
            ParameterSet parameterSet = ((ISessionContext)source).GetCursorFactory();
            FunctionResult created = converted.qN(parameterSet);
            FunctionResult result = created;
            return result;
        }

        public int GetIndex()
        {
            int result = index;
            return result;
        }

        public Expr ApplyCase(Expr value)
        {
            // The literal's text is read through fr().Q with an empty default.
            string text = value.fr().Q("");
            object converted;
            NodeList<Expr> callArguments;
            AggregateTerm call;
            Expr result;
            bool notDeterministic = !function.IsDeterministic();
            if (!notDeterministic) 
            {
                // UPPER and LOWER are applied in process with the current culture's casing rules;
                // any other deterministic function stays as a call around the value.
                bool isOther = !IdentifierUtil.NamesEqual(function.GetName(), "UPPER");
                if (!isOther) 
                {
                    converted = text == null ? null : text.ToUpper();
                }
                else 
                {
                    isOther = !IdentifierUtil.NamesEqual(function.GetName(), "LOWER");
                    if (!isOther) 
                    {
                        converted = text == null ? null : text.ToLower();
                    }
                    else 
                    {
                        callArguments = new NodeList<Expr>();
                        callArguments.Add(value);
                        call = new AggregateTerm(function.GetName(), callArguments);
                        result = call;
                        return result;
                    }
                }
            }
            else 
            {
                // Non-deterministic functions are evaluated right away on the text.
                arguments[0] = text;
                converted = function.Evaluate(context, arguments);
            }

            // A string result becomes a new string constant; any other result keeps the original
            // value.
            result = converted is string ? new BoolConstant(new MarkerStyle(DataKind.String, (string)converted)) : value;
            return result;
        }

        public bool HasFormat()
        {
            bool result = !(function == null);
            return result;
        }

        public string GetFormatText()
        {
            string result = function != null ? function.GetName() : "";
            return result;
        }
    }
}
