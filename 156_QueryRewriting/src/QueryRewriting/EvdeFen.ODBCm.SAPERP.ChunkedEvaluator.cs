/*
 * Aggregates by appending each non-empty input to a ConcatState, which SelectRow creates fresh
 * when the index is past the end of the rows.
 */
namespace QueryRewriting {

  internal class ChunkedEvaluator : WindowFunction {

    public ChunkedEvaluator(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) {
    }

    protected override AggregateState SelectRow(IItemList rows, int index, bool flag) {
      AggregateState state = rows.Count <= index ? new ConcatState() : (AggregateState)rows.GetItemAt(index);
      return state;
    }

    /// <summary>
    /// 累積フィールド値を計算します。
    /// </summary>
    protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 value) {
      IObjectHolder2 result;
      // Both branches return the same state object, so an empty input leaves the row's state
      // unchanged but still returns it.
      if (!value.IsHeldObjectEmpty()) {
        ((ConcatState)state).Append(value, this.GetOwner().GetArgValues(), this.GetContext());
        result = state;
      } else {
        result = state;
      }

      return result;
    }

    public override int GetFunctionId() {
      const int id = 16;
      return id;
    }
  }
}
