/*
 * Wraps one SummarizeRowsByOption under the tag SummarizeColumnsBy. It is inactive when the option
 * is None and otherwise passes the option's text to the writer's wX. Parse builds it through
 * SummarizeRowsByOption.Parse, which throws on null or unknown names.
 */
namespace QuickBooksAdapter
{
	internal sealed class SummarizeColumnsByFilter : TagElement
	{
		private SummarizeRowsByOption option = SummarizeRowsByOption.None;

		public SummarizeColumnsByFilter(SummarizeRowsByOption option) : base("SummarizeColumnsBy")
		{
			this.option = option;
		}

		public override bool IsActive()
		{
			bool result = this.option != SummarizeRowsByOption.None;
			return result;
		}

		protected override void WriteBody(QbXmlBuffer writer)
		{
			writer.wX(this.option.GetValue());
		}

		public SummarizeRowsByOption GetOption()
		{
			SummarizeRowsByOption result = this.option;
			return result;
		}

		public static SummarizeColumnsByFilter Parse(string name)
		{
			SummarizeColumnsByFilter result = new SummarizeColumnsByFilter(SummarizeRowsByOption.Parse(name));
			return result;
		}
	}
}
