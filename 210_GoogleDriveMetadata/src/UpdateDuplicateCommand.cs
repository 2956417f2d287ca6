/*
 * Runs, once per source row, the statement BuildWhereClause builds. Its condition uses the mapped
 * columns where PU() is true, and its assignments use the rest. Execute collects the statement's
 * placeholders and maps each to a column, then for each row from source.Bd() fills the values,
 * executes, and sums the counts. Everything runs under a lock on the object s.hO() returns. With
 * options.elh, the run is bracketed by s.vP and s.vO, or s.va on failure.
 */
using System;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
	internal sealed class UpdateDuplicateCommand : BulkTransferBase
	{

		public UpdateDuplicateCommand(DatabaseSession session, TransferLogger logger, int mode)
			: base(session, logger, mode)
		{
		}

		public override TransferResult Execute(ConnectionContext source, QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options)
		{
			TransferResult result = new TransferResult();
			lock (s.hO())
			{
				string sql = BuildWhereClause(table, columns, columnIndexes);
				QueryData query = QueryData.i(sql);
				ExecutionOptions parameters = new ExecutionOptions();
				QuoteFormatter quoteFormatter = s.hB();
				bool useRawNames = s.hQ().B;
				// parameterNames and parameters are filled in the same placeholder order, so index
				// i of each refers to the same placeholder.
				ChangeList<string> parameterNames = new ChangeList<string>();
				using (ColumnEnumerator<ParameterPlaceholder> placeholders = query.W().F().fa())
				{
					while (placeholders.MoveNext())
					{
						ParameterPlaceholder placeholder = placeholders.Current;
						parameterNames.Add(placeholder.m());
						// When s.hQ().B is set, the placeholder's own m() is used; otherwise it is
						// formatted with the QuoteFormatter from s.hB().
						parameters.Add(new uEE(useRawNames ? placeholder.m() : placeholder.o(quoteFormatter), null));
					}
				}
				ColumnInfo[] sourceColumns = source.BO();
				int[] parameterColumns = new int[parameters.fz()];
				for (int index = 0; index < parameters.fz(); index++)
				{
					string parameterName = parameterNames.yy(index);
					// Stays -1 when no mapped index matches the name.
					parameterColumns[index] = -1;
					for (int mapIndex = 0; mapIndex < columnIndexes.Length; mapIndex++)
					{
						// Example: columnIndexes {3, -1, 0} yields placeholders @p3 and @p0; @p3
						// matches at mapIndex 0 and @p0 at mapIndex 2, and the first match ends
						// the search.
						if (TextUtility.wk(parameterName, 1, "p" + columnIndexes[mapIndex], 0))
						{
							parameterColumns[index] = mapIndex;
							break;
						}
					}
				}
				int[] sourceIndexes = new int[columns.Length];
				for (int index = 0; index < columns.Length; index++)
				{
					// Source positions are found by column name, for every column of the array.
					sourceIndexes[index] = SqlCommandHelper.FindColumnIndex(source.BO(), columns[index].j(), options.f);
				}
				SqlCommandRequest request = new SqlCommandRequest(query, 1);
				if (options.elh)
				{
					s.vP();
				}
				s.hf(table);
				try
				{
					while (source.Bd())
					{
						PreparedStatement statement = null;
						ConnectionContext reader = null;
						try
						{
							try
							{
								CharBuffer parameterLog = null;
								for (int index = 0; index < parameterColumns.Length; index++)
								{
									uEE parameter = parameters.b(index);
									// Two lookups: the parameter's mapIndex gives the column
									// position, and that position gives the source position; -1
									// there leaves the value null.
									int sourceIndex = sourceIndexes[columnIndexes[parameterColumns[index]]];
									object value = null;
									ColumnInfo sourceColumn = null;
									if (sourceIndex != -1)
									{
										sourceColumn = sourceColumns[sourceIndex];
										value = source.Bn(sourceIndex);
									}
									parameter.x(value);
									// The parameter type comes from the target column's R(), even
									// when the value is null.
									parameter.s(columns[columnIndexes[parameterColumns[index]]].R());
									if (dgm != null)
									{
										if (parameterLog == null)
										{
											parameterLog = new CharBuffer();
										}
										else
										{
											parameterLog.da(", ");
										}
										if (sourceColumn == null)
										{
											parameterLog.da(CaL.D("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { parameter.j(), "<UNKNOWN>", "<NULL>" }));
										}
										else
										{
											parameterLog.da(CaL.D("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { sourceColumn.j(), sourceColumn.R(), value == null ? "<NULL>" : value }));
										}
									}
								}
								if (dgm != null)
								{
									dgm.ww(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[SQL |Transc] ", CaL.D("Prepared Parameters: {0}.", new object[] { parameterLog.ToString() }), "SQL ", "Transc");
								}
								// A statement and a reader are made for every row and released in
								// the finally below, whether the row succeeds or fails.
								statement = s.hQ(request);
								reader = s.en(statement, parameters, 0);
								// Each row's Bz() is added, so ela ends as the total over all
								// rows.
								result.ela += reader.Bz();
							}
							catch (System.Exception error)
							{
								if (dgm != null)
								{
									dgm.I(2, "", "[" + s.hw() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is failed. Error:{0}", new string[] { TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
								}
								// A failing row stops the loop; the rethrow reaches the outer
								// catch, which calls s.va when elh is set.
								throw;
							}
						}
						finally
						{
							if (reader != null)
							{
								reader.BP();
							}
							if (statement != null)
							{
								statement.IG();
							}
						}
					}
					if (options.elh)
					{
						s.vO();
					}
				}
				catch (System.Exception)
				{
					if (options.elh)
					{
						s.va();
					}
					throw;
				}
				if (dgm != null)
				{
					dgm.I(5, "", "[" + s.hw() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is successful. Effected Row: {0}", new string[] { "" + result.ela, "SQL ", "Transc" }, "SQL ", "Transc");
				}
			}
			return result;
		}

		protected internal override string BuildSql(QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options)
		{
			// Execute builds its statement through BuildWhereClause, not through this method.
			return null;
		}

		protected internal string BuildWhereClause(QualifiedName table, ColumnInfo[] columns, int[] columnIndexes) {
			ugP update = new ugP(null);
			ColumnCollection<BulkParameter> assignments = new ColumnCollection<BulkParameter>();
			uaw condition = null;
			for (int index = 0; index < columnIndexes.Length; index++)
			{
				if (columnIndexes[index] == -1)
				{
					continue;
				}
				ColumnInfo column = columns[columnIndexes[index]];
				// Mapped columns where PU() is true join the condition, chained by uaa as in
				// DeleteCommand.BuildSql; all other mapped columns become assignments.
				if (column.PU())
				{
					// Placeholder names use the column index itself, not position plus one as in
					// DeleteCommand, so Execute can match them back with "p" plus
					// columnIndexes[mapIndex].
					uag keyCondition = new uag(new IndexColumn(column.j()), uOE.b, new ParameterPlaceholder("@p" + columnIndexes[index]));
					if (condition == null)
					{
						condition = keyCondition;
					}
					else
					{
						condition = new uaa(condition, uNN.a, keyCondition);
					}
				}
				else
				{
					BulkParameter assignment = new IndexColumn(column.j(), new ParameterPlaceholder("@p" + columnIndexes[index]));
					assignments.Add(assignment);
				}
			}
			update.yO(assignments);
			update.tw(table);
			update.ya(condition);
			// The text comes from SqlBuilder here, not from s.hJ as in the other commands.
			SqlBuilder builder = SqlBuilder.T();
			builder.x(update);
			return builder.q();
		}
	}
}
