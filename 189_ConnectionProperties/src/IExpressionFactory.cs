namespace ConnectionProperties
{
	/// <summary>
	/// Public. CreateNamed takes a name, an arity and a type name.
	/// </summary>
	public interface IExpressionFactory
	{
		IExpressionEvaluator CreateExpression(FunctionCall2 call);

		IExpressionEvaluator CreateNamed(string name, int arity, string typeName);

		void Register(IExpressionEvaluator evaluator);

		bool Matches(FilterBuilder nodeId, FunctionCall2 call);
    }
}
