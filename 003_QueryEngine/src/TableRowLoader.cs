/*
 * Answers reads from rows the lifecycle handler already holds. When the query target's
 * IsDistinct() is true, it checks the first cached row for any selected column whose value reads
 * as null. In that case it rewrites the query to fetch that row again by its key columns, and lets
 * the base operation run it. Prepare sets the flag that Execute reads, so Prepare has to run
 * first.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class TableRowLoader : AutoCacheOperation
	{
		/// <summary>
		/// Set only by Prepare. When true, Execute hands the rewritten query to the base operation.
		/// </summary>
		private bool hasMissingValues = false;

		protected internal override void Prepare()
		{
			base.Prepare();
			// The returned map is discarded, and the lookup below reads columnMapCache using the
			// lower-cased table name as the key.
			this.GetColumnMap();
			DescriptorCollection obj = null;
			string text = (this.resolvedTable != null) ? this.resolvedTable.GetTableName() : null;
			if (this.columnMapCache != null && text != null)
			{
				string key = text.ToLower();
				if (this.columnMapCache.ContainsKey(key))
				{
					obj = this.columnMapCache.Get(key);
				}
			}
			IQueryTarget value = this.query.B();
			if (value != null && value.IsDistinct())
			{
				ResultList<IRequestParameters> cachedResults = this.GetCachedResults();
				// The check needs at least one cached row, and only the first row is examined.
				if (cachedResults != null && cachedResults.h() > 0)
				{
					IRequestParameters firstRow = cachedResults.Ru(0);
					if (obj != null)
					{
						ListEnumerator<NamedExpression> enumerator = this.query.B().GetColumns().T();
						try
						{
							while (enumerator.MoveNext())
							{
								NamedExpression current = enumerator.Current;
								// One column with no value is enough, so scanning stops at the
								// first one.
								if (firstRow.GetText(current.Name()) == null)
								{
									this.hasMissingValues = true;
									break;
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						if (this.hasMissingValues)
						{
							// The rewrite clears the distinct flag on the target, feeds the target
							// to the dialect, and adds the WHERE clause of the key query built
							// from the first row.
							CacheQuery keyQuery = TableRowLoader.BuildKeyQuery(text, obj, firstRow);
							IDialect dialect = IDialect.r();
							value.SetDistinct(false);
							dialect.l(value);
							dialect.T(keyQuery.B().GetWhereClause());
							this.SetQuery(CacheQuery.h(dialect.s()));
						}
					}
					else
					{
						// Cached rows exist but the table has no column descriptions, so the key
						// query cannot be built.
						throw new MetadataException("", ErrorFactory.G("The table '{0}' was not found in the metadata database.", new object[]
						{
							text
						}));
					}
				}
			}
		}

		protected internal override IRowSet Execute()
		{
			IRowSet result;
			if (this.hasMissingValues)
			{
				result = base.Execute();
			}
			else
			{
				// Without a handler, the result is an empty buffered set shaped by the default
				// query.
				ResultContext resultContext = this.context.GetLifecycleHandler();
				ResultList<IRequestParameters> rows;
				if (resultContext != null)
				{
					rows = this.GetCachedResults();
				}
				else
				{
					rows = new ResultList<IRequestParameters>();
				}
				CacheQuery defaultQuery = this.BuildDefaultQuery();
				result = new BufferedResultSet(rows, defaultQuery.T(), this.context, this);
			}
			return result;
		}

		private ResultList<IRequestParameters> GetCachedResults()
		{
			// Uses the handler's last results for the resolved table when its name passes the Hs
			// check, and the handler's general results otherwise. Returns null when there is no
			// handler.
			string name = (this.resolvedTable != null) ? this.resolvedTable.GetTableName() : null;
			ResultContext resultContext = this.context.GetLifecycleHandler();
			ResultList<IRequestParameters> result;
			if (resultContext != null)
			{
				if (this.resolvedTable != null && !MetadataHelper.Hs(name))
				{
					result = resultContext.GetLastResults(name);
				}
				else
				{
					result = resultContext.GetResults();
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds a WHERE clause over key columns only, from the row's text values. For example,
		/// key Id (tag maps to long) with "7" and key Code with "O'B" give: SELECT * FROM [T] WHERE
		/// [Id] = 7 AND [Code] = 'O''B'.
		/// </summary>
		private static CacheQuery BuildKeyQuery(string tableName, DescriptorCollection columns, IRequestParameters row)
		{
			SqlBuilder sql = new SqlBuilder();
			sql.eW("SELECT * FROM [").eW(tableName).eW("] WHERE ");
			bool flag = true;
			for (int i = 0; i < columns.M(); i++)
			{
				if (columns.IsKeyAt(i))
				{
					if (!flag)
					{
						sql.eW(" AND ");
					}
					string text = columns.GetDescriptionAt(i);
					sql.eW("[").eW(text).eW("] = ");
					Type type = IntParser.r(columns.GetTagAt(i));
					// A value is written bare only when its column maps to int or long and the
					// text parses as an integer under the invariant culture. Every other value is
					// quoted, with single quotes doubled.
					if (type != null && (type == typeof(int) || type == typeof(long)) && TableRowLoader.IsIntegerLiteral(row.GetText(text)))
					{
						sql.eW(row.GetText(text));
					}
					else
					{
						sql.eW("'").eW(TableRowLoader.EscapeLiteral(row.GetText(text))).eW("'");
					}
					flag = false;
				}
			}
			// If the flag is still set, no column was marked as a key, so no row can be
			// identified.
			if (flag)
			{
				throw new MetadataException("", ErrorFactory.G("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName }));
			}
			CacheQuery result = CacheQuery.h(sql.ToString());
			return result;
		}

		private static bool IsIntegerLiteral(string value)
		{
			long number;
			// A null value does not count as an integer literal here, so it is quoted.
			return value != null && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
		}

		private static string EscapeLiteral(string value)
		{
			// Doubling each single quote keeps the value inside its quoted SQL literal, and null
			// is returned unchanged.
			return (value == null) ? null : value.Replace("'", "''");
		}
	}
}
