/*
 * Uses key-column metadata from a data source to remove DISTINCT or GROUP BY from a single-table
 * SELECT when the keys show they cannot change the result. Nested commands are each visited by a
 * fresh visitor, and any exception from one is swallowed, so the walk goes on. Statements are
 * edited in place.
 */
using System;

namespace App.Interop
{
	internal sealed class SchemaVisitor : IStatementVisitor
	{
		/// <summary>
		/// May be null. Then no keys are known, and only the check that compares GROUP BY with the
		/// select list can drop DISTINCT.
		/// </summary>
		private DataSource dataSource;

		public SchemaVisitor(DataSource dataSource)
		{
			this.dataSource = dataSource;
		}

		public void VisitQuery(QueryNode query)
		{
			if (query.HasCommand())
			{
				ExecutableCommand command = query.GetCommand();
				try
				{
					command.Accept(new SchemaVisitor(dataSource));
				}
				catch (Exception)
				{
				}
			}

			if (query.HasSubquery())
			{
				QueryNode subquery = query.GetSubquery();
				VisitQuery(subquery);
			}

			if (query.HasBranch())
			{
				QueryBranch branch = query.GetBranch();
				VisitQuery(branch.GetQuery());
			}
		}

		/// <summary>
		/// Acts only on a SELECT that has DISTINCT or GROUP BY, simple columns, and a plain table
		/// source with no branch. Example: with key id, SELECT DISTINCT id, name FROM t names every
		/// key, so DISTINCT is dropped.
		/// </summary>
		public void VisitStatement(IStatement statement)
		{
			if (!(statement is SelectStatement))
				return;

			SelectStatement select = (SelectStatement)statement;
			if (!select.IsDistinct() && select.GetGroupBy().GetCount() == 0)
				return;
			if (!SetHelper.IsSimple(select.GetColumns()))
				return;

			QueryNode source = statement.GetSource();
			if (!source.IsTable() || source.HasBranch())
				return;

			ColumnDef[] columns = new ColumnDef[0];
			if (dataSource != null)
			{
				try
				{
					// If the lookup fails, columns stays the empty array, so there are no keys and
					// no key-based change.
					columns = dataSource.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetTable());
				}
				catch (Exception)
				{
				}
			}

			HeaderList<ColumnDef> keys = new HeaderList<ColumnDef>();
			foreach (ColumnDef column in columns)
			{
				if (column.IsKey())
					keys.Add(column);
			}

			IFilter<ColumnEntry> matcher = new ColumnMatcher<ColumnEntry>(keys);
			ItemCollection<ColumnEntry> found = new ItemCollection<ColumnEntry>();
			TreeWalker.Collect<ColumnEntry>(statement.GetColumns(), found, matcher);
			// The keys.GetCount() > 0 guard matters. Without it, a table with no known key would
			// give 0 == 0 and DISTINCT would be dropped. A key column named twice counts once.
			if (CountDistinctNames(found) == keys.GetCount() && keys.GetCount() > 0)
				select.SetDistinct(false);

			// Example: SELECT DISTINCT a, b ... GROUP BY a, b has every grouped column in the
			// select list, so DISTINCT is dropped. The loop stops at the first item that fails, so
			// matched equals the count only when every item passes.
			if (select.IsDistinct() && select.GetGroupBy().GetCount() > 0)
			{
				int matched = 0;
				foreach (LogicNode item in select.GetGroupBy())
				{
					if (!(item is ColumnEntry))
					{
						// Non-column GROUP BY items are not in the select list, so DISTINCT stays.
						break;
					}

					bool contained = false;
					ColumnEntry groupColumn = (ColumnEntry)item;
					foreach (ColumnEntry column in select.GetColumns())
					{
						if (StringHelper.EqualsIgnoreCase(groupColumn.GetText(), column.GetText()))
						{
							contained = true;
							break;
						}
					}

					if (!contained)
						break;
					matched++;
				}

				if (matched == select.GetGroupBy().GetCount())
					select.SetDistinct(false);
			}

			// Each GROUP BY column is swapped for the select-list column with the same text,
			// skipping placeholders. Non-column GROUP BY items are left out.
			ItemCollection<ColumnEntry> groupColumns = new ItemCollection<ColumnEntry>();
			for (int i = 0; i < select.GetGroupBy().GetCount(); i++)
			{
				LogicNode item = select.GetGroupBy().ItemAt(i);
				if (item is ColumnItem)
				{
					ColumnItem column = (ColumnItem)item;
					foreach (ColumnEntry entry in statement.GetColumns())
					{
						if (entry is Placeholder)
							continue;
						if (!(entry is ColumnItem))
							continue;
						if (StringHelper.EqualsIgnoreCase(entry.GetText(), column.GetText()))
						{
							column = (ColumnItem)entry;
							break;
						}
					}
					groupColumns.Add(column);
				}
			}

			found.Clear();
			TreeWalker.Collect<ColumnEntry>(groupColumns, found, matcher);
			if (CountDistinctNames(found) == keys.GetCount() && keys.GetCount() > 0 && select.GetHaving() == null)
				select.GetGroupBy().Clear();
		}

		public void VisitTerm(ColumnEntry term)
		{
		}

		/// <summary>
		/// If a predicate is both kinds, the ComparisonNode command is used, because it is read
		/// last.
		/// </summary>
		public void VisitPredicate(BoolNode predicate)
		{
			ExecutableCommand command = null;
			if (predicate is AtomicNode)
			{
				AtomicNode atomic = (AtomicNode)predicate;
				command = atomic.GetCommand();
			}

			if (predicate is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode)predicate;
				command = comparison.GetCommand();
			}

			if (command != null)
			{
				try
				{
					command.Accept(new SchemaVisitor(dataSource));
				}
				catch (Exception)
				{
				}
			}
		}

		public void VisitCompound(CompoundNode compound)
		{
			VisitQuery(QueryNode.From(compound.GetSource()).Where(compound.GetCondition()).Build());
		}

		/// <summary>
		/// Names are compared case-insensitively, so ID, id and name give 2.
		/// </summary>
		private static int CountDistinctNames(ItemCollection<ColumnEntry> entries)
		{
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			foreach (ColumnEntry entry in entries)
			{
				if (!names.Exists(name => StringHelper.EqualsIgnoreCase(name, entry.GetName())))
					names.Add(entry.GetName());
			}
			return names.Count;
		}

		internal sealed class ColumnMatcher<T> : IFilter<T> where T : ColumnEntry
		{
			private readonly HeaderList<ColumnDef> columns;

			public ColumnMatcher(HeaderList<ColumnDef> columns)
			{
				this.columns = columns;
			}

			/// <summary>
			/// Returns 0 for a ColumnItem whose name matches a key column in the list, and -1 for
			/// anything else.
			/// </summary>
			public int MatchColumn(T item)
			{
				if (!(item is ColumnItem))
					return -1;

				ColumnDef column = FindColumn(item.GetName());
				if (column == null)
					return -1;

				return column.IsKey() ? 0 : -1;
			}

			private ColumnDef FindColumn(string name)
			{
				foreach (ColumnDef column in columns)
				{
					if (StringHelper.EqualsIgnoreCase(name, column.GetName()))
						return column;
				}
				return null;
			}
		}
	}
}
