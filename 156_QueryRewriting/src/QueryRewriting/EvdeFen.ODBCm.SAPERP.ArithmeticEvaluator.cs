/*
 * Keeps a running value per aggregate row. SelectRow supplies a LastValueState, and Compute
 * updates that state's current value from each input and the next count. Compute then folds the
 * product of the deltas before and after that update into the state's held object. ReadObjectValue
 * returns the held object as is, and Step gives a square-root reading of it for subclasses.
 */
using System;

namespace QueryRewriting {

  internal class ArithmeticEvaluator : CachedTypeFunction {

    public ArithmeticEvaluator(AggregateExpression expression, ColumnInfo2 column, IWriterCursor cursor) : base(expression, column, cursor) {
    }    

    protected override AggregateState SelectRow(IItemList rows, int index, bool flag) {
      // Any index at or beyond rows.Count yields a new empty LastValueState instead of reading the
      // list.
      AggregateState state = rows.Count <= index ? new LastValueState() : (AggregateState)rows.GetItemAt(index);
      return state;
    }

    protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 value) {
      LastValueState current = (LastValueState)state;
      // count is the state's counter plus one for the row being added; delta is taken before the
      // current value is updated and newDelta after.
      long count = current.GetCounter();
      count = count + 1;
      IObjectHolder2 mean = current.GetCurrent();
      IObjectHolder2 delta = NodeBase.N(value, mean, this.GetContext());
      mean = NodeBase.k(mean, NodeBase.t(delta, count), this.GetContext());
      current.SetCurrent(mean);
      IObjectHolder2 newDelta = NodeBase.N(value, mean, this.GetContext());
      object left = delta.GetHeldObject();
      object right = newDelta.GetHeldObject();
      IObjectHolder2 product;
      // Decimal arithmetic is kept only when both deltas are Decimal; otherwise both are taken as
      // double, e.g. 2m and 0.5 give the double 1.0.
      bool subExpr = !(left is Decimal) || !(right is Decimal);
      if (!subExpr) {
        product = new ValueNode2((Decimal)(left) * (Decimal)(right));
      } else {
        double leftValue = (left is Decimal) ? Decimal.ToDouble((Decimal)(left)) : (double)(left);
        double rightValue = (right is Decimal) ? Decimal.ToDouble((Decimal)(right)) : (double)(right);
        product = new ValueNode2(leftValue * rightValue);
      }

      // The first product becomes the held object directly; later products are combined with the
      // existing held value through NodeBase.k.
      state.SetHeldObject(state.IsHeldObjectEmpty() ? product.GetHeldObject() : NodeBase.k(state, product, this.GetContext()).GetHeldObject());
      state.Increment();
      IObjectHolder2 result = state;
      return result;
    }

    protected override object ReadObjectValue(IObjectHolder2 value) {
      object result = value.GetHeldObject();
      return result;
    }

    /// <summary>
    /// Math.Sqrt() 関数を使用して、平方根を計算します。
    /// </summary>
    protected object Step(IObjectHolder2 value) {
      object result;
      // An empty holder yields null; a Decimal is rooted through double and converted back, so it
      // keeps only double precision.
      bool subExpr = !value.IsHeldObjectEmpty();
      if (!subExpr) {
        result = null;
      } else {
        object held = value.GetHeldObject();
        subExpr = !(held is Decimal);
        if (!subExpr) {
          result = (Decimal)(System.Math.Sqrt(Decimal.ToDouble((Decimal)(held))));
        } else {
          result = System.Math.Sqrt((double)(held));
        }
      }

      return result;
    }
  }
}
