/*
 * Runs one parameterized statement per source row, setting the non-hidden mapped columns and
 * matching rows on the hidden ones. Execute builds the text with BuildWhereClause and turns its
 * column references into named parameters. It links each parameter to a columnMap slot and each
 * target column to a source index, then fills and runs the statement per row under a lock on the
 * connection object. When options.y is set, all rows share one transaction that any failure rolls
 * back, and affected counts add up in result.U.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class DuplicateRowUpdater : BulkOperationBase
	{
		public DuplicateRowUpdater(RealDbConnectionBase connection, ILogSink log, int logLevel) : base(connection, log, logLevel)
		{
		}

		public override AlterResult Execute(DbConnection2 source, QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			AlterResult result = new AlterResult();
			lock (Context.GetDbConnection())
			{
				String requestSql = BuildWhereClause(table, columns, columnMap);

				SqlText statement = SqlText.g(requestSql);

				DataValueCollection parameters = new DataValueCollection();
				ReplacementTemplate identifierCase = Context.CreateIdentifierCase();
				// When this flag is set, parameter names are the raw reference text; otherwise
				// they pass through the identifier-case template.
				bool keepNames = Context.GetConnectionOptions().x;

				TypedList<String> columnNames = new TypedList<String>();

				using (ItemSequence<ColumnRef> columnRefs = statement.B().f().n())
				{
					while (columnRefs.MoveNext())
					{
						ColumnRef dbCol = columnRefs.Current;
						columnNames.Add(dbCol.X());
						parameters.Add(new DataValue(keepNames ? dbCol.X() : dbCol.k(identifierCase), null));
					}
				}

				ColumnMetadata[] dbcols = source.HK();

				// For each parameter, holds the first columnMap position j where StringUtil.u
				// accepts the parameter's name against "p" + columnMap[j], or -1 when no position
				// matches.
				int[] wideninsInsIds = new int[parameters.C()];
				for (int i = 0; i < parameters.C(); i++)
				{
					String columnName = columnNames.GetAt(i);
					wideninsInsIds[i] = -1;
					for (int j = 0; j < columnMap.Length; j++)
					{
						if (StringUtil.u(columnName, 1, "p" + columnMap[j], 0))
						{
							wideninsInsIds[i] = j;
							break;
						}
					}
				}

				int[] dest_cols = new int[columns.Length];

				// Every column gets its source index, matching the size of the array.
				for (int i = 0; i < columns.Length; i++)
				{
					dest_cols[i] = SqlStatements.FindColumnIndex(source.HK(), columns[i].GetDisplayName(), options.u);
				}

				SessionContext solStm = new SessionContext(statement, 1);

				if (options.y)
				{
					Context.BeginTransaction();
				}

				Context.FinishTable(table);


				try
				{
					while (source.HP())
					{
						ConnectionHandle request = null;
						DbConnection2 reader = null;
						try
						{
							DataValue tmpsp;
							TextBuilder paraValSql = null;
							for (int i = 0; i < parameters.C(); i++)
							{
								tmpsp = parameters.t(i);
								// A two-step lookup: the parameter's columnMap slot gives the
								// target column index, and dest_cols turns that into a source
								// index. Example: wideninsInsIds[i] = 1, columnMap[1] = 4 and
								// dest_cols[4] = 7 read source column 7.
								int destColId = dest_cols[columnMap[wideninsInsIds[i]]];

								Object paraObj = null;
								ColumnMetadata paraCol = null;

								// When no source column matches, the parameter is sent as null but
								// still takes the target column's precision.
								if (destColId != -1)
								{
									paraCol = dbcols[destColId];
									paraObj = source.HP(destColId);

								}
								tmpsp.SetValue(paraObj);
								tmpsp.SetPrecision(columns[columnMap[wideninsInsIds[i]]].GetPrecision());

								if (Log != null)
								{
									if (paraValSql == null)
									{
										paraValSql = new TextBuilder();
									}
									else
									{
										paraValSql.NV(", ");
									}

									if (paraCol == null)
									{
										paraValSql.NV(ErrorMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { tmpsp.GetName(), "<UNKNOWN>", "<NULL>" }));
									}
									else
									{
										paraValSql.NV(ErrorMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { paraCol.GetDisplayName(), paraCol.GetPrecision(), paraObj == null ? "<NULL>" : paraObj }));
									}
								}
							}

							if (Log != null)
							{
								Log.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", ErrorMessages.Format("Prepared Parameters: {0}.", new object[] { paraValSql.ToString() }), "SQL ", "Transc");
							}

							request = Context.CreateQueryExecutor(solStm);
							reader = Context.ExecuteQuery(request, parameters, 0);

							result.U += reader.Hm();

						}
						catch (System.Exception ex)
						{
							if (Log != null)
							{
								Log.LogListDetail(2, "", "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is failed. Error:{0}", new string[] { StringUtil.vb(ex), "SQL ", "Transc" }, "SQL ", "Transc");
							}
							// Rethrowing after logging lets the outer handler roll back the
							// transaction.
							throw;
						}
						finally
						{
							if (reader != null)
							{
								reader.HH();
							}

							if (request != null)
							{
								request.KU();
							}
						}
					}

					if (options.y)
					{
						Context.CommitTransaction();
					}
				}
				catch (System.Exception)
				{
					// Any failure, including one from CommitTransaction, rolls back when options.y
					// opened the transaction.
					if (options.y)
					{
						Context.RollbackTransaction();
					}
					throw;
				}

				if (Log != null)
				{
					Log.LogListDetail(5, "", "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is successful. Effected Row: {0}", new string[] { "" + result.U, "SQL ", "Transc" }, "SQL ", "Transc");
				}
				return result;
			}
		}

		protected internal override string BuildCommandText(QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			// Returns null; Execute gets its statement text from BuildWhereClause instead.
			return null;
		}

		protected internal String BuildWhereClause(QueryField table, ColumnMetadata[] columns, int[] columnMap)
		{
			// Builds an assignment list from the non-hidden mapped columns and a condition from
			// the hidden ones, each bound to "@p" plus the column index, not the loop position.
			// Example: columnMap {2, -1, 0}, with columns[2] hidden as Id and columns[0] as Name,
			// gives the assignment Name = @p0 and the condition Id = @p2.
			CollateExpression update = new CollateExpression(null);
			ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();

			Expression wherecol = null;

			for (int i = 0; i < columnMap.Length; i++)
			{
				// Unmapped slots (-1) add neither an assignment nor a condition.
				if (columnMap[i] == -1)
				{
					continue;
				}

				ColumnMetadata col = columns[columnMap[i]];
				if (col.IsHidden())
				{
					LeafExpression tmpWhereParam = new LeafExpression(new ResultColumn(col.GetDisplayName()), AtomKind.Equal, new ColumnRef("@p" + columnMap[i]));
					if (wherecol == null)
					{
						wherecol = tmpWhereParam;
					}
					else
					{
						// Later hidden columns are ANDed onto the left, so three give ((a AND b)
						// AND c).
						wherecol = new BinaryExpression(wherecol, Connective.And, tmpWhereParam);
					}
				}
				else
				{
					ColumnBase tmpF = new ResultColumn(col.GetDisplayName(), new ColumnRef("@p" + columnMap[i]));
					fields.Add(tmpF);
				}
			}
			update.xV(fields);

			update.xr(table);
			update.xG(wherecol);

			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(update);

			return printer.p();
		}
	}
}
