/*
 * Pairs result settings with an optional value source as an IBinding; both are set only by the
 * constructor, and the aggregate builders supply settings alone.
 */
namespace DataProvider
{
	
	
	internal class FunctionNode:IBinding
	{
		
		private ConnectionSettings5 expression;
		private SqlValue valueSource;
		
		public FunctionNode(ConnectionSettings5 expressionValue, SqlValue value)
		{
			expression = expressionValue;
			valueSource = value;
		}
		
		public ConnectionSettings5 GetExpression()
		{
			ConnectionSettings5 result = expression;
			return result;
		}
		
		public SqlValue GetValueSource()
		{
			SqlValue result = valueSource;
			return result;
		}
	}
}
