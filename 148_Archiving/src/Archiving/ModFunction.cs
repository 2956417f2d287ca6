namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the MOD function.
  /// </summary>
  sealed class ModFunction : FunctionExpression
  {
    /// <summary>
    /// The expression result
    /// </summary>
    private global::ColumnMetadata result = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public ModFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "MOD", parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      object res = base.Evaluate(eContext, row);

      if (res == null)
        return null;

      global::ColumnMetadata eRes = this.GetResultType(eContext);

      return eContext.Ri().Wv(res, eRes.ccc, eRes.i, null);
    }

    /// <summary>
    /// Checks the input types and returns the result type code.
    /// </summary>
    /// <returns>Returns the result type code.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // Type 8 wins over 7, which wins over 15; otherwise only the second argument's integer type
      // decides. For example, MOD(bigint, int) gets type 11 from the second argument.
      if (this.result == null) {
        int id1 = this.V(0).GetResultType(eContext).ccc;
        int id2 = this.V(1).GetResultType(eContext).ccc;

        int resultId = -99;

        if (id1 == 8 || id2 == 8) {
          resultId = 8;
        }
        else if (id1 == 7 || id2 == 7) {
          resultId = 7;
        }
        else if (id1 == 15 || id2 == 15) {
          resultId = 15;
        }
        else if (id2 == 20) {
          resultId = 20;
        }
        else if (id2 == 12) {
          resultId = 12;
        }
        else if (id2 == 19) {
          resultId = 19;
        }
        else if (id2 == 11) {
          resultId = 11;
        }
        else if (id2 == 18) {
          resultId = 18;
        }
        else if (id2 == 10) {
          resultId = 10;
        }
        else if (id2 == 2) {
          resultId = 2;
        }
        else if (id2 == 14) {
          resultId = 14;
        }

        // Any pairing outside these codes, for example strings, is rejected when the type is
        // deduced.
        if (resultId == -99)
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Invalid MOD expression.", new object[0]);

        // Size, precision and scale are computed from the chosen type code alone.
        int[] lengthPrecisionScale = MetadataHelpers.ComputeColumnSizes(eContext.RW(), resultId, null, null, null, false);
        this.result = new global::ColumnMetadata(resultId, lengthPrecisionScale[0], lengthPrecisionScale[1], lengthPrecisionScale[2]);
      }

      return this.result;
    }
  }
}
