namespace App.ConnectionMetadata {

  /// <summary> Represents the 'count_big()' aggregate function type. </summary>
  internal sealed class CountBigFunction : AggregateFunction {

    /// <summary> Constructs a new instance of CountBigFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public CountBigFunction(bool allowsNulls) : base("COUNT_BIG", 12, allowsNulls) {}

    /// <summary> Executes an aggregate function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public override object Evaluate(EvalContext context, object[] args) {
      object result = 1;
      return result;
    }
  }
}
