/*
 * Builds a value with number 40: an address at index 0, a timeout at 1 and an optional selector
 * filter at 7.
 */
namespace Compression
{
	internal sealed class TargetSection : AmqpValue
	{
		public TargetSection()
		{
			this.m(AmqpValue.l(40L));
			this.T(192);
		}

		public void SetAddress(string value)
		{
			this.w(AmqpValue.i(value), 0);
		}

		public void SetTimeout(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetFilter(string value)
		{
			this.w(this.CreateSelectorFilter(value), 7);
		}

		/// <summary>
		/// The filter is a two-entry value in format 193. Its first entry is the key "selector",
		/// and its second is the selector string tagged with the number 77567109365764.
		/// </summary>
		private AmqpValue CreateSelectorFilter(string selector)
		{
			AmqpValue filter = new AmqpValue();
			filter.T(193);
			filter.w(AmqpValue.o("selector"), 0);
			AmqpValue selectorValue = AmqpValue.i(selector);
			selectorValue.m(AmqpValue.l(77567109365764L));
			filter.w(selectorValue, 1);
			return filter;
		}
	}
}
