/*
 * Answers a select from rows in the connection's IdentityLog, unless ConnectionOption.A is set;
 * then it runs the query directly through a DirectQueryStatement. PrepareQuery checks the first
 * logged row against the selected columns. If any column is missing, it rewrites the query to
 * reselect that row from the table by primary key, and ExecuteCore runs the rewritten query
 * through the base class. Otherwise ExecuteCore wraps the logged rows, filtered at the root when
 * needed, in a RowListResultSet. hasMissingColumns carries the decision from PrepareQuery to
 * ExecuteCore.
 */
using System;

namespace QueryEngine
{
	internal sealed class SelectRowsStatement : AutoCacheSelect
	{
		/// <summary>
		/// Set in PrepareQuery and never cleared, so a reused instance stays on the rewritten path.
		/// </summary>
		private bool hasMissingColumns = false;

		protected internal override void PrepareQuery()
		{
			if (!Connection.iX(ConnectionOption.A, false))
			{
				ColumnMetadataCollection metadata;
				string tableName;
				string tableKey;
				ColumnSet columnSet;
				ItemList<IDocumentNode> rows;
				IDocumentNode firstRow;
				Expression column;
				CommandParameter keyQuery;
				SqlDialect dialect;

				base.PrepareQuery();
				GetColumnDefinitions();

				metadata = null;

				tableName = QualifiedName == null ? null : QualifiedName.A();

				if (ColumnDefinitions != null && tableName != null)
				{
					// Column definitions are keyed by the lowercased table name.
					tableKey = tableName.ToLower();
					if (ColumnDefinitions.ContainsKey(tableKey))
					{
						metadata = ColumnDefinitions.Get(tableKey);
					}
				}

				columnSet = CurrentQuery.S();

				if (columnSet != null && columnSet.mi())
				{
					rows = GetLoggedRows();

					if (rows != null && rows.CountItems() > 0)
					{
						firstRow = rows.GetAt(0);

						// An empty select list or missing metadata skips the check. Only missing
						// metadata combined with logged rows throws.
						if (metadata != null && CurrentQuery.S().fJ().fv() > 0)
						{
							using(IExpressionEnumerator<Expression> enumerator = CurrentQuery.S().fJ().fr())
							{
								while (enumerator.MoveNext())
								{
									column = enumerator.Current;

									// A column counts as missing when the first logged row has no
									// value for its name, and the first miss ends the scan. For
									// example, a first row holding only Id with Id and Name
									// selected sets the flag.
									if (firstRow.Gq(column.e()) == null)
									{
										hasMissingColumns = true;
										break;
									}
								}
							}

							if (hasMissingColumns)
							{
								keyQuery = BuildKeySelect(tableName, metadata, firstRow);
								dialect = SqlDialect.U();

								// The original column set is rendered after cE(false) and given
								// the WHERE clause of the key select, and that SQL replaces the
								// query.
								columnSet.cE(false);

								dialect.n(columnSet);
								dialect.U(keyQuery.S().fw());

								ReplaceQuery(CommandParameter.A(dialect.C()));
							}
						}
						else if (metadata == null)
						{
							// Logged rows exist, but there is no metadata.
							throw new CdcException("", ErrorFactory2.x("The table '{0}' was not found in the metadata database.", tableName));
						}
					}
				}
			}
		}

		protected internal override DataReader ExecuteCore()
		{
			// Must match the option check in PrepareQuery, which skipped all preparation in this
			// case.
			if (Connection.iX(ConnectionOption.A, false))
			{
				DirectQueryStatement statement = new DirectQueryStatement();
				statement.SetQuery(CurrentQuery);
				statement.Initialize(Connection);
				statement.SetPosition(GetPosition());
				statement.RefreshResultName();
				return statement.ExecuteCore();
			}

			if (hasMissingColumns)
			{
				return base.ExecuteCore();
			}

			IdentityLog log;
			ItemList<IDocumentNode> rows;
			CommandParameter query;
			RowListResultSet resultSet;
			DataReader result;

			log = Connection.ql();
			if (log != null)
			{
				rows = GetLoggedRows();
			}
			else
			{
				// Without a log, the result set is built over an empty row list.
				rows = new ItemList<IDocumentNode>();
			}

			query = CurrentQuery;

			if (CurrentQuery.S() != null && CurrentQuery.S().V())
			{
				query = QueryTreeRewriter2.ApplyRootFilter(CurrentQuery, this);
			}

			resultSet = new RowListResultSet(Connection, query.U(), rows);
			resultSet.Initialize(ColumnDefinitions);
			result = resultSet;
			return result;
		}

		private ItemList<IDocumentNode> GetLoggedRows()
		{
			string tableName = QualifiedName == null ? null : QualifiedName.A();

			IdentityLog log = Connection.ql();

			if (log != null)
			{
				if (QualifiedName != null && !StringUtil.wF(tableName))
				{
					return log.R(tableName);
				}
				else
				{
					return log.W();
				}
			}

			return null;
		}

		/// <summary>
		/// Builds SELECT * FROM [table] WHERE with one "[col] = value" term per primary-key column,
		/// joined by AND. Type codes in the case list are written bare; others are single-quoted
		/// with embedded quotes doubled. For example, a bare-typed key Id=5 and a quoted key
		/// Code=O'Neil give [Id] = 5 AND [Code] = 'O''Neil'.
		/// </summary>
		private static CommandParameter BuildKeySelect(string tableName, ColumnMetadataCollection metadata, IDocumentNode row)
		{
			SqlBuilder builder = new SqlBuilder();

			builder.Py("SELECT * FROM [").Py(tableName).Py("] WHERE ");

			bool isFirst = true;
			for (int i = 0; i < metadata.g(); i++)
			{
				if (metadata.IsPrimaryKey(i))
				{
					string columnName = metadata.GetColumnName(i);

					if (!isFirst)
					{
						builder.Py(" AND ");
					}

					builder.Py("[").Py(columnName).Py("] = ");

					bool isQuoted;

					switch (metadata.GetDataTypeCode(i))
					{
						case 2:
						case 3:
						case 7:
						case 8:
						case 10:
						case 11:
						case 12:
						case 15:
							isQuoted = false;
							break;
						default:
							isQuoted = true;
							break;
					}

					if (!isQuoted)
					{
						builder.Py(row.Gq(columnName));
					}
					else
					{
						builder.Py("'").Py(EscapeLiteral(row.Gq(columnName))).Py("'");
					}

					isFirst = false;
				}
			}

			// With no primary-key column no WHERE terms exist, so the method throws instead of
			// selecting every row.
			if (isFirst)
			{
				throw new CdcException("", ErrorFactory2.x("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", tableName));
			}

			return CommandParameter.A(builder.ToString());
		}

		private static string EscapeLiteral(object value)
		{
			if (value == null)
			{
				return null;
			}

			return value.ToString().Replace("'", "''");
		}
	}
}
