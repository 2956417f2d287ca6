namespace ConnectionProperties
{
	/// <summary>
	/// Public, unlike most contracts here, which default to internal.
	/// </summary>
	public interface IEvaluator
	{
		object Evaluate(object left, object right, BinaryOperator op);
    }
}
