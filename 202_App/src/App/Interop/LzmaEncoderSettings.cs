/*
 * Holds the parts of one expression node: column and column name, two operators, a condition and
 * negation flag, query, alias, kind, value, value list, encoding and format. The full constructor
 * stores every argument unchanged. The parameterless constructor chains to it with nulls, false,
 * default enum values and EncodingState.Unspecified.
 */
namespace App.Interop {
	internal class LzmaEncoderSettings {
		private BinaryOperator leftOperator;
		private BinaryOperator rightOperator;
		private ColumnDef column;
		private string columnName;
		private NodeKind kind;
		private string format;
		private string value;
		private DataAccessHelper.EncodingState encoding;
		private string alias;
		private QueryNode query;
		private LogicNode condition;
		private bool negated;
		private HeaderList<string> values;

		public LzmaEncoderSettings() : this(null, false, null, null, null, null, default(NodeKind), null, DataAccessHelper.EncodingState.Unspecified, null, default(BinaryOperator), default(BinaryOperator), null) {
		}

		/// <summary>
		/// The parameter order differs from the field order, so callers must follow this signature,
		/// with condition first and format last.
		/// </summary>
		public LzmaEncoderSettings(LogicNode condition, bool negated, ColumnDef column, QueryNode query, string columnName, string alias, NodeKind kind, string value, DataAccessHelper.EncodingState encoding, HeaderList<string> values, BinaryOperator leftOperator, BinaryOperator rightOperator, string format) {
			this.leftOperator = leftOperator;
			this.rightOperator = rightOperator;
			this.column = column;
			this.columnName = columnName;
			this.kind = kind;
			this.format = format;
			this.value = value;
			this.encoding = encoding;
			this.alias = alias;
			this.query = query;
			this.condition = condition;
			this.negated = negated;
			this.values = values;
		}
	}
}
