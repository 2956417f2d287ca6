/*
 * Turns WHERE clauses of queries marked YOUTUBEANALYTICS_SELECT or YOUTUBEANALYTICS_DELETE into a
 * URL query string. Unmarked queries, and marked ones that produce nothing, fall back to the base
 * translation. BuildQueryString picks the table info and resets the conditions field.
 * CollectConditions then walks the expression tree into that field, accepting only '=' comparisons
 * joined by And. BuildParameters pairs each condition with a column's 'other:xpath' value and
 * joins the pairs. The shared conditions field must be filled by CollectConditions before
 * BuildParameters reads it.
 */
using System;
namespace YouTubeAnalytics
{
    internal class FilterProvider : TableProviderBase
    {
        public FilterProvider()
        {
        }
        public override ItemList<string> GetSupportedTables()
        {
            ItemList<string> tables = base.GetSupportedTables();
            tables.Add("YOUTUBEANALYTICS_SELECT");

            return tables;
        }
        /// <summary>
        /// An empty or null result falls back to base.TranslateQuery. For example, a marked select
        /// with no WHERE clause yields no conditions, so BuildParameters returns '' and the base
        /// translation is used.
        /// </summary>
        public override string TranslateQuery(string query, QueryContext context)
        {
            string text = this.BuildQueryString(query, context);

            if (!(text != null && text.Length > 0))
            {
                text = base.TranslateQuery(query, context);
            }
            return text;
        }
        /// <summary>
        /// Equality conditions from the current WHERE tree. It is replaced by a new list on each
        /// marked translation and read by BuildParameters.
        /// </summary>
        public ItemList<FilterProvider.Condition> conditions;
        /// <summary>
        /// When bfc.Rl() is true and parameters exist, the value comes from the ParameterValue that
        /// ValueResolver.Y returns for bfc.h. It stays '' if that parameter or its h is null.
        /// Otherwise bfc.h is used directly.
        /// </summary>
        private static string ResolveValue(ComparisonExpression expression, ItemList<ParameterValue> parameters)
        {
            string value = string.Empty;
            if (expression.bfc.Rl() && parameters != null)
            {
                ParameterValue parameter = ValueResolver.Y(parameters, expression.bfc.h);
                if (parameter != null && parameter.h != null)
                {
                    value = parameter.h.ToString();
                }
            }
            else
            {
                value = expression.bfc.h;
            }
            return value;
        }
        /// <summary>
        /// Takes the first non-null result of context.T.d, c, Y and t, in that order. Queries that
        /// TextHelper.e matches against neither marker return ''.
        /// </summary>
        private string BuildQueryString(string query, QueryContext context)
        {
            ColumnInfo table = context.T.d();
            if (table == null)
            {
                table = context.T.c();
                if (table == null)
                {
                    table = context.T.Y();
                    if (table == null)
                    {
                        table = context.T.t();
                    }
                }
            }
            string result;
            if (!(TextHelper.e(query, "YOUTUBEANALYTICS_SELECT") || TextHelper.e(query, "YOUTUBEANALYTICS_DELETE")))
            {
                result = "";
            }
            else
            {
                // A fresh list on every call, so conditions from an earlier query never reach this
                // one.
                this.conditions = new ItemList<FilterProvider.Condition>();
                if (table.v != null)
                {
                    this.CollectConditions(table.v, context.p);
                }

                // A select on 'groupitems' must have a 'groupid' condition. WHERE GroupId = 'a'
                // passes, while WHERE Id = '1' alone throws code 500 with the 'Column {0} is
                // required' format and GroupId as argument.
                if (TextHelper.e(query, "YOUTUBEANALYTICS_SELECT") && StringHelper.Lu(table.S, "groupitems"))
                {
                    bool hasGroupId = false;
                    for (int index = 0; index < this.conditions.s(); index++)
                    {
                        if (StringHelper.Lu(this.conditions.c(index).columnName, "groupid"))
                        {
                            hasGroupId = true;
                            break;
                        }
                    }
                    if (!hasGroupId)
                    {
                        string errorCode = "500";
                        string errorFormat = "Column {0} is required in the condition";
                        object[] args = new object[1];
                        args[0] = "GroupId";
                        throw ErrorFactory.CreateException(errorCode, errorFormat, args);
                    }
                }

                result = this.BuildParameters(context.U);
            }
            return result;
        }
        /// <summary>
        /// Example: conditions GroupId = 'a b' and Id = '7', with xpaths groupId and id, give
        /// '?groupId=a%20b&amp;id=7'. No conditions gives ''. The name part stays '' when no entry
        /// in columns matches a condition's column.
        /// </summary>
        private string BuildParameters(ItemList<IRequestContext> columns)
        {
            string text = "";
            int count = conditions.s();

            if (count > 0)
            {
                text = text + "?";
            }

            for (int index = 0; index < count; index++)
            {
                string xpath = "";

                for (int columnIndex = 0; columnIndex < columns.s(); columnIndex++)
                {
                    string columnName = columns.c(columnIndex).bS("columnname");
                    if (StringHelper.Lu(columnName, this.conditions.c(index).columnName))
                    {
                        xpath = columns.c(columnIndex).bS("other:xpath");
                        break;
                    }
                }
                // A null Value is sent as an empty value; Uri.EscapeDataString percent-encodes
                // spaces, '&' and '=' so they cannot split parameters.
                string parameter = xpath + "=" + Uri.EscapeDataString(this.conditions.c(index).Value ?? "");
                // Only the last parameter goes without a trailing '&'.
                if (index == count - 1)
                {
                    text += parameter;
                }
                else
                {
                    text = text + parameter + "&";
                }
            }

            return text;
        }
        /// <summary>
        /// Collects equality conditions depth-first. Side a is collected before the operator is
        /// checked, and side f after. So for 'A = 1 OR B = 2', A is added and then the Or throws
        /// code 500 'Operator {0} not supported'.
        /// </summary>
        private void CollectConditions(ExpressionNode node, ItemList<ParameterValue> parameters)
        {
            if (!(node is LogicalExpression))
            {
                // Every node that is not a LogicalExpression is cast here, so any other node type
                // throws InvalidCastException.
                ComparisonExpression comparison = (ComparisonExpression)node;
                string columnName = comparison.k.h;
                string comparisonOperator = comparison.g;
                string value = FilterProvider.ResolveValue(comparison, parameters);

                // Only plain equality maps to a URL parameter. Operators such as '>' or 'LIKE'
                // throw code 500 with the operator as argument.
                if (comparisonOperator.Equals("="))
                {
                    this.conditions.Add(new FilterProvider.Condition(columnName, value));
                }
                else
                {
                    string errorCode = "500";
                    string errorFormat = "Operator {0} not supported";
                    object[] args = new object[1];
                    args[0] = comparisonOperator;
                    throw ErrorFactory.CreateException(errorCode, errorFormat, args);
                }

                return;
            }
            LogicalExpression logical = (LogicalExpression)node;
            this.CollectConditions(logical.a, parameters);
            if (logical.Y != CompareOperator.And)
            {
                string errorCode = "500";
                string errorFormat = "Operator {0} not supported";
                object[] args = new object[1];
                args[0] = logical.Y;
                throw ErrorFactory.CreateException(errorCode, errorFormat, args);
            }
            this.CollectConditions(logical.f, parameters);
        }
        /// <summary>
        /// One column name and its resolved value, appended to the URL in the order the tree was
        /// walked.
        /// </summary>
        public sealed class Condition
        {
            public string columnName;
            public string Value;
            public Condition(string columnName, string value)
            {
                this.columnName = columnName;
                this.Value = value;
            }
        }
    }
}
