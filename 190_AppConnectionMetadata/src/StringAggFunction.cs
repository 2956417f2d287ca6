namespace App.ConnectionMetadata {
  /// <summary> Represents the T-SQL 'string_agg()' aggregate function type. </summary>
  internal sealed class StringAggFunction : AggregateFunction {

    /// <summary> Constructs a new instance of StringAggFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public StringAggFunction(bool allowsNulls) : base("STRING_AGG", 16, allowsNulls) {}

    /// <summary> Executes an aggregate function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public override object Evaluate(EvalContext context, object[] args) {
      object result = null;
      return result;
    }
  }
}
