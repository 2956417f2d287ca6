/*
 * Counter whose value resets to the one given at construction; a clone starts from that initial
 * value and then takes the current value.
 */
namespace QueryEngine
{
	internal sealed class ValueCounter : CounterValue
	{
		private object initialValue;
		public ValueCounter(object value)
		: base(value)
		{
			this.initialValue = value;
		}
		public override CounterValue CloneCounter()
		{
			ValueCounter clone = new ValueCounter(this.initialValue);
			clone.SetValue(this.GetValue());
			return clone;
		}
		protected override void ResetValue()
		{
			this.SetValue(this.initialValue);
		}
	}
}
