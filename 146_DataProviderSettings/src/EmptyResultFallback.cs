/*
 * In the Select stage, Rewrite drops FunctionNode items unless keepParameters is set. When that
 * leaves nothing, or the list was empty to begin with, it supplies one replacement item. That item
 * is a column of the statement's sK() table taken from dataSource, or a COLUMN0 expression with
 * the integer constant 1.
 */
namespace DataProviderSettings
{
	internal sealed class EmptyResultFallback : FilterRewriterBase
	{
		private IDataSource dataSource;

		private bool keepParameters;

		private ParsedStatement statement;

		public EmptyResultFallback(ParsedStatement statement, bool keepParameters, IDataSource dataSource)
		{
			this.statement = statement;
			this.keepParameters = keepParameters;
			this.dataSource = dataSource;
		}

		protected override ColumnList<T> Rewrite<T>(ColumnList<T> items)
		{
			ColumnList<T> result;
			if (this.avv != ExecutionStage.Select)
			{
				result = items;
			}
			else
			{
				if (!(this.avx.L() || this.avx.T().V == ExecutionStage.None))
				{
					result = items;
				}
				else
				{
					ColumnList<T> list = new ColumnList<T>();
					bool removed = false;
					bool flag2;
					using (var enumerator = items.M())
					{
						while (enumerator.MoveNext())
						{
							T item = enumerator.get_Current();
							flag2 = item is FunctionNode && !this.keepParameters;
							if (flag2)
							{
								removed = true;
							}
							else
							{
								list.Add(item);
							}
						}
					}
					// Example: [FunctionNode f, ColumnNode c] with keepParameters false gives [c].
					// [c] alone returns the original list. [f] alone or an empty list falls
					// through to the replacement item below.
					flag2 = (removed || items.W() == 0);
					if (!flag2)
					{
						result = items;
					}
					else
					{
						flag2 = (list.W() > 0);
						if (flag2)
						{
							result = list;
						}
						else
						{
							TableIdentifier table = this.statement.GetStatement().sK();
							flag2 = (this.dataSource == null);
							if (flag2)
							{
								// With no dataSource there is no way to read the table's columns,
								// so the constant expression is used.
								list.Add((T)(object)new FunctionNode("COLUMN0", new ValueExpression(FieldKind.Integer, "1")));
								result = list;
							}
							else
							{
								flag2 = (null == table);
								if (flag2)
								{
									// Without a table name there is nothing to look up, so the
									// constant COLUMN0 expression serves as the sole select item.
									list.Add((T)(object)new FunctionNode("COLUMN0", new ValueExpression(FieldKind.Integer, "1")));
									result = list;
								}
								else
								{
									// Among the table's columns, the first whose QM() is true is
									// chosen, else the first column. When the table reports no
									// columns, the COLUMN0 constant is used. The ColumnNode gets
									// X() as both its second and third argument.
									ColumnInfo[] array = this.dataSource.GetColumns(table.f(), table.R(), table.v());
									CommandNode column = null;
									ColumnInfo[] array2 = array;
									for (int i = 0; i < array2.Length; i++)
									{
										ColumnInfo info = array2[i];
										flag2 = info.QM();
										if (flag2)
										{
											column = new ColumnNode(table, info.X(), info.X());
											break;
										}
									}
									flag2 = (column == null);
									if (flag2)
									{
										flag2 = (array.Length > 0);
										if (flag2)
										{
											column = new ColumnNode(table, array[0].X(), array[0].X());
										}
										else
										{
											column = new FunctionNode("COLUMN0", new ValueExpression(FieldKind.Integer, "1"));
										}
									}
									// The (T)(object) casts require T to accept the created node;
									// otherwise the cast throws InvalidCastException at run time.
									list.Add((T)(object)column);
									result = list;
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
