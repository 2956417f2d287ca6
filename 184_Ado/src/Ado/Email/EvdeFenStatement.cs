/*
 * Runs statements against the table store from this.D.cG().t(). BuildCursor runs xM and xW, then
 * LoadResultMetadata, then stores bzm. LoadResultMetadata rewrites the target name with
 * TimeConstants.S, sets it into a copy of the parsed statement, and for inserts fetches tableInfo
 * and builds per-column converters. xs then dispatches on the statement type: inserts add rows to
 * tableInfo from literal values, parameters or a subquery; three command types are passed to the
 * store; anything else is executed through it. Because xs relies on tableInfo and converters,
 * LoadResultMetadata must run before xs.
 */
#region Using Directives
using System;
using System.Data.Common;
using System.Text;
using System.Globalization;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class EvdeFenStatement : CommandBase
	{
		/// <summary>
		/// Set only when the statement has an insert part (bzo.Pq()). While it is null, both insert
		/// paths skip adding rows.
		/// </summary>
		private DlD tableInfo;
		/// <summary>
		/// Indexed by position in the insert's column list. An entry stays null unless the column
		/// is a non-parameter string literal whose stored column has one of the type codes handled
		/// in LoadResultMetadata.
		/// </summary>
		private ValueConverter[] converters;
		public override CommandHandle BuildCursor()
		{
			xM();
			xW();
			LoadResultMetadata();
			bzm = new CommandInitializer(this.D, new CommandRequest(bzo, 1));
			CommandHandle result = null;
			return result;
		}

		protected internal override void LoadResultMetadata()
		{
			if ( bzo.b() != null )
			{
				string tableName = bzo.b().y();
				if ( tableName != null )
				{
					// The table name is rewritten before use, and bzr is rebuilt with its old
					// catalog and schema so that later lookups and the store use the rewritten
					// name.
					tableName = TimeConstants.S(tableName);
					bzr = TableRef.t(bzr.y(), bzr.F(), tableName).P();
					if ( StringUtil2.Dy("LastResultInfo", tableName) )
					{
						ResponseBuffer result = this.D.cj();
						if ( ! result.b("LastResultInfo") )
						{
							result.q();
						}
					}
					// A copy of the statement from WG() gets the new bzr as its target and
					// replaces bzo, so xs sees the rewritten name.
					SqlParser stat = (SqlParser)bzo.WG();
					stat.b().xl(bzr);
					bzo = stat;
					if ( bzo.Pq() != null )
					{
						ColumnListBuilder table = LoadTableColumns();
						ColumnCollection<ColumnDefinition> columns = bzo.Pq().Wp();
						int numCols = columns.v();
						converters = new ValueConverter[numCols];
						tableInfo = this.D.cG().t().g(bzr, true);
						for ( int i = 0; i < numCols; i++ )
						{
							ColumnDefinition column = columns.g(i);
							tableInfo.n(column);
							// Parameter markers are skipped here because InsertValues converts
							// them when they are bound. Only string literals can get a converter.
							if ( !column.Ws() && column.y().t() is string )
							{
								// table is null when LoadTableColumns failed, and then no
								// converters are built.
								if ( table != null && table.m(column.q()) )
								{
									ColumnInfo mtc = table.q(column.q());
									int m_Type = mtc.L();
									switch ( m_Type )
									{
										case 7:
										case 8:
										case 15:
										case 6:
										case 5:

											// The converter gets the connection's cx and ch
											// formatters, the stored column's type code and
											// mtc.H() as its scale.
											this.converters[i] = new ValueConverter(this.D.cx(), this.D.ch(), m_Type, mtc.H());

											break;
										default: break; }
								}
							}
						}
					}
				}
			}
		}

		protected internal override DataCursor xs()
		{
			DgM cache = this.D.cG().t();
			ProcedureMetadata pStat = bzo.b();
			if ( pStat is InsertSource )
			{
				InsertSource view = (InsertSource)pStat;
				// A non-null query part means INSERT ... SELECT. Otherwise the row comes from the
				// values list.
				if ( view.g() != null )
				{
					return InsertFromQuery((InsertSource)pStat, tableInfo);
				}
				else
				{
					return InsertValues((InsertSource)pStat, tableInfo);
				}
			}
			if ( pStat is CollectionCommand )
			{
				cache.t((CollectionCommand)pStat);
				// After handing the command to the store, a result with count 0 is returned.
				return new ExecutionResult(this.D, null).J(0).m();
			}
			if ( pStat is SelectCommand2 )
			{
				cache.r((SelectCommand2)pStat);
				return new ExecutionResult(this.D, null).J(0).m();
			}
			if ( pStat is DCV )
			{
				cache.v((DCV)pStat);
				return new ExecutionResult(this.D, null).J(0).m();
			}
			// Any other statement is prepared by the store with Dl and executed with kh, using the
			// parameters in base.i.
			bzm = cache.Dl(new CommandRequest(bzo, bzp, (string)null, (string)null));
			DataCursor results = cache.kh(bzm, base.i, bzn);
			return results;
		}
		private DataCursor InsertValues(InsertSource factStat, DlD pInfo)
		{
			if ( tableInfo != null )
			{
				ColumnCollection<ColumnDefinition> columns = factStat.Wp();
				int factol = 0;
				// The row is sized to the table's full column count, so table columns that the
				// insert does not name keep whatever g(pInfo.L()) puts there.
				RowValues localValues = new RowValues(pInfo.L());
				localValues.g(pInfo.L());
				for ( int i = 0; i < columns.v(); i++ )
				{
					ColumnDefinition param = columns.g(i);
					// Values are placed by the table's own index for the column name, not by their
					// position in the insert list.
					int index = pInfo.m(param.q());
					string value = null;
					if ( param.Ws() )
					{
						// Parameters are used strictly in order. For VALUES (?, 'x', ?), the first
						// marker takes parameter 0 and the third column takes parameter 1. Having
						// fewer parameters than markers, or a null parameter, throws with the
						// marker's name.
						if ( factol >= base.i.v() )
						{
							throw new CompilerException("EvdeFenStatement", ErrorFactory2.P( "Unable to bind the parameter: {0}.", (string)((ParameterValue)param.We()).E()));
						}
						Parameter factParam = base.i.g(factol++);
						if ( factParam == null )
						{
							throw new CompilerException("EvdeFenStatement", ErrorFactory2.P( "Unable to bind the parameter: {0}.", (string)((ParameterValue)param.We()).E()));
						}
						value = DataTypeInfo.q(factParam.n(), null, this.D.cV(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						value = ConvertValue(param, i);
					}
                    // A null value, including one from a NULL literal via ConvertValue, is stored
                    // as UJI.U.
                    if (value == null)
                    {
                        value = UJI.U;
                    }

					localValues.d(index, value );
				}
				pInfo.d(localValues);
			}
			return new ExecutionResult(this.D, null).J(1).m();
		}
		private DataCursor InsertFromQuery(InsertSource factStat, DlD pInfo)
		{
			if ( tableInfo != null )
			{
				TableSource query = factStat.g();
				CommandBase results = new DHR().fN(this.D, new SqlParser((ProcedureMetadata)query));
				DataCursor resultSet = results.hM(base.i);
				// For each source row, the expanded query column list must have exactly as many
				// entries as the table has columns.
				while ( resultSet.MoveNext() )
				{
					ColumnCollection<ColumnDefinition> columns = ExpandColumns(query);
					if ( columns.v() != pInfo.L() )
					{
						throw ErrorFactory2.y("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table", new object[0]);
					}
					RowValues localValues = new RowValues(pInfo.L());
					localValues.g(pInfo.L());
					for ( int i = 0; i < columns.v(); i++ )
					{
						// Values are copied by position, column i of the result into slot i of the
						// row, and nulls become UJI.U.
						string mostr_Value = (string)resultSet.GetValueAt( i, 16);
						localValues.d(i, mostr_Value == null ? UJI.U : mostr_Value);
					}
					pInfo.d(localValues);
				}
			}
			return new ExecutionResult(this.D, null).J(1).m();
		}

		/// <summary>
		/// Looks up the target's columns with the rewritten name. Any failure is logged at level 1
		/// and yields null, which only turns off converter building.
		/// </summary>
		private ColumnListBuilder LoadTableColumns()
		{
			string name = bzr.C();
			name = name != null ? TimeConstants.S(name) : name;
			MP options = new MP();
			options.V = true;
			options.T = false;
			options.M = false;
			try
			{
				return new ColumnListBuilder(this.D.y(bzr.y(), bzr.F(), name, options));
			}
			catch ( System.Exception ex )
			{
				this.D.kG(1, LogLevel.DU, StringUtil2.UE( ex));
			}
			return null;
		}

		/// <summary>
		/// A NULL-typed value returns null. A string with a converter for its position goes through
		/// it. Every other value is rendered by tValue.q(null).
		/// </summary>
		private string ConvertValue(ColumnDefinition param, int column)
		{
			DataTypeInfo tValue = param.y();
			object tCachedValue = tValue.t();
			if ( tValue.q() == TypeCode.NULL )
			{
				return null;
			}
			if ( tCachedValue is string )
			{
				if ( converters[column] != null )
				{
					return converters[column].Convert((string)tCachedValue);
				}
			}
			return tValue.q((string)null);
		}

		/// <summary>
		/// Replaces each tDf entry with one ColumnValue per column of a table and keeps other
		/// entries as they are. For example, a list of a tDf entry and column b over a three-column
		/// table yields four entries. The columns come from tableInfo when ParameterCollector.w
		/// accepts the query's name, otherwise from lV on the query's table.
		/// </summary>
		private ColumnCollection<ColumnDefinition> ExpandColumns( TableSource query)
		{
			ColumnCollection<ColumnDefinition> result = new ColumnCollection<ColumnDefinition>();
			ColumnCollection<ColumnDefinition> columns = query.Wp();
			for ( int i = 0; i < columns.v(); i++ )
			{
				ColumnDefinition mpex = columns.g(i);
				if ( mpex is tDf )
				{
					ColumnInfo[] fCols;
					if ( ParameterCollector.w(((ProcedureMetadata)query).y()) )
					{
						fCols = tableInfo.U();
					}
					else
					{
						TableRef table = query.Wi();
						fCols = this.D.lV(table.y(), table.F(), table.C());
					}
					ColumnInfo[] array0 = fCols;
					for ( int j = 0; j < array0.Length; j++ )
					{
						ColumnInfo theColumn = array0[j];
						result.Add(new ColumnValue(theColumn.S()));
					}
				}
				else
				{
					result.Add(mpex);
				}
			}
			ColumnCollection<ColumnDefinition> retVal = result;
			return retVal;
		}
	}
}
