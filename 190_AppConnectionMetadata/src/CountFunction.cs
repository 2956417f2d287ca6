namespace App.ConnectionMetadata {

  /// <summary> Represents the ANSI SQL 'count()' aggregate function type. </summary>
  internal sealed class CountFunction : AggregateFunction {

    /// <summary> Constructs a new instance of CountFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public CountFunction(bool allowsNulls) : base("COUNT", 11, allowsNulls) {}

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
