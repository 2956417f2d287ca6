/*
 * Holds one filter condition (field, value, comparison operator, alias, source and target indexes)
 * on a class derived from CdcException, whose constructors pass the number and message to the
 * base. Indexes start at -1 and the operator at EQUALS.
 */
namespace QueryEngine {
	using QueryEngine;
	internal class FilterClause: CdcException {

		string conditionField = "";
		string conditionValue = "";
		string comparisonOperator = "EQUALS";
		string aliasName = "";
		int sourceIndex = -1;
		int targetIndex = -1;

		public FilterClause(string message): base("",message) {
		}
		public FilterClause(string number,string message): base(number,message) {
		}
		public void SetSourceIndex(int index) {
			sourceIndex = index;
		}
		public int GetSourceIndex() {
			int index = sourceIndex;
			return index;
		}
		public void SetTargetIndex(int index) {
			targetIndex = index;
		}
		public int GetTargetIndex() {
			int index = targetIndex;
			return index;
		}
		public void SetConditionField(string value) {
			conditionField = value;
		}
		public string GetConditionField() {
			string value = conditionField;
			return value;
		}
		public void SetConditionValue(string value) {
			conditionValue = value;
		}
		public string GetConditionValue() {
			string value = conditionValue;
			return value;
		}
		public void SetComparisonOperator(string value) {
			comparisonOperator = value;
		}
		public string GetComparisonOperator() {
			string value = comparisonOperator;
			return value;
		}
		public string GetAliasName() {
			string value = aliasName;
			return value;
		}
		/// <summary>
		/// Copies all six fields through the other clause's getters; besides this, no member of the
		/// class changes aliasName, which has no setter.
		/// </summary>
		public void CopyFrom(FilterClause other) {
			sourceIndex = other.GetSourceIndex();
			targetIndex = other.GetTargetIndex();
			conditionField = other.GetConditionField();
			conditionValue = other.GetConditionValue();
			comparisonOperator = other.GetComparisonOperator();
			aliasName = other.GetAliasName();
		}
	}
}
