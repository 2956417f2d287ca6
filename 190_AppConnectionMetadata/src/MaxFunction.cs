namespace App.ConnectionMetadata {

  /// <summary> Represents the ANSI SQL 'max()' aggregate function type. </summary>
  internal sealed class MaxFunction : AggregateFunction {

    /// <summary> Constructs a new instance of MaxFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public MaxFunction(bool allowsNulls) : base("MAX", -99, allowsNulls) {}

    /// <summary> Executes an aggregate function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public override object Evaluate(EvalContext context, object[] args) {
      object result;
      bool e = args == null || !(args.Length > 0);
      if (!e) {
        result = args[0];
      } else {
        result = null;
      }
      return result;
    }
  }
}
