/*
 * An AppException subtype that also carries a filter condition: a column, a value, an operator
 * that defaults to "EQUALS", an auxiliary string, and a start index and length. Callers fill it
 * through setters or take all six fields at once from another instance with CopyFrom. The three
 * constructors differ only in which code, message and inner exception reach the base class.
 */
using System;
using System.Data;

namespace AmazonS3Metadata {
	internal class FilterCondition : AppException {
		private string column = "";
		private string value = "";
		private string op = "EQUALS";
		private string auxiliary = "";
		/// <summary>
		/// -1 marks a start index or length that has not been set yet.
		/// </summary>
		private int startIndex = -1;
		private int length = -1;
		public FilterCondition(string message) : base("", message) {
		}
		public FilterCondition(string code, string message) : base(code, message) {
		}
		public FilterCondition(System.Exception inner) : base("", inner.Message, inner) {
		}
		public void SetStartIndex(int index) {
			startIndex = index;
		}
		public int GetStartIndex() {
			return startIndex;
		}
		public void SetLength(int newLength) {
			length = newLength;
		}
		public int GetLength() {
			return length;
		}
		public void SetColumn(string newColumn) {
			column = newColumn;
		}
		public string GetColumn() {
			return column;
		}
		public void SetValue(string newValue) {
			value = newValue;
		}
		public string GetValue() {
			return value;
		}
		public void SetOperator(string newOperator) {
			op = newOperator;
		}
		public string GetOperator() {
			return op;
		}
		public string GetAuxiliary() {
			return auxiliary;
		}
		/// <summary>
		/// Auxiliary has no setter here, so CopyFrom is the only member shown that changes it.
		/// </summary>
		public void CopyFrom(FilterCondition other) {
			startIndex = other.GetStartIndex();
			length = other.GetLength();
			column = other.GetColumn();
			value = other.GetValue();
			op = other.GetOperator();
			auxiliary = other.GetAuxiliary();
		}
	}
}
