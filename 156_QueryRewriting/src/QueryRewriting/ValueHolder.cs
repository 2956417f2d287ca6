/*
 * Base holder for one value: any caller may read it, but only subclasses may replace it.
 */
namespace QueryRewriting {
  internal abstract class ValueHolder<TValue> {
    private TValue value;
    protected ValueHolder(TValue initialValue) {
      value=initialValue;
    }
    public TValue GetValue() {
      return value;
    }
    protected void SetValue(TValue newValue) {
      value=newValue;
    }
  }
}
