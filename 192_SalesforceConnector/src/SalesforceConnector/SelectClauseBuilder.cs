/*
 * Writes SOQL select-list text for aggregate and server-side function expressions into a
 * SqlBuilder. Column text always comes from the RelationshipFieldBuilder's Select value.
 * BuildFunctionExpression and AppendInput call each other to handle nested functions.
 * allowFunction decides whether an unsupported function yields an empty string, which lets the
 * caller drop it, or throws. The aliases list lives as long as the instance and is handed to X on
 * every aggregate, so one builder should serve one select list.
 */
namespace SalesforceConnector
{
    using System;

    /// <summary>
    /// A helper util to help building native Select string.
    /// </summary>
    internal class SelectClauseBuilder
    {
        private readonly ConnectionInfo connection;
        private readonly RelationshipFieldBuilder fieldBuilder;
        private readonly bool allowFunction;
        /// <summary>
        /// This one list is shared by every AppendAggregate call on this instance.
        /// </summary>
        private readonly ItemList<string> aliases = new ItemList<string>();
        private readonly bool isApi3;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectClauseBuilder"/> class.
        /// </summary>
        /// <param name="connection">Given connection.</param>
        /// <param name="fieldBuilder">Column mapping helper.</param>
        /// <param name="allowFunction">if set to <c>true</c> then Allow functions.</param>
        /// <param name="isApi3">if set to <c>true</c> [is Api has to be compatible with 3.8+].</param>
        public SelectClauseBuilder(ConnectionInfo connection, RelationshipFieldBuilder fieldBuilder, bool allowFunction, bool isApi3)
        {
            this.connection = connection;
            this.isApi3 = isApi3;
            this.allowFunction = allowFunction;
            this.fieldBuilder = fieldBuilder;
        }

        /// <summary>
        /// Builds the aggregate value.
        /// </summary>
        /// <param name="knode">Query select list.</param>
        /// <param name="function">Aggregation function node.</param>
        /// <param name="strBuilder">Query string builder.</param>
        public void AppendAggregate(IFunctionNode knode, FunctionExpression function, SqlBuilder strBuilder)
        {
            string functionName = function.n();
            if (BatchQueryKeys.IsInternalBatchId(functionName))
            {
                // Internal batch-id functions are skipped before any separator is written, so they
                // leave the builder untouched.
                return;
            }

            // A comma goes in only when X() reports existing content, so the first aggregate has
            // no leading separator.
            if (strBuilder.X() > 0)
            {
                strBuilder.Rb(",");
            }

            functionName = function.n();
            ExpressionList<Expression> inputs = function.C();

            bool isDateFunc = BigObjectSupport.r(functionName);
            bool isFirstParam = true;
            if (StringUtil.AM(functionName, "MINDATE"))
            {
                // MINDATE is written as MIN. Every other function name is written as given.
                strBuilder.Rb("MIN");
            }
            else
            {
                strBuilder.Rb(functionName);
            }

            strBuilder.Rb("(");

            foreach (Expression input in inputs)
            {
                if (!(input is FieldReference))
                {
                    // Every input must be a FieldReference, and anything else throws a
                    // ServiceException.
                    throw new ServiceException("Only column names may be specified as inputs for server side formulas.");
                }

                FieldReference inputNode = (FieldReference)input;

                // An inner DISTINCT is accepted only when the outer function is COUNT or
                // COUNT_DISTINCT.
                if (input is FunctionExpression && StringUtil.AM(((FunctionExpression)input).n(), "DISTINCT") && (!StringUtil.AM(functionName, "COUNT") && !StringUtil.AM(functionName, "COUNT_DISTINCT")))
                {
                    throw new SalesforceException2("Distinct", functionName + " cannot be used with DISTINCT.");
                }

                if (inputNode is FunctionExpression)
                {
                    // A nested function is written inline: its name, "(", its inner inputs
                    // separated by ",", then ")". Each inner input goes through AppendInput.
                    strBuilder.Rb(inputNode.n())
                              .Rb("(");
                    ExpressionList<Expression> innerInputs = ((FunctionExpression)inputNode).C();
                    for (int ix = 0; ix < innerInputs.L(); ix++)
                    {
                        if (ix > 0)
                        {
                            strBuilder.Rb(",");
                        }

                        AppendInput(innerInputs.O(ix), strBuilder);
                    }

                    strBuilder.Rb(")");
                }
                else
                {
                    // isFirstParam controls commas only between plain column inputs.
                    if (!isFirstParam)
                    {
                        strBuilder.Rb(",");
                    }
                    else
                    {
                        isFirstParam = false;
                    }

                    // The input's table comes from ResolveTable over knode.hh().
                    ChildRelationship candidateObject = QueryHelpers.ResolveTable(inputNode, knode.hh());

                    // Big objects do not support aggregate functions.
                    if (isDateFunc && QueryHelpers.IsHiddenField(connection, candidateObject.L(), isApi3))
                    {
                        throw MessageResources.CreateException("500", "Big objects do not support aggregate functions");
                    }

                    // The field builder's Select text is then passed through ResolveColumnName
                    // together with that table's metadata.
                    string returningMappedColumn = fieldBuilder.BuildFieldInfo(inputNode).Select;

                    strBuilder.Rb(SalesforceDataLoader.ResolveColumnName(isApi3, ContextStore2.z((SalesforceConnection2)connection, candidateObject.L()), returningMappedColumn));
                }
            }

            strBuilder.Rb(")");

            // The test uses the whole builder text. For example, when a COUNT with no inputs
            // leaves just "COUNT()", no alias is added.
            if (!StringUtil.AM("COUNT()", strBuilder.ToString().Trim()))
            {
                strBuilder.Rb(" ")
                    .Rb(StringUtil.X(aliases, "rsbexpr", true));
            }
        }


