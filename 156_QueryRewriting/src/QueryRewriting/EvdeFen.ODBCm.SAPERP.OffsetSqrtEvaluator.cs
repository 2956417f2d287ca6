/*
 * Combines OffsetEvaluator's counter-minus-one long value with an object value read through Step:
 * the square root of the accumulated value, or null when it is empty.
 */
namespace QueryRewriting {

  /// <summary>
  /// 標準偏差を処理します
  /// </summary>
  internal class OffsetSqrtEvaluator : OffsetEvaluator {

    public OffsetSqrtEvaluator(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) {
    }

    /// <summary>
    /// 分散平方根を計算して、標準偏差の遅延を評価します。
    /// </summary>
    protected override object ReadObjectValue(IObjectHolder2 value) {
      object result = this.Step(value);
      return result;
    }
  }
}
