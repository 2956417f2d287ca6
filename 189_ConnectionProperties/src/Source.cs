/*
 * Source terminus, descriptor 40, with address at field 0, durability at 1 and an optional
 * selector filter at 7.
 */
namespace ConnectionProperties
{
	internal sealed class Source : DescribedValue
	{
		public Source()
		{
			this.SetDescriptor(DescribedValue.FromULong(40L));
			this.SetFormatCode(192);
		}
		public void SetAddress(string address)
		{
			base.SetField(DescribedValue.FromString(address), 0);
		}
		public void SetDurable(long durability)
		{
			base.SetField(DescribedValue.FromUInt(durability), 1);
		}
		public void SetSelector(string sel)
		{
			base.SetField(this.BuildSelectorFilter(sel), 7);
		}
		/// <summary>
		/// Builds a one-entry map, format 193 with no descriptor of its own, keyed by the symbol
		/// "selector" whose value is the selector text under a fixed numeric descriptor.
		/// </summary>
		private DescribedValue BuildSelectorFilter(string s)
		{
			DescribedValue filter = new DescribedValue();
			filter.SetFormatCode(193);
			filter.SetField(DescribedValue.FromSymbol("selector"), 0);
			DescribedValue selector = DescribedValue.FromString(s);
			selector.SetDescriptor(DescribedValue.FromULong(77567109365764L));
			filter.SetField(selector, 1);
			return filter;
		}
	}
}
