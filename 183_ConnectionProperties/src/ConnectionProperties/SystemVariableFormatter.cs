/*
 * Formats a filter node as raw text only when it wraps a column definition whose T() holds and
 * whose text starts with @@, returning that text unquoted; null otherwise.
 */
using ConnectionProperties;

namespace ConnectionProperties
{
	using ConnectionProperties;


	internal sealed class SystemVariableFormatter : SqlTranslatorBase {

        public override string FormatExpression(FilterNode node) {
            if (node is fpO) {
                fpO expression = (fpO)node;
                if (expression.uS() is ColumnDefinition) {
                    ColumnDefinition column = (ColumnDefinition)expression.uS();
                    if (column.T() && column.Q().StartsWith("@@")) {
                        return column.Q();
                    } 
                } 
            } 
            return null;
        }

        /// <summary>
        /// Single shared instance, passed to SqlFormatter2.R by
        /// SqlServerOdbcProvider.GenerateRenameSql.
        /// </summary>
        public static SystemVariableFormatter Instance = new SystemVariableFormatter();
	}
}
