/*
 * Keeps a running total node beside the inherited value: Reset sets the total to zero as a double
 * and the value to null, and a clone gets the value plus a fresh constant holding the total's
 * value.
 */
namespace QueryEngine
{
	internal sealed class DoubleAccumulator : CounterValue
	{
		private IValueNode total;
		public DoubleAccumulator()
		: base(null)
		{
			this.Reset();
		}
		protected override void ResetValue()
		{
			this.total = new IntegerConstant((object)0d);
			this.SetValue(null);
		}
		public override CounterValue CloneCounter()
		{
			DoubleAccumulator clone = new DoubleAccumulator();
			clone.SetValue(this.GetValue());
			clone.total = new IntegerConstant(this.total.GetValue());
			return clone;
		}
		public IValueNode GetTotal()
		{
			return this.total;
		}
		public void SetTotal(IValueNode total)
		{
			this.total = total;
		}
	}
}
