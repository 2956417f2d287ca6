/*
 * Holds a list of JSON nodes and renders them one after another into one string, indented when
 * IndentOutput is set; output that is only "[]" or "{}" is returned as "".
 */
namespace QueryRewriting
{
	internal class JsonTextAccumulator
	{
		private RowValues nodes;
		
		protected internal bool writeNulls = false;
		
		protected internal bool quoteNames = false;
		
		protected internal bool IndentOutput = true;

		public JsonTextAccumulator()
		{
			nodes = new RowValues();
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			for (int index = 0; index < nodes.Count(); index++)
			{
				((JsonNode2)nodes.Get(index)).WriteTo("", builder, IndentOutput);
			}
			string text = builder.ToString();
			if (text.Equals("[]") || text.Equals("{}"))
			{
				return "";
			}
			return text;
		}
	}
}
