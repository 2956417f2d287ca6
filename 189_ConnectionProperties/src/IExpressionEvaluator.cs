namespace ConnectionProperties
{
	/// <summary>
	/// Public. GetArity gives the argument count, and Evaluate takes the arguments as an object
	/// array.
	/// </summary>
	public interface IExpressionEvaluator
	{
		string GetTypeName();

		int GetArity();

		int GetPosition();

		IExpressionNode Combine(IExpressionNode[] nodes); 

		object Evaluate(EvaluationContext context, object[] arguments);

		int GetDepth();

		bool IsNullable();

		bool IsConstant();

		bool IsAggregate();
    }
}
