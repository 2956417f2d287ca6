/*
 * Folds function calls in filter criteria into constants. A resolved FunctionCall2 that the
 * connection's custom functions do not claim is built into a FunctionCall, evaluated against an
 * empty row set, and replaced by a ColumnDefinition2 holding the result and its definition's type
 * code. If building or evaluation fails, the expression goes to the base ConditionRewriter
 * unchanged.
 */
using System;
namespace QueryEngine {
		internal class PreEvaluatingRewriter : ConditionRewriter {
		private readonly ConnectionBase connection;
		#region Constructors

		#region Constructors
		public PreEvaluatingRewriter(ConnectionBase ConnectionToEvaluate)
		{
			this.connection = ConnectionToEvaluate;
		}
		#endregion
		#endregion
		#region Protected Methods
		protected override SqlExpression Rewrite(SqlExpression expression)
		{
			if(((expression is FunctionCall2) 
						&& (this.phase == ConditionRewriter.ParameterMode.Criteria))) {
				FunctionCall2 function = ((FunctionCall2)(expression));
				string tableName = null;
				if((this.currentNode != null)) {
					tableName = this.currentNode.I();
				}
				// A true result from LA for the node's I() and the function's M() leaves the call
				// unfolded.
				bool checkUDF = this.connection.GetCustomFunctions().LA(tableName, function.M());
				if(((function.IsResolved() == true) 
							&& (checkUDF == false))) {
					FunctionCall call = null;
					try {
						// A build failure is swallowed; call stays null and the expression is not
						// folded.
						call = FunctionCall.Create(this.connection, this.connection.GetFormatOptions(), this.currentNode, function, null, null, null);
					}
					catch (System.Exception) {
					}
					object value = null;
					bool evaluated = true;
					if((call != null)) {
						try {
							// Evaluation sees no rows, and reading values from the empty set
							// throws, so a call that needs row data is left in place.
							value = call.Evaluate(new EmptyResultSet());
						}
						catch (System.Exception) {
							evaluated = false;
						}
						if((evaluated == true)) {
							IInvoker invoker = call.GetDefinition();
							int code = invoker.GetCode();
							DataValue dataValue = new DataValue(code, value, new string[0]);
							return new ColumnDefinition2(dataValue);
						}
					}
				}
			}
			return base.Rewrite(expression);
		}	
		#endregion
		#region Nested Classes
		/// <summary>
		/// A row set with no rows and no columns, on which value access throws; it lets functions
		/// be evaluated without data.
		/// </summary>
		private sealed class EmptyResultSet : IRowSet
		{
			public bool HasRows()
{
	bool result = false;
	return result;
}
			public bool IsAtEnd()
{
	bool result = false;
	return result;
}
			public bool MoveToIndex(int index)
{
	bool result = false;
	return result;
}
			public void Reset()
			{
			}
			public ColumnInfo[] GetColumns()
{
	ColumnInfo[] result = new ColumnInfo[] {
			};
	return result;
}
			public object GetValue(int index)
			{
				throw ErrorFactory.w("PreEvalResultSet", "Feature is not supported.", new object[0]);
			}
			public object GetValueAt(int row, int column)
			{
				throw ErrorFactory.w("PreEvalResultSet", "Feature is not supported.", new object[0]);
			}
			public int GetRowCount()
{
	int result = 0;
	return result;
}
			public int GetColumnCount()
{
	int result = 0;
	return result;
}
			public void Accept(ICompletable Context)
			{
			}
		}
		#endregion
	}
}
