/*
 * Maps each result column to the inner column at its own position, except that group terms
 * rejected by CacheQueryStatement.JsonFilter.JK get -1 and are computed or left null by ReadValue.
 */
namespace QueryEngine;

internal sealed class IndexedResultSet : PagedResultSet
{
	public IndexedResultSet(IResultSet inner, ColumnSpec spec, ConnectionBase connection) : base(inner, spec, connection, true)
	{
	}

	protected internal override void BuildColumnMap()
	{
		IReferenceList<INode> columns = this.ResultTable.vv();
		this.ColumnMaps = new PagedResultSet.ColumnSlot[columns.H()];
		int i = 0;
		int num = columns.H();
		while (i < num)
		{
			INode node = columns.r(i);
			bool isGroupTerm = node is IGroupTerm;
			if (isGroupTerm)
			{
				bool accepted = CacheQueryStatement.JsonFilter.JK(null, (IGroupTerm)node);
				if (!accepted)
				{
					this.ColumnMaps[i] = new PagedResultSet.ColumnSlot(-1, node.C());
					i++;
					continue;
				}
			}
			this.ColumnMaps[i] = new PagedResultSet.ColumnSlot(i, node.C());
			i++;
		}
	}
}
