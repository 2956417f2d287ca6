/*
 * One parsed column rule: a column name, its table and its rule kind.
 */
namespace Formatters {
	internal class ColumnSpec {
		public string ColumnName;
		public string TableName;
		public RuleKind RuleKind;
	}
}
