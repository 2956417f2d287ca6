/*
 * Accumulator that remembers its constructor value: ResetInternal restores it, and CreateBlank
 * returns a copy holding both that initial value and the current one.
 */
namespace DataProvider
{
  internal class ValueWrapper : Accumulator
  {
    object initialValue;

    public ValueWrapper(object value) : base(value)
    {
      this.initialValue = value;
    }

    protected override Accumulator CreateBlank()
    {
      ValueWrapper copy = new ValueWrapper(this.initialValue);
      copy.SetValue(this.GetValue());
      return copy;
    }

    protected override void ResetInternal()
    {
      this.SetValue(this.initialValue);
    }
  }
}
