using System;
using EvdeFenRaldebexNS.cfi;
using EvdeFenRaldebexNS;

namespace QueryEngine
{
    /// <summary>
    /// This class implements a special expression encoder.
    /// </summary>
    internal sealed class AggregateFunctionBuilder : ExpressionConverter
    {
        public AggregateFunctionBuilder()
        {
        }

        /// <summary>
        /// Encodes an named parameter.
        /// </summary>
        /// <param name="parameter">The parameter to be encoded.</param>
        /// <returns>Always null.</returns>
        protected internal override ConvertedNode ConvertFunction(ColumnExpr parameter)
        {
            // Returning null for every column reference leaves those nodes unconverted by this
            // encoder.
            ConvertedNode result = null;
            return result;
        }

        /// <summary>
        /// Converts a table function call into its expression node.
        /// </summary>
        /// <param name="function">The function to check.</param>
        /// <returns>The node that represents the function.</returns>
        protected internal override ConvertedNode ConvertFunction(AggregateTerm function)
        {
            string name = function.e();
            NodeList<Expr> arguments = function.V();
            for (int index = 0; index < SchemaQueryCommand.FunctionNames.Length; index++)
            {
                if (StringUtil.Ay(SchemaQueryCommand.FunctionNames[index], name))
                {
                    // Arguments are converted in order before the node is built, so the node's
                    // children follow the original argument positions.
                    ItemList<ConvertedNode> converted = new ItemList<ConvertedNode>(arguments.fv());
                    for (int argumentIndex = 0; argumentIndex < arguments.fv(); argumentIndex++)
                    {
                        converted.Add(Convert(arguments.A(argumentIndex)));
                    }
                    // JSON_AVG goes to the plain function node rather than a JsonNode, as do
                    // XML_EXTRACT and EXPR.
                    if (StringUtil.Ay("JSON_EXTRACT", name) || StringUtil.Ay("JSON_COUNT", name) || StringUtil.Ay("JSON_SUM", name) || StringUtil.Ay("JSON_MIN", name) || StringUtil.Ay("JSON_MAX", name))
                    {
                        ConvertedNode jsonNode = new JsonNode(function, name, converted);
                        return jsonNode;
                    }
                    ConvertedNode functionNode = new FunctionNode(function, SchemaQueryCommand.FunctionNames[index], converted);
                    return functionNode;
                }
            }
            // Functions that are not in the list get a placeholder node instead of an error.
            AggregateFunctionBuilder.DummyFunction dummy = new AggregateFunctionBuilder.DummyFunction();
            return dummy;
        }

        /// <summary>
        /// This class is used internally (and required) as part of query parsing. Not used for actual execution.
        /// </summary>
        internal sealed class DummyFunction : FunctionNode
        {
            public DummyFunction() : base(null, null, null)
            {
            }
            public override FunctionResult CreateDummyNode(ParameterSet parameters)
            {
                // The placeholder always produces the same fixed SimpleFunction, whatever
                // parameters are passed.
                FunctionResult result = new SimpleFunction("Dummy", 0, 0, 0);
                return result;
            }
        }
    }
}
