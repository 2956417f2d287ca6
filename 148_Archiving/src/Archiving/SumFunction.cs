namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the SUM function.
  /// </summary>
  internal sealed class SumFunction : FunctionExpression
  {
    /// <summary>
    /// The result deduced type.
    /// </summary>
    private global::ColumnMetadata result;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public SumFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "SUM", parameters)
    { }

    /// <summary>
    /// Gets the result type, widening small integer types so the sum fits.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns the result type information.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // Small integer types are widened to hold a sum. For example, type 2 becomes 19, types 18
      // and 19 become 20, 14 becomes 11, and 10 and 11 become 12.
      if (this.result == null) {
        global::ColumnMetadata baseResult = base.GetResultType(eContext);
        int resultId = -1;

        switch (baseResult.ccc) {
          case 2:
            resultId = 19;
            break;
          case 18:
          case 19:
            resultId = 20;
            break;
          case 14:
            resultId = 11;
            break;
          case 10:
          case 11:
            resultId = 12;
            break;
        }

        // Types that are not widened keep the full base metadata, including length and scale.
        if (resultId == -1) {
          this.result = baseResult;
        }
        else {
          int[] lengthPrecisionScale = MetadataHelpers.ComputeColumnSizes(eContext.RW(), resultId, null, null, null, false);
          this.result = new global::ColumnMetadata(resultId, lengthPrecisionScale[0], lengthPrecisionScale[1], lengthPrecisionScale[2]);
        }
      }

      return this.result;
    }
  }
}
