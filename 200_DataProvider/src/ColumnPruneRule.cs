/*
 * Renames clashing output columns of a derived-table query by appending a count. ApplyRule casts
 * the node and hands it to Process, which returns other select kinds unchanged and runs
 * RenameDuplicates over the column list in place before setting it back; any exception lands in
 * Errors.
 */
using System;

namespace DataProvider
{
	internal sealed class ColumnPruneRule : NormalizationRule
	{
		public ColumnPruneRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.KQ,  context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try
			{
				ColumnPruneRule.Process((SelectStatement)node);
			}
			catch (Exception item)
            {
                Errors.Add(item);
            }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}

		private static SelectStatement Process(SelectStatement statement)
		{
			if (!(statement is DerivedTable))
			{
				return statement;
			}
			DerivedTable table = (DerivedTable)statement;
			ItemList2<SqlNode> columns = table.GetColumns();
			ColumnPruneRule.RenameDuplicates(columns, table.GetSourceTable());
			table.SetColumns(columns);
			return table;
		}

		private static void RenameDuplicates(ItemList2<SqlNode> columns, QualifiedName source)
		{
			// source is non-null here because Run calls ApplyRule only after Matches, and IsQuery
			// requires a source table.
			if (columns == null)
			{
				return;
			}
			// Walks from the last column back; later positions already hold their replacement
			// nodes when earlier columns are counted.
			for (int i = columns.GetCount() - 1; i >= 0; i--)
			{
				SqlNode column = columns.GetAt(i);
				if ((column is ColumnExpression && !(column is WildcardSource)) || column is FunctionCall)
				{
					string name = column.l();
					int count = 0;
					if (name != null)
					{
						for (int j = 0; j < columns.GetCount(); j++)
						{
							SqlNode other = columns.GetAt(j);
							if (j != i)
							{
								if (other.l() != null)
								{
									bool flag = false;
									// A same-named column counts when both Gk() aliases agree,
									// when the one side that has a Gk() alias agrees with the
									// source alias, or when neither side has one.
									if (StringSlicer.I(name, other.l()))
									{
										if (other.Gk() != null && column.Gk() != null)
										{
											string otherTable = other.Gk().GetAlias();
											string columnTable = column.Gk().GetAlias();
											if (StringSlicer.I(otherTable, columnTable))
											{
												flag = true;
											}
										}
										else if (other.Gk() != null)
										{
											string otherTable = other.Gk().GetAlias();
											string columnTable = source.GetAlias();
											if (StringSlicer.I(otherTable, columnTable))
											{
												flag = true;
											}
										}
										else if (column.Gk() != null)
										{
											string otherTable = column.Gk().GetAlias();
											string columnTable = source.GetAlias();
											if (StringSlicer.I(otherTable, columnTable))
											{
												flag = true;
											}
										}
										else
										{
											flag = true;
										}
									}
									if (flag)
									{
										count++;
									}
								}
							}
						}
					}
					if (count > 0)
					{
						// Example: if two other columns match the name "id", count is 2 and this
						// column is rebuilt as "id2"; columns with no match keep their node.
						string newName = name + count;
						if (column is ColumnExpression)
						{
							column = new ColumnExpression(column.Gk(), column.q(), newName, column.GL());
						}
						else if (column is NamedColumn)
						{
							column = new NamedColumn(column.q(), newName, ((NamedColumn)column).GP(), true, ((NamedColumn)column).Gc(), ((NamedColumn)column).U());
						}
						else if (column is FunctionCall)
						{
							column = new FunctionCall(column.q(), newName, ((FunctionCall)column).GP(), ((FunctionCall)column).Gc());
						}
						columns.SetAt(i, column);
					}
				}
			}
		}
    }
}
