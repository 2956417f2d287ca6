/*
 * Bundles a DatabaseInfo source with its grouped rows, bound parameters, filter and owning
 * connection, and picks the row group that the source reads.
 */
using System;
namespace cos160P
{
	internal class TableSource
	{
		public DatabaseInfo source;
		public RowList<HOT> items;
		public EntityMap<System.String, RowList<HOT>> groups;
		public RowList<BoundParameter> details;
		public CacheConnection owner;
		public AttributeMap filter;
		public System.Int32 index;
		public TableSource(System.Int32 index, DatabaseInfo source, EntityMap<System.String, RowList<HOT>> groups, RowList<BoundParameter> details, AttributeMap filter, CacheConnection owner)
		{
			this.index = index;
			this.source = source;
			this.groups = groups;
			// With exactly one group its rows are taken whatever the key; otherwise the key is
			// source.f().l in lower case, and items stays null when f() is null.
			if (groups.e() == 1)
			{
				NodeEnumerator enumerator = groups.R();
				while (enumerator.OC())
				{
					System.String item = (System.String)enumerator.Or();
					this.items = groups.N(item);
				}
			}
			else
			{
				if (source.f() != null)
				{
					System.String item = source.f().l.ToLower();
					this.items = groups.N(item);
				}
			}
			this.details = details;
			this.owner = owner;
			this.filter = filter;
		}
	}
}
