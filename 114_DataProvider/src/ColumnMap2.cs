/*
 * Splits a result set's column list into two arrays of PathNode paths: IdColumns and DataColumns.
 * Each path keeps its position in the column list in Index. Build reads the query table and
 * columns from a CacheScope. CollectColumns sorts each column by its name and by which table it
 * comes from.
 */
namespace DataProvider
{
	/// <summary>
	/// Utility class for extracting joined documents.
	/// </summary>
	internal sealed class ColumnMap2
	{
		public readonly PathNode[] IdColumns;
		public readonly PathNode[] DataColumns;

		private ColumnMap2(PathNode[] leftMatchColumns, PathNode[] rightMatchColumns)
		{
			IdColumns = leftMatchColumns;
			DataColumns = rightMatchColumns;
		}

		/// <summary>
		/// A method to build matching MDB document collection 
		/// criteria pertaining to result set metadata.
		/// </summary>
		public static ColumnMap2 Build(CacheScope metadata)
		{
	        TableRef cmd = metadata.GetTable();
	        ItemList<PathNode> leftMatch = new ItemList<PathNode>();
	        ItemList<PathNode> rightMatch = new ItemList<PathNode>();

	        CollectColumns(metadata.GetColumns(), cmd, leftMatch, rightMatch);
	        ColumnMap2 res = new ColumnMap2(leftMatch.ToArray(), rightMatch.ToArray());

	        return res;
		}

		/// <summary>
		/// A method to build matching MDB document collection 
		/// criteria pertaining to result set metadata.
		/// </summary>
		private static void CollectColumns(Collection<ColumnDefinition> columndescs, TableRef cmd, ItemList<PathNode> leftMatch, ItemList<PathNode> rightMatch)
		{
			for (int j = 0; j < columndescs.Count(); j++)
	        {
	            ColumnDefinition desc = columndescs.Get(j);
	            PathNode columnSpec;

	            // The "_index" column goes to the data side.
	            if (desc.Equals("_index"))
	            {
	                columnSpec = PathNode.ParseDotted("_index", "_index");
	                // Index records j, the column's position in the metadata list, so each path
	                // can be matched back to its column after the split.
	                columnSpec.Index = j;
	                rightMatch.Add(columnSpec);
	            }
	            else if (desc.Equals("P_id"))
	            {
	                // A column equal to "P_id" is looked up as the document path "_id" and goes to
	                // the id side.
	                columnSpec = PathNode.ParseDotted("_id", "_id");
	                columnSpec.Index = j;
	                leftMatch.Add(columnSpec);
	            }
	            else
	            {
	                // Expression columns are parsed from their alias for both path and alias.
	                // Plain columns parse their name as the path.
	                if (desc is ColumnExpression2)
	                {
	                    columnSpec = PathNode.ParseDotted(desc.GetAlias(), desc.GetAlias());
	                }
	                else
	                {
	                    columnSpec = PathNode.ParseDotted(desc.GetName(), desc.GetAlias());
	                }
	                columnSpec.Index = j;
	                if (desc.GetTable() != null)
	                {
	                    TableRef db = desc.GetTable();
	                    // A column whose table name matches the query table by NameEquals is data.
	                    // A column from any other table is an id column.
	                    if (NameUtil.NameEquals(db.GetName(), cmd.GetName()))
	                    {
	                        rightMatch.Add(columnSpec);
	                    }
	                    else
	                    {
	                        leftMatch.Add(columnSpec);
	                    }
	                }
	                else
	                {
	                    // A column with no table is treated as belonging to the query table.
	                    rightMatch.Add(columnSpec);
	                }
	            }
	        }
		}
	}


}