        /// <summary>
        /// Maps the server side function.
        /// </summary>
        /// <param name="function">Function node that needs to be mapped.</param>
        /// <returns>a string representing a server side function.</returns>
        public string BuildFunctionExpression(FunctionExpression function)
        {
            var functionName = function.n();

            var isValidFunction = QueryHelpers.IsReservedField(function);

            // This is an unsupported function
            if (!isValidFunction && allowFunction)
            {
                // With allowFunction set, an empty string tells the caller the function cannot be
                // computed server side. Without it, the next check throws.
                return string.Empty;
            }

            if (!isValidFunction)
            {
                throw ErrorMessages.CreateException("500", "Unsupported function (" + function.n() + ").");
            }

            SqlBuilder functionBuilder = new SqlBuilder();
            functionBuilder.Rb(functionName)
                           .Rb("(");
            int jx = 0;
            while (jx < function.C()
                       .L())
            {
                if (jx > 0)
                {
                    functionBuilder.Rb(", ");
                }

                // The position is noted before each argument so that an unsupported nested
                // function can be detected when it writes nothing.
                int lengthBefore = functionBuilder.X();
                AppendInput(function.C()
                        .O(jx), functionBuilder);
                // For example, in F(G(x)) with G unsupported under allowFunction, AppendInput
                // writes nothing for G. X() is then unchanged, and F as a whole returns an empty
                // string.
                if (function.C().O(jx) is FunctionExpression && functionBuilder.X() == lengthBefore)
                {
                    // The nested function is not supported on server side
                    return string.Empty;
                }

                ++jx;
            }

            functionBuilder.Rb(")");

            return functionBuilder.ToString();
        }

        /// <summary>
        /// Appends the inputs.
        /// </summary>
        /// <param name="node">Input node.</param>
        /// <param name="builder">Result buffer.</param>
        private void AppendInput(Expression node, SqlBuilder builder)
        {
            if (node is FunctionExpression)
            {
                string innerFunction = BuildFunctionExpression((FunctionExpression)node);
                // An empty inner result under allowFunction returns silently. The caller detects
                // this by comparing X() before and after.
                if (innerFunction.Length == 0 && allowFunction)
                {
                    // The function is not supported on server side
                    return;
                }

                if (innerFunction.Length == 0)
                {
                    throw ErrorMessages.CreateException("500", "Unsupported function (" + ((FunctionExpression)node).n() + ").");
                }

                builder.Rb(innerFunction);
            }
            else if (node is FieldExpression)
            {
                // Column text comes from the field builder, so a builder that returned an empty
                // Select contributes nothing.
                string columnName = fieldBuilder.BuildFieldInfo((FieldExpression)node).Select;
                builder.Rb(columnName);
            }
            else if (node is ConstantExpression)
            {
                // Constants contribute their p() text. Any other expression type writes nothing.
                builder.Rb(((ConstantExpression)node).p());
            }
        }
    }
}
