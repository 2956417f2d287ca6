/*
 * Finds, at construction, groups of columns that the filters of a clause list relate as equal, for
 * later propagation of filters between them. For each clause it asks the source for a filter entry
 * and registers every key of that entry. Each key is then merged with the non-computed
 * column-category items of its context that name a different column. Groups with fewer than two
 * columns are pruned and may be printed when tracing is enabled. GetPropagator hands out the
 * groups, or null when none survive.
 */
using System;
using System.Collections.Generic;
using QueryEngine;

namespace QueryEngine
{
	internal class FilterPropagator : ItemList<FilterEntry>
	{
		private ColumnEquivalence equivalence;

		public FilterPropagator(ItemList<IQueryClause> clauses, FilterSource source, Emitter emitter)
		{
			BuildEquivalence(clauses, source, emitter);
		}

		private void BuildEquivalence(ItemList<IQueryClause> clauses, FilterSource source, Emitter emitter)
		{
			// With ExecModel.isTraceOn set, nothing is built and equivalence keeps its default of
			// null.
			if (ExecModel.isTraceOn)
			{
				return;
			}
			ColumnEquivalence result = null;
			ItemEnumerator<IQueryClause> clauseEnumerator = clauses.GetItemEnumerator();
			try
			{
				while (clauseEnumerator.MoveNext())
				{
					IQueryClause clause = clauseEnumerator.Current;
					// A null entry means the clause yields no usable filter, so the clause is
					// skipped.
					FilterEntry entry = source.GetFilterEntry(clause, -1, FilterOperator.And, emitter);
					if (entry == null)
					{
						continue;
					}
					SortedDictionary<ColumnKey, FilterContext>.KeyCollection.Enumerator keyEnumerator = entry.Keys.GetEnumerator();
					try
					{
						while (keyEnumerator.MoveNext())
						{
							ColumnKey key = keyEnumerator.Current;
							// Created lazily, so when no clause yields a key, result stays null
							// and equivalence ends up null.
							if (result == null)
							{
								result = new ColumnEquivalence();
							}
							// The self-merge registers the key even when no related column turns
							// up.
							result.MergeColumns(key, key);
							FilterContext context = entry.GetContext(key);
							ItemEnumerator<FilterGroup> groupEnumerator = context.GetGroupEnumerator();
							try
							{
								while (groupEnumerator.MoveNext())
								{
									FilterGroup group = groupEnumerator.Current;
									ItemEnumerator<FilterItem> itemEnumerator = group.GetItemEnumerator();
									try
									{
										while (itemEnumerator.MoveNext())
										{
											FilterItem item = itemEnumerator.Current;
											ColumnKey other = item.GetColumnKey();
											if (other.IsComputed())
											{
												continue;
											}
											// Only column-to-column items referring to a different
											// key are merged; for example, a filter t1.a = t2.b
											// under key t1.a gives the group {t1.a, t2.b}.
											if (item.GetCategory().Equals(ColumnCategory.Column) && key.CompareTo(other) != 0)
											{
												result.MergeColumns(other, key);
											}
										}
									}
									finally
									{
										if (itemEnumerator != null)
										{
											itemEnumerator.Dispose();
										}
									}
								}
							}
							finally
							{
								if (groupEnumerator != null)
								{
									groupEnumerator.Dispose();
								}
							}
						}
					}
					finally
					{
						keyEnumerator.Dispose();
					}
				}
			}
			finally
			{
				if (clauseEnumerator != null)
				{
					clauseEnumerator.Dispose();
				}
			}
			if (result != null)
			{
				// Pruning runs before tracing, so only groups of two or more columns are printed.
				result.PruneSmallSets();
				if (ExecModel.tracingEnabled)
				{
					if (result.Size() > 0)
					{
						System.Console.Out.WriteLine("Potential filter's propagation (equal columns) -->>");
					}
					ItemEnumerator<System.Collections.Generic.HashSet<ColumnKey>> setEnumerator = result.GetItemEnumerator();
					try
					{
						while (setEnumerator.MoveNext())
						{
							System.Collections.Generic.HashSet<ColumnKey> set = setEnumerator.Current;
							TextBuilder text = new TextBuilder();
							System.Collections.Generic.HashSet<ColumnKey>.Enumerator columnEnumerator = set.GetEnumerator();
							try
							{
								while (columnEnumerator.MoveNext())
								{
									ColumnKey column = columnEnumerator.Current;
									// Each group prints as a line of table.alias entries, each
									// followed by " : ".
									text.Append(column.GetTableName()).Append(".").Append(column.GetAttribute().GetAlias())
										.Append(" : ");
								}
							}
							finally
							{
								columnEnumerator.Dispose();
							}
							System.Console.Out.WriteLine(text);
						}
					}
					finally
					{
						if (setEnumerator != null)
						{
							setEnumerator.Dispose();
						}
					}
				}
				// A list emptied by pruning is stored as null, so callers see null both when
				// nothing was found and when only singletons were found.
				equivalence = ((result != null && result.Size() != 0) ? result : null);
			}
			else
			{
				equivalence = null;
			}
		}

		public ColumnEquivalence GetPropagator()
		{
			ColumnEquivalence result = equivalence;
			return result;
		}
	}
}
