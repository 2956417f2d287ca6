/*
 * Builds a select list for a statement's source table: one ColumnExpression for each row from
 * lookup.GetPrimaryRows whose AllowBatch() is true, with GetPassword() passed as both arguments.
 */
namespace DataProvider
{
	internal class SelectListBuilder : IBlockLoader
	{
		public SelectListBuilder()
		{
		}
		
		public virtual ItemList2<SqlNode> BuildSelectList(ILookupProvider lookup, ColumnSchemaRow schema)
		{
			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
			QualifiedName table = schema.GetSourceTable();
			ConnectionSettings5[] rows = lookup.GetPrimaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());
			foreach (ConnectionSettings5 row in rows)
			{
				string name = row.GetPassword();
				if (row.AllowBatch())
				{
					columns.Add(new ColumnExpression(name, name));
				}
			}
			return columns;
		}
	}
}
