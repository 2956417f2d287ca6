/*
 * Rewrites query syntax that involves dates and times. Escaped scalar functions of the form "fn
 * NAME" lose their prefix, and four of them are renamed; for the timestamp pair, the interval
 * argument is also turned into a plain string. When the ExpandSimpleTimestamps setting is on,
 * comparisons against date literals such as TODAY become comparisons with the literal's start or
 * end. These use the connection given to SetContext.
 */
using System.Security.Permissions;
using System.Data.Common;
using System;

namespace DataProvider
{
    internal class TimestampFunctionRewriter : QueryRewriter
    {
        /// <summary>
        /// Passed to DateLiteralResolver on every date-literal lookup, so it must be set before
        /// conditions are rewritten. The connection of the first lookup is the one the shared
        /// literals keep.
        /// </summary>
        protected internal MongoConnection Context;
        public void SetContext(MongoConnection connection)
        {
            Context = connection;
        }

        protected override ColumnExpression RewriteFromItem(ColumnExpression item)
        {
            // Fetch the expression within scalar function
            if (ProviderBootstrap.Settings.GetBool(ConfigKey.TranslateFunctionEscapes, true)
                && item is ColumnExpression2 && ((ColumnExpression2)item).IsEscaped())
            {
                string procName = item.GetName();
                string function_name = "";
                ExpressionList<AliasName> arguments = ((ColumnExpression2)item).GetArguments();
                // The prefix check is case-sensitive, and an escaped name without the prefix keeps
                // function_name empty, leaving the item as it was. Any other "fn" function keeps
                // its own name, so "fn LENGTH" becomes "LENGTH".
                if (procName.StartsWith("fn "))
                {
                    function_name = StringHelper.Substring(procName, "fn ".Length,
                                                            procName.Length);

                    if (StringUtil.EqualsIgnoreCase("UCASE", function_name))
                        function_name = "UPPER";
                    else if (StringUtil.EqualsIgnoreCase("LCASE", function_name))
                        function_name = "LOWER";
                    else if(StringUtil.EqualsIgnoreCase("TIMESTAMPADD",function_name)){function_name="DATEADD";ConvertIntervalArgument(arguments);}
                    else if(StringUtil.EqualsIgnoreCase("TIMESTAMPDIFF",function_name)){function_name="DATEDIFF";ConvertIntervalArgument(arguments);}
                }

                // The rebuilt call keeps the alias, the flags and the same argument list, which
                // ConvertIntervalArgument may already have changed in place.
                if (!StringUtil.IsNullOrEmpty(function_name))
                    item = new ColumnExpression2(function_name, item.GetAlias(), arguments, ((ColumnExpression2)item).GetFlags());
            }
            return base.RewriteFromItem(item);
        }

        protected override ConditionExpression RewriteCondition(ConditionExpression condition)
        {
            // Only binary comparisons are checked for date literals, and the result still goes
            // through the base rewrite.
            if (condition is BinaryExpression) { condition = this.RewriteDateArithmetic((BinaryExpression)condition); }
            return base.RewriteCondition(condition);
        }

        protected internal virtual ConditionExpression RewriteDateArithmetic(BinaryExpression expression)
        {
            if (ProviderBootstrap.Settings.GetBool(ConfigKey.ExpandSimpleTimestamps, false))
            {
                OperatorKind op = expression.GetOperator();
                AliasName leftOperand = expression.GetLeft();
                AliasName rightOperand = expression.GetRight();
                AliasName leftBound = null, rightBound = null;
                bool isLiteral = false, iqmLiteral = false;
                BinaryExpression left, right;
                ConditionExpression final = null;

                // For "<", a literal on the left is replaced by its End and one on the right by
                // its Start. X < TODAY becomes X < today's midnight, and TODAY < X becomes the
                // next midnight <= X.
                if (op == OperatorKind.LessThan)
                {
                    if (leftOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)leftOperand, Context); if (literal != null) { leftBound = literal.End(); isLiteral = true; } }
                    if (rightOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)rightOperand, Context); if (literal != null) { rightBound = literal.Start(); iqmLiteral = true; } }

