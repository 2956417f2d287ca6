namespace QueryEngine {
	/// <summary>
	/// Describes a callable function: its name, argument count and limits, deterministic, aggregate
	/// and scalar flags, evaluation over arguments, and binding of parameter types.
	/// </summary>
	internal interface FunctionResult {
		object Evaluate(QueryEngine.EvaluationContext context, object[] arguments);
		QueryEngine.IParameterBinding BindArguments(QueryEngine.IParameterBinding[] bindings);
		string GetName();
		int GetArgumentCount();
		int GetMaxArgs();
		int GetMinArgs();
		bool IsDeterministic();
		bool IsAggregate();
		bool IsScalar();
	}
}
