/*
 * Describes one filter clause: the column name and field binding, the comparison kind, the value
 * as displayed and raw, and the surrounding operators, table, expression, negation flag, suffix,
 * row kind and value list. The full constructor assigns every field directly, and the other two
 * chain to it. The parameterless one leaves references null, operators and comparison None, and
 * the row kind Default. ResultSource and FilterRewriter build conditions this way and keep them in
 * maps keyed by lower-cased name.
 */
namespace DataProvider {
	internal class FilterCondition {
		private        CompareOperator          firstOperator;
		private        CompareOperator          secondOperator;
		private        ConnectionSettings5      field;
		private        string                   name;
		private        ComparisonKind           comparison;
		private        string                   suffix;
		private        string                   displayValue;
		private        ConnectionHelper.rD      rowKind;
		private        string                   rawValue;
		private        QualifiedName            table;
		private        Expression               expression;
		private        bool                     negated;
		private        RecordList2<string>      values;

		public FilterCondition() : this(null, false, null, null, null, null, ComparisonKind.None, null,
ConnectionHelper.rD.Default, null, CompareOperator.None, CompareOperator.None, null) {
		}

		/// <summary>
		/// Argument order is name, display value, comparison, field; they fill the name,
		/// displayValue, comparison and field slots of the full constructor, and rawValue stays
		/// null.
		/// </summary>
		public FilterCondition(string aelid, string caliov,
ComparisonKind og, ConnectionSettings5 z) : this(null, false, z, null, aelid, null, og, caliov,
ConnectionHelper.rD.Default, null, CompareOperator.None, CompareOperator.None, null) {
		}

		public FilterCondition(Expression expression, bool negated, ConnectionSettings5 field, QualifiedName table,
string name, string rawValue, ComparisonKind comparison, string displayValue, ConnectionHelper.rD rowKind,
RecordList2<string> values, CompareOperator firstOperator, CompareOperator secondOperator, string suffix) {
			this.firstOperator = firstOperator;
			this.secondOperator = secondOperator;
			this.field = field;
			this.name = name;
			this.comparison = comparison;
			this.suffix = suffix;
			this.displayValue = displayValue;
			this.rowKind = rowKind;
			this.rawValue = rawValue;
			this.table = table;
			this.expression = expression;
			this.negated = negated;
			this.values = values;
		}

		public ConnectionSettings5 GetField() {
			return field;
		}

		public void SetField(ConnectionSettings5 z) {
			field = z;
		}

		public string GetName() {
			return name;
		}

		public void SetName(string zfd) {
			name = zfd;
		}

		public ComparisonKind GetOperator() {
			return comparison;
		}

		public void SetOperator(ComparisonKind xos) {
			comparison = xos;
		}

		public string GetDisplayValue() {
			return this.displayValue;
		}

		public void SetDisplayValue(string avx) {
			this.displayValue = avx;
		}

		public string GetRawValue() {
			return rawValue;
		}
	}
}
