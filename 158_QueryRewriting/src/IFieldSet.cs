/*
 * Expression-node contract. A node has a name, a parent and children, and reports boolean traits
 * such as constant, aggregate or deterministic. It carries upper and lower bounds, can be bound to
 * an execution context, and computes or evaluates a value for a row.
 */
namespace QueryRewriting {
	internal interface IFieldSet : IValueHolder
	{
		string GetName();

		IFieldSet GetParent();

		void ReplaceOperand(IFieldValue oldValue, IFieldValue newValue);

		/// <summary>
		/// Children are exposed twice: here as a ValueList of field values, and as an array through
		/// GetChildren.
		/// </summary>
		ValueList<IFieldValue> GetChildren2();

		bool IsConstant();

		bool IsLeaf();

		bool HasSideEffects();

		bool HasValue();

		bool IsOrdered();

		bool IsAggregate();

		bool IsDeterministic();

		bool IsGrouped();

		bool SupportsBatching();

		void SetRecords(IRecordCollection records);

		string GetExpressionText();

		string GetAlias();

		int GetUpperBound();

		void SetUpperBound(int bound);

		int GetLowerBound();

		void SetRowLimit(int limit);

		ErrorInfo GetError(int code, int position);

		void Bind(IExecutionContext context);

		IDataValue Compute(IRowList2 row);

		IDataValue Evaluate(IRowList2 row);

		IFieldSet[] GetChildren();

		bool IsEquivalent(IFieldSet other, IExecutionContext context);

		void SetValue(IDataValue value);

		IDataValue GetValue();

		void ClearCache();
	}
}