                    // isLiteral marks a literal on the left and iqmLiteral one on the right. With
                    // neither, final stays null and the original expression is returned.
                    if (isLiteral && iqmLiteral) { final = new BinaryExpression(leftBound, OperatorKind.LessThanOrEqual, expression.GetModifier(), rightBound, expression.GetCollation()); }
                    else if (!isLiteral && iqmLiteral) { final = new BinaryExpression(leftOperand, op, expression.GetModifier(), rightBound, expression.GetCollation()); }
                    else if (isLiteral && !iqmLiteral) { final = new BinaryExpression(leftBound, OperatorKind.LessThanOrEqual, expression.GetModifier(), rightOperand, expression.GetCollation()); }
                }
                else if (op == OperatorKind.GreaterThan)
                {
                    // For ">", the left literal gives its Start and the right one its End. X >
                    // TODAY becomes X >= the next midnight, and TODAY > X becomes today's midnight
                    // > X.
                    if (leftOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)leftOperand, Context); if (literal != null) { leftBound = literal.Start(); isLiteral = true; } }
                    if (rightOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)rightOperand, Context); if (literal != null) { rightBound = literal.End(); iqmLiteral = true; } }

                    if (isLiteral && iqmLiteral) { final = new BinaryExpression(leftBound, OperatorKind.GreaterThanOrEqual, expression.GetModifier(), rightBound, expression.GetCollation()); }
                    else if (!isLiteral && iqmLiteral) { final = new BinaryExpression(leftOperand, OperatorKind.GreaterThanOrEqual, expression.GetModifier(), rightBound, expression.GetCollation()); }
                    else if (isLiteral && !iqmLiteral) { final = new BinaryExpression(leftBound, op, expression.GetModifier(), rightOperand, expression.GetCollation()); }
                }
                else if (op == OperatorKind.Equals)
                {
                    // For "=", the literal's Start and End frame a half-open range: X = TODAY
                    // becomes X >= today's midnight AND X < the next midnight. Comparing two
                    // literals this way is rejected with an exception.
                    if (leftOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)leftOperand, Context); if (literal != null) { leftBound = literal.Start(); rightBound = literal.End(); isLiteral = true; } }
                    if (rightOperand is ColumnExpression2) { DateLiteral literal = DateLiteralResolver.Resolve((ColumnExpression2)rightOperand, Context); if (literal != null) { leftBound = literal.Start(); rightBound = literal.End(); iqmLiteral = true; } }

                    if (isLiteral && iqmLiteral)
                    {
                        throw new System.Exception(ErrorFactory2.Localize("Equals is not supported in date literals.", new object[] { }));
                    }
                    else if (!isLiteral && iqmLiteral)
                    {
                        left = new BinaryExpression(leftOperand, OperatorKind.GreaterThanOrEqual, expression.GetModifier(), leftBound, expression.GetCollation());
                        right = new BinaryExpression(leftOperand, OperatorKind.LessThan, expression.GetModifier(), rightBound, expression.GetCollation());
                        final = new LogicalExpression(left, LogicalKind.And, right);
                    }
                    else if (isLiteral && !iqmLiteral)
                    {
                        left = new BinaryExpression(rightOperand, OperatorKind.GreaterThanOrEqual, expression.GetModifier(), leftBound, expression.GetCollation());
                        right = new BinaryExpression(rightOperand, OperatorKind.LessThan, expression.GetModifier(), rightBound, expression.GetCollation());
                        final = new LogicalExpression(left, LogicalKind.And, right);
                    }
                }

                if (final != null) { return final; }
            }
            // Other operators, a disabled setting and comparisons without a date literal return
            // the original expression unchanged. An invalid literal argument throws from Resolve
            // instead.
            return expression;
        }

        /// <summary>
        /// Makes a fresh instance of the same runtime type through its parameterless constructor.
        /// Context is not carried over, and a null rewriter gives null.
        /// </summary>
        public static TimestampFunctionRewriter CloneRewriter(TimestampFunctionRewriter rewriter)
        {
            return (rewriter != null) ? ((TimestampFunctionRewriter)Activator.CreateInstance(rewriter.GetType())) : null;
        }

        /// <summary>
        /// Matches case-insensitively, and only when the first argument is a name expression; an
        /// unrecognised identifier is left in place. {fn TIMESTAMPADD(SQL_TSI_DAY, 1, col)} thus
        /// becomes DATEADD('day', 1, col).
        /// </summary>
        private void ConvertIntervalArgument(ExpressionList<AliasName> arguments)
        {
            // The first argument can be an identifier like: SQL_TSI_FRAC_SECOND, SQL_TSI_SECOND, SQL_TSI_MINUTE, 
            // SQL_TSI_HOUR, SQL_TSI_DAY, SQL_TSI_WEEK, SQL_TSI_MONTH, SQL_TSI_QUARTER, SQL_TSI_YEAR.
            // Convert it to its interval name
            if ((arguments != null && arguments.Count() > 0) && (arguments.Get(0) is NameExpression))
            {
                string identifier = ((NameExpression)arguments.Get(0)).GetName();
                string function_name = "";
                if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_FRAC_SECOND"))
                    function_name = "microsecond";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_SECOND"))
                    function_name = "second";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_MINUTE"))
                    function_name = "minute";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_HOUR"))
                    function_name = "hour";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_DAY"))
                    function_name = "day";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_WEEK"))
                    function_name = "week";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_MONTH"))
                    function_name = "month";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_QUARTER"))
                    function_name = "quarter";
                else if (StringUtil.EqualsIgnoreCase(identifier, "SQL_TSI_YEAR"))
                    function_name = "year";

                // The replacement is a lower-case string constant written into the same list the
                // caller passes on.
                if (!StringUtil.IsNullOrEmpty(function_name))
                    arguments.Set(0, new ConstantValue(ValueKind.String, function_name));
            }
        }
    }
}
