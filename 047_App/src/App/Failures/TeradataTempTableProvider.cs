/*
 * Creates Teradata global temporary tables shaped like a source table, merges a temp table back
 * into its target with a generated MERGE statement, and supplies type mappings, statement
 * formatting and a column-type alterer. CreateTempTable and MergeTempTable both build the temp
 * table expression by passing each of the three parts of t through I, and both read the source
 * columns with rA on the three parts of f. They wrap failures of their main step in
 * ExceptionFactory.V. MergeTempTable hands SQL building to ExecuteMerge, which sorts the columns
 * with SqlHelper.F. ExecuteMerge and ColumnTypeChanger both run their SQL through En and rD, then
 * finish with MoveNext and Reset.
 */
namespace App.Failures
{
	using System;
	using System.Runtime.CompilerServices;

	internal class TeradataTempTableProvider : TempTableProviderBase
	{
		public TeradataTempTableProvider(IBaseContext t) : base(t)
		{
		}

		protected internal override TempTableCapabilities CreateCapabilities()
		{
			return new TempTableCapabilities(this, false, true);
		}

		public override Expr CreateTempTable(Expr f, Expr t, bool d, CommandBehavior h)
		{
			Expr s = new Expr(I(t.j()), I(t.q()), I(t.K()));



			// When d is true, any existing table of that name is dropped first. A failed drop is
			// only logged through p, so creation still goes ahead and reports its own error if the
			// table remains.
			if (d)
			{
				string tableName = s.d();
				string sql = StringUtil2.fz("DROP TABLE {0} ALL", tableName);
				NativeCommand statement = new NativeCommand(sql, null, StatementOptions.All);
				try
				{
					T(new DbCommandRequest(statement, 1), null, 0);
				}
				catch (Exception e)
				{
					p(DatabaseSession.D, "Unable to drop the temp table[{0}], error: {1}", tableName, StringUtil2.mP(e));
				}
			}

			// Create a global temporary table that preserves its rows on commit.
			try
			{
				// These validation exceptions are thrown inside the try, so the catch below
				// rewraps them through ExceptionFactory.V with the temp table name added.
				if (f == null || StringUtil2.TU(f.K()) || s == null || StringUtil2.TU(s.K()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}

				ColumnInfo[] columns = rA(f.j(), f.q(), f.K());
				// An empty column array is rejected as well as null, because a table with no
				// columns cannot be created.
				if (columns == null || columns.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}

				SqlHelper.R(this, s, columns, "GLOBAL TEMPORARY", "PRESERVE", h);
			}
			catch (Exception e)
			{
				throw ExceptionFactory.V(this.oQ(), "Failed to create the temp table '{0}'. Error message: [{1}].", s == null ? "" : s.d(), StringUtil2.mP(e));
			}

			return s;
		}

		public override void MergeTempTable(Expr f, Expr t, CommandBehavior d)
		{
			// The check runs before any names are resolved, so the message can only say UNKNOWN
			// for both tables.
			if (f == null || StringUtil2.TU(f.K()) || t == null || StringUtil2.TU(t.K()))
			{
				throw ExceptionFactory.V(this.oQ(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");
			}

			ColumnInfo[] columns = null;
			Exception cause = null;
			Expr newT = new Expr(this.I(t.j()), this.I(t.q()), this.I(t.K()));
			try
			{
				// An exception from rA is held in cause instead of being thrown here. The finally
				// block then turns both a failure and an empty result into one merge error.
				columns = this.rA(f.j(), f.q(), f.K());
			}
			catch (Exception e)
			{
				cause = e;
			}
			finally
			{
				if (columns == null || columns.Length == 0)
				{
					string cause2 = "Failed to retrieve the source table schema";
					// The message carries the message of the caught exception when there is one.
					// Only an empty result with no exception gets the fixed text in cause2.
					throw ExceptionFactory.V(this.oQ(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", f.d(), this.WE(newT), cause != null ? StringUtil2.mP(cause) : cause2);
				}
			}

			try
			{
				this.ExecuteMerge(this, f, columns, newT, d);
			}
			catch (Exception e)
			{
				throw ExceptionFactory.V(this.oQ(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", f.d(), this.WE(newT), StringUtil2.mP(e));
			}
		}

		/// <summary>
		/// When d() returns a session, formatting is left to it. Otherwise the node is wrapped in a
		/// command, optionally passed to r.Wf, and rendered by a dialect built from a new
		/// TypeDictionary.
		/// </summary>
		public override string FormatStatement(Node t)
		{
			DatabaseSession session = this.d();
			if (session != null)
			{
				return session.FormatStatement(t);
			}
			NativeCommand command = new NativeCommand(t);
			if (r != null)
			{
				r.Wf(command);
			}
			MetadataReader reader = new TypeDictionary();
			SqlDialect dialect = SqlDialect.b(reader);
			return dialect.yN(command.e());
		}

		public static bool IsTeradataProvider(string t)
		{
			// An empty t returns false before the pM test is run.
			return !StringUtil2.TU(t) && StringUtil2.pM(t, "System.Data.CData.Teradata");
		}

		protected internal override ProviderFactory CreateProviderFactory(string t, string p, KeyValueMap<string, string> x)
		{
			return ProviderFactory.F("System.Data.CData.Teradata");
		}

		protected internal override ColumnAlterer CreateColumnAlterer()
		{
			// The alterer receives this.k.GetHistory() as its IBlobWriter.
			return new ColumnTypeChanger(this, this.k.GetHistory());
		}

		protected internal override ObjectList GetTypeMappings()
		{
			// The list keeps insertion order. VARCHAR appears twice, once with O 16 and g 2000 and
			// once with O 9 and g 16. Only DECIMAL has o false and a two-argument pattern in X.
			ObjectList mappings = new ObjectList();
			mappings.Add(new TypeMapping { w = "VARCHAR", O = 16, g = 2000, X = "VARCHAR", C = "length", E = "VARCHAR", d = false, o = true, eeq = null, B = null, p = new string[] { "uuid" } });
			mappings.Add(new TypeMapping { w = "BYTEINT", O = 3, g = 1, X = "BYTEINT", C = null, E = "BYTEINT", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "VARBYTE", O = 1, g = 64000, X = "VARBYTE", C = "length", E = "VARBYTE", d = false, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "BIGINT", O = 12, g = 19, X = "BIGINT", C = null, E = "BIGINT", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "INTEGER", O = 11, g = 0, X = "INTEGER", C = null, E = "INTEGER", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "SMALLINT", O = 10, g = 5, X = "SMALLINT", C = null, E = "SMALLINT", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "FLOAT", O = 15, g = 24, X = "FLOAT", C = null, E = "FLOAT", d = true, o = true, eeq = null, B = null, p = new string[] { "float", "double", "real" } });
			mappings.Add(new TypeMapping { w = "DECIMAL", O = 7, g = 38, X = "DECIMAL({0},{1})", C = "precision, scale", E = "DECIMAL", d = true, o = false, eeq = "38", B = "0" });
			mappings.Add(new TypeMapping { w = "DATE", O = 5, g = 3, X = "DATE", C = null, E = "DATE", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "TIME", O = 17, g = 5, X = "TIME", C = null, E = "TIME", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "TIMESTAMP", O = 6, g = 8, X = "TIMESTAMP", C = null, E = "TIMESTAMP", d = true, o = true, eeq = null, B = null });
			mappings.Add(new TypeMapping { w = "VARCHAR", O = 9, g = 16, X = "VARCHAR", C = "length", E = "VARCHAR", d = false, o = true, eeq = null, B = null });
			return mappings;
		}

	#region Inner Class : ColumnTypeChanger

		private sealed class ColumnTypeChanger : ColumnAlterBase
		{
			public ColumnTypeChanger(DatabaseSession outerInstance, IBlobWriter writer) : base(outerInstance, writer, 1)
			{
			}

			/// <summary>
			/// Updates the column schema of the target table.  Changes the specified column </summary>
			/// <param name="table"> The table structure containing the target table with
			///              the target column.  Must not be null. </param>
			/// <param name="origColumn"> The target column to be changed.  Must not be null. </param>
			/// <param name="targetColumn"> The desired column structure. Must not be null. </param>
			/// <exception cref="Exception"> Thrown when any error occurs. </exception>
			protected internal override void ChangeColumnType(Expr table, ColumnInfo origColumn, ColumnInfo targetColumn, int REP_MAX_MULTIPLIER)
			{
				if (table == null || origColumn == null || targetColumn == null)
				{
					throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
				}

				ExpressionList<ColumnDefinition> columnDefList = new ExpressionList<ColumnDefinition>();
				ColumnDefinition colDef = ColumnFactory.R(targetColumn);
				// The definition takes its type from targetColumn and its N() from origColumn, so
				// the ALTER targets the existing column.
				colDef.r = origColumn.N();

				// The value 16 matches the O of the first VARCHAR entry in GetTypeMappings. For
				// example, a d() of 100 with REP_MAX_MULTIPLIER 3 sets i to "300".
				if (targetColumn.q() == 16)
				{
					colDef.i = (targetColumn.d() * REP_MAX_MULTIPLIER) + "";
				}
				else if (targetColumn.q() == 7)
				{
					// For the O 7 (DECIMAL) case, the larger value of the two columns is kept for
					// each of Y() and U(). For example, an original Y() of 10 and a target Y() of
					// 8 sets i to "10". When the target values are larger, whatever
					// ColumnFactory.R set is left in place.
					if (origColumn.Y() > targetColumn.Y())
					{
						colDef.i = origColumn.Y() + "";
					}
					if (origColumn.U() > targetColumn.U())
					{
						colDef.X = origColumn.U() + "";
					}
				}
				columnDefList.Add(colDef);

				ColumnCollection newDTO = new ColumnCollection(columnDefList, false, false);
				ColumnAlterCommand sTable = new ColumnAlterCommand(false, newDTO);
				sTable.Gi(table);

				SqlDialect select = SqlDialect.N();
				select.c(sTable);

				string sql = select.a();
				DbCommandRequest stmtExecParams = new DbCommandRequest(NativeCommand.M(sql), 1);

				this.F(ecf, 4, stmtExecParams.F(), null);

				ISessionContext execContext = null;
				IQueryResult result = null;
				try
				{
					execContext = this.ece.En(stmtExecParams);
					result = this.ece.rD(execContext, new CommandParameters(), 0);
				}
				finally
				{
					// The cleanup exceptions are swallowed. This way a failure in MoveNext or
					// Reset cannot replace an exception thrown by En or rD.
					if (result != null)
					{
						try
						{
							result.MoveNext();
						}
						catch (Exception e)
						{
						}
					}
					if (execContext != null)
					{
						try
						{
							execContext.Reset();
						}
						catch (Exception e)
						{
						}
					}
				}
			}
		}

	#endregion
		/// <summary>
		/// Merges the temp table into the original one.
		/// </summary>
		private void ExecuteMerge(DatabaseSession session, Expr source, ColumnInfo[] columns, Expr target, CommandBehavior behavior)
		{
			string srcTable = session.WE(source);
			string srcTableAlias = "S";
			string tgtTable = session.WE(target);
			string tgtTableAlias = "D";
			XmlBuilder matchSql = new XmlBuilder();
			XmlBuilder unMatchSql = new XmlBuilder();
			XmlBuilder upateSql = new XmlBuilder();
			XmlBuilder insertSql = new XmlBuilder();
			XmlBuilder valueSql = new XmlBuilder();

			// Build MERGE statement
			foreach (ColumnInfo column in columns)
			{
				string colName = session.M(column.N());
				string colAlias = colName;
				if (SqlHelper.F(column, behavior))
				{
					if (matchSql.L() > 0)
					{
						matchSql.Bn(" AND ");
					}
					matchSql.Bn(tgtTableAlias).Bn(".").Bn(colAlias);
					matchSql.Bn("=");
					matchSql.Bn(srcTableAlias).Bn(".").Bn(colName);
				}
				else
				{
					if (unMatchSql.L() > 0)
					{
						unMatchSql.Bn(" AND ");
					}
					unMatchSql.Bn(tgtTableAlias).Bn(".").Bn(colAlias);
					unMatchSql.Bn("=");
					unMatchSql.Bn(srcTableAlias).Bn(".").Bn(colName);
					if (upateSql.L() > 0)
					{
						upateSql.Bn(", ");
					}
					upateSql.Bn(colAlias);
					upateSql.Bn("=");
					upateSql.Bn(srcTableAlias).Bn(".").Bn(colName);
				}
				if (insertSql.L() > 0)
				{
					insertSql.Bn(", ");
				}
				insertSql.Bn(colAlias);

				if (valueSql.L() > 0)
				{
					valueSql.Bn(", ");
				}
				valueSql.Bn(srcTableAlias).Bn(".").Bn(colName);
			}

			// use row hash in merge sql if configured to do so
			if (session.eax.g && behavior.ffo != null)
			{
				matchSql = new XmlBuilder();
				IndexList colList = behavior.ffo;
				int nCols = colList.h();
				for (int i = 0; i < nCols; i++)
				{
					string colName = session.M(colList.h(i));
					string colAlias = colName;
					if (colList.pJ(i))
					{
						if (matchSql.L() > 0)
						{
							matchSql.Bn(" AND ");
						}
						matchSql.Bn(tgtTableAlias).Bn(".").Bn(colAlias);
						matchSql.Bn("=");
						matchSql.Bn(srcTableAlias).Bn(".").Bn(colName);
					}
				}
			}

			XmlBuilder sql = new XmlBuilder();
			// When no key columns exist, the ON clause falls back to matching on all non-key
			// columns. If every column is a key, the WHEN MATCHED clause is left out.
			sql.Bn("MERGE INTO ").Bn(tgtTable).Bn(" AS ").Bn(tgtTableAlias).Bn(" USING ").Bn(" ").Bn(srcTable).Bn(" AS ").Bn(srcTableAlias).Bn(" ON (").Bn((matchSql.L() > 0 ? matchSql : unMatchSql)).Bn(")");
			if (upateSql.L() > 0)
			{
				sql.Bn(" WHEN MATCHED THEN").Bn(" UPDATE SET ").Bn(upateSql);
			}
			// The NOT MATCHED branch is always emitted and inserts every column.
			sql.Bn(" WHEN NOT MATCHED THEN").Bn(" INSERT (").Bn(insertSql).Bn(")").Bn(" VALUES (").Bn(valueSql).Bn(");");
			DbCommandRequest stmtExecParams = new DbCommandRequest(NativeCommand.M(sql.ToString()), 1);
			ISessionContext execContext = null;
			IQueryResult result = null;
			try
			{
				execContext = session.En(stmtExecParams);
				result = session.rD(execContext, new CommandParameters(), 0);
			}
			finally
			{
				// The cleanup mirrors ChangeColumnType. Exceptions from MoveNext and Reset are
				// swallowed so they cannot hide an exception from En or rD.
				if (result != null)
				{
					try
					{
						result.MoveNext();
					}
					catch (Exception e)
					{
					}
				}
				if (execContext != null)
				{
					try
					{
						execContext.Reset();
					}
					catch (Exception e)
					{
					}
				}
			}
		}
	}
}
