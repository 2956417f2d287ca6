/*
 * Delegates keyword listing and name resolution to one DynamoDbExpressionBuilder, created in the
 * constructor and kept for the object's lifetime, and returns the builder's results unchanged.
 */
using Records;

namespace Records
{
	internal class DeleteOperationForwarder : OperationBase
	{
		private DynamoDbExpressionBuilder builder = null;

		public DeleteOperationForwarder(): base()
		{
			builder = new DynamoDbExpressionBuilder();
		}

		public override ItemCollection<string> FetchResults()
		{
			ItemCollection<string> rs = builder.GetDynamoDbKeywords();
			return rs;
		}

		public override string ResolveName(string name, QueryContext context)
		{
			string rs = builder.ResolveExpression(name, context);
			return rs;
		}
	}
}
