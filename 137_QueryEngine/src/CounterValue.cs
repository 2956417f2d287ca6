/*
 * Base for counters that keep a long tally beside the inherited IntegerConstant value; Reset
 * clears both through the subclass ResetValue hook.
 */
namespace QueryEngine
{
	internal abstract class CounterValue : IntegerConstant
	{
		private long count = 0L;
		protected CounterValue(object value)
		: base(value, -99, false)
		{
		}
		public CounterValue CloneWithCount()
		{
			CounterValue clone = this.CloneCounter();
			// Subclasses cannot reach the private count, so it is copied onto their clone here.
			clone.count = this.count;
			return clone;
		}
		public void Reset()
		{
			this.count = 0L;
			this.ResetValue();
		}
		public void Increment()
		{
			this.count++;
		}
		public long GetCount()
		{
			return this.count;
		}
		protected void ClearCount()
		{
			this.count = 0L;
		}
		protected abstract void ResetValue();
		public abstract CounterValue CloneCounter();
	}
}
