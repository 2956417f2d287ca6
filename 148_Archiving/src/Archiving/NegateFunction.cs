namespace Archiving
{
  /// <summary>
  /// Negates a number.
  /// </summary>
  sealed class NegateFunction : FunctionExpression
  {
    global::ColumnMetadata result = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public NegateFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "NEGATE", parameters)
    { }

    /// <summary>
    /// Gets the result type, which is the type of the first parameter.
    /// </summary>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // The result type is that of the first parameter, looked up once and cached.
      if (this.result == null)
      {
        this.result = this.V(0).GetResultType(eContext);
      }
      return this.result;
    }
  }
}
