/*
 * Calls OX() on the node's context. Then, for each definition column that has an owner, it sets
 * the first element of the array returned by that owner's G() to null.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ColumnNameClearer : RewriteStep
	{
		public ColumnNameClearer(RewriteStep parent, ValueList<Exception> errors) : base(parent, errors)
		{
		}

		public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
		{
			node.GetContext().OX();
			ColumnCollection<NamedReference> columns = node.GetDefinitionColumns();
			using (ListEnumerator<NamedReference> enumerator = columns.N())
			{
				while (enumerator.MoveNext())
				{
					NamedReference column = enumerator.Current;
					if (column.GetOwner() != null)
					{
						MappingSpec owner = column.GetOwner();
						string[] parts = owner.G();
						parts[0] = null;
					}
				}
			}
		}
	}
}
