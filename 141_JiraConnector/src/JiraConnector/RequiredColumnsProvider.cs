/*
 * Returns the referenced table's columns marked criteriarequirednonkeycolumn, as built by
 * JiraTableBase.BuildFieldList.
 */
namespace JiraConnector
{
	internal class RequiredColumnsProvider : ColumnProviderBase
	{
		public override ColumnList<ColumnDescriptor> GetRequiredColumns(rT a, ColumnRequest b)
		{
			TableReference d = b.yb();
			ColumnList<ColumnDescriptor> e = JiraTableBase.BuildFieldList(a, d, "criteriarequirednonkeycolumn");
			return e;
		}
	}
}
