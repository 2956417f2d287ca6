/*
 * Holds the pieces of one parsed query as public, directly writable fields with no behaviour of
 * its own. Each string field except Name starts empty, and each list or map starts as a fresh
 * empty collection, so callers can add entries without checking for null.
 */
namespace QueryRewriting
{
	// I hold the parts of a parsed query.
	internal class JsonQueryState
	{
		/// <summary>
		/// Name is the only field without an initializer, so it stays null until a caller assigns
		/// it.
		/// </summary>
		public string Name;
		public string Alias = "";
		public string Condition = "";
		public ColumnList<string> Columns = new ColumnList<string>();
		public string Filter = "";
		public string Order = "";
		public string Group = "";
		public string Having = "";
		public PropertyDictionary<string, string> Parameters = new PropertyDictionary<string, string>();
		public ColumnList<string> Fields = new ColumnList<string>();
		/// <summary>
		/// This list and the other lists and maps typed on this class hold further query states, so
		/// one state can nest others to any depth.
		/// </summary>
		public ColumnList<JsonQueryState> Children = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Joins = new ColumnList<JsonQueryState>();
		public PropertyDictionary<string, JsonQueryState> Subqueries = new PropertyDictionary<string, JsonQueryState>();
		public ColumnList<JsonQueryState> Unions = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Sources = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Tables = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Items = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Scalars = new ColumnList<JsonQueryState>();
		public ColumnList<JsonQueryState> Nodes = new ColumnList<JsonQueryState>();
		public PropertyDictionary<string, ColumnList<string>> ColumnMap = new PropertyDictionary<string, ColumnList<string>>();
		public PropertyDictionary<string, string> Options = new PropertyDictionary<string, string>();

		public JsonQueryState()
		{
		}
	} // $end class
}
