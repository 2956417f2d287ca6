/*
 * Reuses ArithmeticEvaluator's accumulation but reports the state's counter minus one as its long
 * value, e.g. 5 becomes 4.
 */
namespace QueryRewriting {

  internal class OffsetEvaluator : ArithmeticEvaluator {

    public OffsetEvaluator(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) {
    }

    protected override long ReadLongValue(AggregateState state) {
      long result = state.GetCounter() - 1;
      return result;
    }
  }
}
