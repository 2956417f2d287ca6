/*
 * Carries a single named value between the query builder, the query-string formatter and the
 * request body. It holds the parameter name, its string value, the schema column it came from, a
 * comparison category, and optionally an alias and a clause definition. Any of these may be left
 * null; the formatter uses the name alone when no column is set.
 */
using System.Windows.Forms;

namespace QueryEngine
{
    internal class QueryParameter
    {
        private ColumnDefinition column;
        private string name;
        private string value;
        private string alias;

        private IQueryClause definition;
        /// <summary>
        /// Stays at category 0 when no operator is given, as for column values loaded from the
        /// request.
        /// </summary>
        private ColumnCategory category = 0;

        public QueryParameter()
        {
        }

        /// <summary>
        /// TryAddParameter builds filter entries with this form, passing the resolved column text
        /// as the name and the schema column.
        /// </summary>
        public QueryParameter(string name, string value, ColumnCategory category, ColumnDefinition column)
        {
            this.name = name;
            this.category = category;
            this.value = value;
            this.column = column;
        }

        /// <summary>
        /// Same as the four-argument form, plus an alias.
        /// </summary>
        public QueryParameter(string name, string value, ColumnCategory category, ColumnDefinition column, string alias)
        {
            this.name = name;
            this.category = category;
            this.value = value;
            this.column = column;
            this.alias = alias;
        }

        public ColumnDefinition Column()
        {
            ColumnDefinition functionReturnValue = column;
            return functionReturnValue;
        }

        public void SetColumn(ColumnDefinition column)
        {
            this.column = column;
        }

        public string GetName()
        {
            string functionReturnValue = name;

            return functionReturnValue;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Since some key and value combinations may need quotes,
        /// the datatype of the value must be stored to determine if quotes
        /// are used in the formatted criteria string.
        /// </summary>
        public void SetOperator(ColumnCategory category)
        {
            this.category = category;
        }

        public string GetValue()
        {
            string functionReturnValue = value;

            return functionReturnValue;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public string GetAlias()
        {
            string functionReturnValue = alias;

            return functionReturnValue;
        }

        public void SetAlias(string alias)
        {
            this.alias = alias;
        }

        public IQueryClause GetDefinition()
        {
            IQueryClause functionReturnValue = definition;

            return functionReturnValue;
        }

        public void SetDefinition(IQueryClause definition)
        {
            this.definition = definition;
        }
    }
}
