/*
 * Holds one listed table's names, ids, search settings and schema location, plus comma-separated
 * join column and criteria lists; every field starts empty or false, and WriteTables writes a null
 * join list as an empty string.
 */
namespace NetSuiteConnector {
	internal sealed class TableEntry {
		public string TableName = "";
		public string InternalId = "";
		public string ScriptId = "";
		public bool IsCustom = false;
		public string SchemaFile = "";
		public string NamespaceUri = "";
		public string SearchType = "";
		public string SearchName = "";
		public string ListName = "";
		public string SubType = "";
		public string CostingMethod = "";
		public bool IsHidden = false;
		public string JoinColumnNames = "";
		public string JoinColumnTypes = "";
		public string JoinCriteriaNames = "";
		public string JoinCriteriaTypes = "";
	}
}
