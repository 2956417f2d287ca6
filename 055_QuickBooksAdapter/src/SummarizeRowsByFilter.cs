/*
 * Same shape as the column variant but under the tag SummarizeRowsBy. It holds one
 * SummarizeRowsByOption, reports inactive for None, passes the option text to wX, and lets
 * SummarizeRowsByOption.Parse do all validation in its own Parse.
 */
namespace QuickBooksAdapter
{
	internal sealed class SummarizeRowsByFilter : TagElement
	{
		private SummarizeRowsByOption option = SummarizeRowsByOption.None;

		public SummarizeRowsByFilter(SummarizeRowsByOption option) : base("SummarizeRowsBy")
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

		public static SummarizeRowsByFilter Parse(string name)
		{
			SummarizeRowsByFilter result = new SummarizeRowsByFilter(SummarizeRowsByOption.Parse(name));
			return result;
		}

		public SummarizeRowsByOption GetOption()
		{
			SummarizeRowsByOption result = this.option;
			return result;
		}
	}
}
