/*
 * One node of a string-valued tree with parent and child links, a Title starting null, and
 * attribute and custom-field maps.
 */
namespace NetSuiteConnector
{
	internal sealed class ConfigTreeNode
	{
		public TypedList<ConfigTreeNode> Children = new TypedList<ConfigTreeNode>();

		public ColumnCache<string, string> CustomFieldParams = new ColumnCache<string, string>();

		public ColumnCache<string, string> Attributes = new ColumnCache<string, string>();

		public string Title = null;

		public string Value = "";

		public string Description = "";

		public ConfigTreeNode Parent = null;
	}
}
