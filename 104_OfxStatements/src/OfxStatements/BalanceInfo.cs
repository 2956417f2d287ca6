/*
 * Holds one balance entry (name, description, value and balance type) read from a response and
 * formats its value for display. Read requires NAME, DESC, VALUE and BALTYPE and maps BALTYPE to
 * an index into the shared type tables. It also keeps the request so that GetValue can format
 * dollar amounts through its FormatCurrency.
 */
namespace OfxStatements
{
	internal sealed class BalanceInfo : OfxElement
	{
		private TextBuffer tag = new TextBuffer();
		private TextBuffer description = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		/// <summary>
		/// These shared tables are refilled by every constructor call. Index 0 is DOLLAR, 1 is
		/// PERCENT and 2 is NUMBER, while 255 marks OTHER.
		/// </summary>
		private static string[] TypeTags = new string[3];
		private static string[] TypeLabels = new string[3];
		private TextBuffer value = new TextBuffer();
		private int typeIndex = 255;
		private OfxRequest request = null;
		public BalanceInfo()
		{
			int a = 0;
			BalanceInfo.TypeTags[a] = "DOLLAR";
			BalanceInfo.TypeLabels[a++] = "Dollar";
			BalanceInfo.TypeTags[a] = "PERCENT";
			BalanceInfo.TypeLabels[a++] = "Percent";
			BalanceInfo.TypeTags[a] = "NUMBER";
			BalanceInfo.TypeLabels[a++] = "Number";
		}
		public void Read(OfxReader a, OfxRequest b)
		{
			TextBuffer c = new TextBuffer();
			this.request = b;
			this.tag.Set(a.GetTagName());
			OfxElement.WriteElement(a, "NAME", this.name);
			OfxElement.WriteElement(a, "DESC", this.description);
			OfxElement.WriteElement(a, "VALUE", this.value);
			OfxElement.WriteElement(a, "BALTYPE", c);
			// A BALTYPE that is neither OTHER nor one of the three tags leaves typeIndex
			// unchanged, which is 255 for a freshly built instance.
			bool m = c.Matches("OTHER");
			if (m)
			{
				this.typeIndex = 255;
			}
			else
			{
				for (int j = 0; j < 3; j++)
				{
					m = c.Matches(BalanceInfo.TypeTags[j]);
					if (m)
					{
						this.typeIndex = j;
						break;
					}
				}
			}
		}
		public string GetTypeTag()
        {
			string a = this.tag.GetString();
			return a;
		}
		public string GetDescription()
        {
			string a = this.description.GetString();
			return a;
		}
		public string GetName()
        {
			string a = this.name.GetString();
			return a;
		}
		public string GetTypeLabel()
        {
			string a;
			bool b = this.typeIndex == 255;
			if (b)
			{
				a = "Other";
			}
			else
			{
				a = BalanceInfo.TypeLabels[this.typeIndex];
			}
			return a;
		}
		/// <summary>
		/// Only dollar values are formatted as currency, and only when Read supplied a request.
		/// Percent, number and other values are returned as read.
		/// </summary>
		public string GetValue()
        {
			string a;
			bool b = this.typeIndex == 0;
			if (b)
			{
				b = this.request == null;
				if (b)
				{
					a = "";
				}
				else
				{
					a = this.request.FormatCurrency(this.value.GetString());
				}
			}
			else
			{
				a = this.value.GetString();
			}
			return a;
		}
	}
}
