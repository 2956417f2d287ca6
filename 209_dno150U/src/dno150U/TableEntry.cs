/*
 * Holds the sixteen values that ListTablesOperation gathers for one table and writes as one output
 * row. The strings start empty, so AddStandardTables can call SearchType.Equals on a fresh entry
 * before anything is assigned; both flags start false.
 */
namespace dno150U
{
    internal sealed class TableEntry
    {
        public string Name = "";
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
    }
}
