/*
 * Holds one table's description, filled in by RecordSchemaBuilder. Every string starts empty and
 * every flag false.
 */
namespace NetSuiteConnector
{
	internal sealed class TableSearch
	{
		public string TableName = "";
		/// <summary>
		/// Lowercased TableName, set by AddTable and used for duplicate checks and sort order.
		/// </summary>
		public string LookupKey = "";
		public string InternalId = "";
		public string ScriptId = "";
		public string SchemaFile = "";
		public string NamespaceUri = "";
		public string SearchType = "";
		public string SearchName = "";
		public string ListName = "";
		public string SubType = "";
		public string CostingMethod = "";
		public string JoinColumnNames = "";
		public string JoinColumnTypes = "";
		public string JoinCriteriaNames = "";
		public string JoinCriteriaTypes = "";
		public bool IsCustomTable = false;
		public bool IsHidden = false;
		public bool SupportsGetDeleted = false;

		public TableSearch()
		{
		}
	}
}
