/*
 * Base for filters built from an ordered list of chain links. It stores the links, lets callers
 * append or replace them, and forwards value requests to the subclass's row methods. SetBinding
 * asks the subclass for a column definition against a schema and caches it. ResultSetAt returns
 * that cached column, or a fresh default column for the index when no binding has happened yet.
 */
namespace QueryEngine
{
	internal abstract class ChainedFilterBase : FilterBase
	{
		/// <summary>
		/// Created lazily by GetFilters, so callers of GetFilters never receive null.
		/// </summary>
		private ItemList<ChainLink> filters;

		private ColumnDefinition boundColumn;

		internal ChainedFilterBase(IGroupTerm term, string name, IElementNode parent)
			: base(name, parent)
		{
			base.Visit(term);
		}

		protected abstract ColumnDefinition BuildResultSet(ISchemaTable schema);

		protected abstract INodeItem GetValueRow(ValueKey key);

		protected abstract INodeItem GetValueRowFor(ValueKey key);

		protected override ColumnDefinition ResultSetAt(int index, int position)
		{
			ColumnDefinition result = ((boundColumn == null) ? this.CreateDefaultColumn(index) : boundColumn);
			return result;
		}

		/// <summary>
		/// A null oldLink appends newLink. Otherwise only the first link that is the same reference
		/// as oldLink is replaced, and with no match the list is unchanged.
		/// </summary>
		public override void ReplaceFilter(ChainLink oldLink, ChainLink newLink)
		{
			ItemList<ChainLink> links = GetFilters();
			if (oldLink == null)
			{
				links.Add(newLink);
				return;
			}
			for (int i = 0; i < links.Size(); i++)
			{
				ChainLink link = links.Get(i);
				if (link == oldLink)
				{
					links.Set(i, newLink);
					break;
				}
			}
		}

		public override ItemList<ChainLink> GetFilters()
		{
			ItemList<ChainLink> result;
			if (filters == null)
			{
				filters = new ItemList<ChainLink>();
			}
			result = filters;
			return result;
		}

		/// <summary>
		/// Returns true for an empty list, and false at the first link without an expression.
		/// </summary>
		public override bool AreAllValid()
		{
			ItemEnumerator<ChainLink> enumerator = GetFilters().GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IElementNode node = enumerator.Current;
					if (!node.HasExpression())
					{
						return false;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return true;
		}

		public override void SetBinding(ISchemaTable schema)
		{
			// Each call rebuilds and replaces the cached column, so binding again to a new schema
			// updates ResultSetAt.
			boundColumn = this.BuildResultSet(schema);
		}

		protected override INodeItem GetValue(ValueKey key)
		{
			INodeItem result = this.GetValueRow(key);
			return result;
		}

		public override INodeItem GetValueFor(ValueKey key)
		{
			INodeItem result = this.GetValueRowFor(key);
			return result;
		}
	}
}
