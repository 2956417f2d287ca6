/*
 * Serializes its list of JsonNode items into one string, with each node written from an empty
 * prefix into a shared buffer.
 */
namespace QuickBooksAdapter
{
	/// <summary>
	/// The base for the model based JSON Stream
	/// </summary>
	internal class JsonFragmentBuilder
	{
		private LineItemList Nodes;
		protected internal bool SkipNulls = false;
		protected internal bool PrettyPrint = false;
		protected internal bool IncludeRoot = true;
		public JsonFragmentBuilder() : base()
		{
			Nodes = new LineItemList();
		}
		public override string ToString()
		{
			QbXmlBuffer buffer = new QbXmlBuffer();
			for (int index = 0; index < Nodes.Count(); index++)
			{
				((JsonNode)Nodes.Get(index)).Write("", buffer, IncludeRoot);
			}
			// A lone empty array or object yields an empty string rather than "[]" or "{}".
			bool hasContent = !buffer.ToString().Equals("[]") && !buffer.ToString().Equals("{}");
			string result;
			if (!hasContent)
			{
				result = "";
			}
			else
			{
				result = buffer.ToString();
			}
			return result;
		}
	}

}
