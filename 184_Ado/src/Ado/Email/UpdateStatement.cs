/*
 * Runs UPDATE statements, unless DisableTableSchemaEvolution is on, in which case both xx and xs
 * hand the statement to a DirectStatement. xx may rewrite the statement with a key query built
 * from the first cached row and sets queryRewritten. xs then takes the base path when the
 * statement was rewritten, or returns a DRn over the cached rows when it was not. xx must run
 * before xs for queryRewritten to have any effect.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class UpdateStatement : DataStatement
	{
		private ResultList<RowItem> GetCachedRows()
		{
			// Returns null when there is no cache, the rows for bzr's name when bzr has a
			// non-empty name, and cache.I() otherwise.
			string name = bzr == null ? null : bzr.C();
			ResultCache cache = this.D.cB();
			ResultList<RowItem> members2;
			if (cache != null)
			{
				if (bzr != null && !StringUtil2.DZ(name))
				{
					members2 = cache.m(name);
				}
				else
				{
					members2 = cache.I();
				}
			}
			else
				members2 = null;
			return members2;
		}

		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void xx()
		{
			if ( ! this.D.Di(ConnectionOption.DisableTableSchemaEvolution, false) )
			{
				base.xx();
				xa();
				ColumnListBuilder table = null;
				string tableName = (bzr == null) ? null : bzr.C();
				// Table columns are looked up in bzs by the lowercased table name, so "Orders" is
				// found under "orders".
				if ( bzs != null && tableName != null )
				{
					string key = tableName.ToLower();
					if ( bzs.ContainsKey(key) )
					{
						table = bzs.y(key);
					}
				}
				TableSource query = bzo.A();
				if ( query != null && query.WZ() )
				{
					ResultList<RowItem> cacheReader = GetCachedRows();
					// Only the first cached row is used to decide whether to rewrite.
					if ( cacheReader != null && cacheReader.hG() > 0 )
					{
						RowItem theCache = cacheReader.VB(0);
						if ( table != null && bzo.A().Wp().v() > 0 )
						{
							RowEnumerator<ColumnDefinition> it = bzo.A().Wp().A();
							while ( it.MoveNext() )
							{
								ColumnDefinition o = it.Current;
								// The statement is rewritten as soon as any column of the query
								// has a non-null value in that cached row.
								if ( ! (theCache.aZ(o.q()) == null) )
								{
									queryRewritten = true;
									break;
								}
							}
							if ( queryRewritten )
							{
								// Builds new text from the original query, written after
								// query.xG(false), followed by the WV() part of the key query. The
								// text is then parsed again and set with y.
								SqlParser statement = BuildKeyQuery(tableName, table, theCache);
								NameFormatter writer = NameFormatter.m();
								query.xG(false);
								writer.C(query);
								writer.H(statement.A().WV());
								y(SqlParser.U(writer.F()));
							}
						}
						else if ( table == null )
						{
							string mSTR_ExceptionKey = "";
							string mSTR_Message = "The table '{0}' was not found in the metadata database.";
							object[] objArray0 = new object[1];
							objArray0[0] = tableName;
							throw new CompilerException(mSTR_ExceptionKey, ErrorFactory2.P(mSTR_Message, objArray0));
						}
					}
				}
			}
		}
		protected internal override DataCursor xs()
		{
			if ( this.D.Di(ConnectionOption.DisableTableSchemaEvolution, false) )
			{
				DirectStatement insert = new DirectStatement();
				insert.hB(bzo);
				insert.C(this.D);
				insert.J(t());
				insert.xi();
				return insert.xs();
			}
			// A rewritten statement runs through the base class instead of being answered from the
			// cache.
			if ( queryRewritten )
			{
				return base.xs();
			}
			ResultCache cacheManager = this.D.cB();
			ResultList<RowItem> theCache;
			if ( cacheManager != null )
			{
				theCache = GetCachedRows();
			}
			else
			{
				// Without a cache, DRn is given an empty list rather than null.
				theCache = new ResultList<RowItem>();
			}
			SqlParser realBoundStatement = bzo;
			if ( bzo.A() != null && bzo.A().y() )
			{
				realBoundStatement = ColumnMatcher.n(bzo, this);
			}
			DRn memQuery = new DRn(this.D, realBoundStatement.b(), theCache);
			memQuery.Vh(bzs);
			return memQuery;
		}

		/// <summary>
		/// Builds "SELECT * FROM [name] WHERE" with one "[col] = value" condition for each column
		/// where table.Tq(i) is true, joined by AND. Values for the listed type codes are written
		/// as they are, and all others are quoted. For example, Tq true for Id (code 3) and Code
		/// (another code), with cached values 5 and A'B, gives "SELECT * FROM [Orders] WHERE [Id] =
		/// 5 AND [Code] = 'A''B'". If no column has Tq true, it throws.
		/// </summary>
		private static SqlParser BuildKeyQuery(string tc, ColumnListBuilder table, RowItem cache)
		{
			SqlBuilder queryString = new SqlBuilder();
			queryString.Ra("SELECT * FROM [").Ra(tc).Ra("] WHERE ");
			bool isFirst = true;
			for ( int i = 0; i < table.I(); i++ )
			{
				if ( table.Tq(i) )
				{
					if ( ! isFirst )
					{
						queryString.Ra(" AND ");
					}
					string columnName = table.d(i);
					queryString.Ra("[").Ra(columnName).Ra("] = ");
					switch ( table.TT(i) )
					{
						case 3:
						case 7:
						case 8:
						case 10:
						case 11:
						case 12:
						case 14:
						case 15:
							queryString.Ra(cache.aZ(columnName));
							break;
						default:
							queryString.Ra("'").Ra(QuoteLiteral(cache.aZ(columnName))).Ra("'");
							break;
					}
					isFirst = false;
				}
			}
			if ( isFirst )
			{
				throw new CompilerException("", ErrorFactory2.P("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tc }));
			}
			return SqlParser.U(queryString.ToString());
		}

		private static string QuoteLiteral(object value)
		{
			// Doubles each single quote so that the value stays inside the surrounding quotes. A
			// null value gives null.
			string text = value == null ? null : value.ToString();
			return text == null ? null : text.Replace("'", "''");
		}

		private bool queryRewritten = false;
	}
}
