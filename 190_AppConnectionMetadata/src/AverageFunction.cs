namespace App.ConnectionMetadata {

  /// <summary> Represents the ANSI SQL 'avg()' aggregate function type. </summary>
  internal sealed class AverageFunction : AggregateFunction {

    /// <summary> Constructs a new instance of AverageFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public AverageFunction(bool allowsNulls) : base("AVG", -99, allowsNulls) {}

    /// <summary> Executes an aggregate function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public override object Evaluate(EvalContext context, object[] args) {
      object result;
      bool e = args == null || !(args.Length > 0);
      if (!e) {
        result = FunctionBase.l.Gi(args[0], 0d);
      } else {
        result = 0;
      }
      return result;
    }
  }
}
