/*
 * Static helpers for moving rows between tables. They normalize source column metadata to the
 * target connection's types, find and select columns, build DDL and MERGE statements, and run
 * begin, commit and rollback around that work. Every statement helper follows one pattern: build a
 * statement object or SQL text, parse it with ParsedStatement.ParseSingle, and pass it to
 * CreateTableHandle. The returned handle then goes to CreateTable with an empty TypedValueList and
 * 0, and the result and handle are closed in a finally block. The transaction helpers branch on
 * manageTransaction, createTables and the connection's DdlCausesCommit capability, and only log
 * when manageTransaction is false.
 */
using System;

namespace DataProvider
{
	class SchemaUtilities
	{
		/// <summary>
		/// The case-sensitive branch treats two nulls as equal and a single null as unequal; the
		/// other branch leaves null handling to StringUtil.EqualsIgnoreCase.
		/// </summary>
		public static bool StringsEqual(string str1, string str2, bool caseSensitive)
		{
			if (caseSensitive)
			{
				return str1 == null ? str2 == null : str1.Equals(str2);
			}
			else
			{
				return StringUtil.EqualsIgnoreCase(str1, str2);
			}
		}

		/// <summary>
		/// Normalize column metadatas to target db columns.
		/// </summary>
		public static ConnectionSettings5[] BuildColumnInfos(ConnectionSettings5[] srcCols, DataAccessBase nucCdbConn)
		{

			// The output keeps one entry per source column at the same index.
			ConnectionSettings5[] normtdCols = new ConnectionSettings5[srcCols.Length];
			for (int colidx = 0; colidx < srcCols.Length; colidx++)
			{
				ConnectionSettings5 srcCol = srcCols[colidx];
				// The column name prefers GetUnitName and the table name prefers GetDisplayName,
				// each falling back when null, before the connection normalizes them.
				string colName = nucCdbConn.NormalizeIdentifier((srcCol.GetUnitName() == null ? srcCol.GetPassword() : srcCol.GetUnitName()));
				string rmtTableName = nucCdbConn.NormalizeIdentifier((srcCol.GetDisplayName() == null ? srcCol.GetUsername() : srcCol.GetDisplayName()));

				string nTypeName = null;
				// The type name comes from GetPort unless IsSpecifiedColumnDataType is true and
				// RealDbExtendDataType parses to something other than -1; for example, the flag
				// set to true with RealDbExtendDataType unset still falls back to GetPort.
				if (!StringUtil.ToBoolean(srcCol.ResolveName("IsSpecifiedColumnDataType"), false))
				{
					nTypeName = DataAccessBase.GetTypeName(srcCol.GetPort());
				}
				else
				{
					int ttagDataType = StringUtil.ToInt32(srcCol.ResolveName("RealDbExtendDataType"), -1);
					if (ttagDataType == -1)
					{
						nTypeName = DataAccessBase.GetTypeName(srcCol.GetPort());
					}
					else
					{
						nTypeName = DataAccessBase.GetTypeName(ttagDataType);
					}
				}


				bool isUnsigned = StringUtil.ToBoolean(srcCol.ResolveName("IsUnsigned"), false);
				// The mapped type drives everything below; DescribeType returns text where element
				// 1 holds the size and element 2 the datetime scale.
				ColumnSpec normtdSysDataType = nucCdbConn.MapDataType(nTypeName, srcCol.GetRetryCount(), srcCol.GetRetryDelay(), srcCol.GetPoolSize(), isUnsigned);
				string[] nSysTypeInfo = DataAccessBase.DescribeType(normtdSysDataType, srcCol.GetRetryCount(), srcCol.GetRetryDelay(), srcCol.GetPoolSize());

				// lets use normalized params.
				int colSize;
				int numeraticScale;
				int dateTimeScale = -1;
				// A size of "MAX" in any case sets all three values to -1; unparseable text or an
				// empty element 2 also gives -1 for that value.
				if (!StringUtil.EqualsIgnoreCase("MAX", nSysTypeInfo[1]))
				{
					colSize = StringUtil.ToInt32(nSysTypeInfo[1], -1);
					numeraticScale = StringUtil.ToInt32(nSysTypeInfo[1], -1);
					dateTimeScale = StringUtil.IsNullOrEmpty(nSysTypeInfo[2]) ? -1 : StringUtil.ToInt32(nSysTypeInfo[2], -1);
				}
				else
				{
					colSize = -1;
					numeraticScale = -1;
					dateTimeScale = -1;
				}

				// Columns whose mapped DefaultSize is 7 are re-typed from RetryDelay and PoolSize,
				// using pubNumScale (from Description, 38 if unparseable) as a threshold. Traces
				// with a threshold of 38: RetryDelay 0 gives VARCHAR of 129; 40 against PoolSize 2
				// gives VARCHAR of 42; 10 against 2 keeps the type; 5 against 6 gives FLOAT; 10
				// against 20 gives DOUBLE; 16 against 20 gives VARCHAR of 22.
				if (normtdSysDataType.DefaultSize == 7)
				{
					// reset when handling number<-->string type conversions.
					int pubNumPrecision = StringUtil.ToInt32(normtdSysDataType.Tag, 38);
					int pubNumScale = StringUtil.ToInt32(normtdSysDataType.Description, 38);
					// new type.
					string nColTypeName = null;

					if (srcCol.GetRetryDelay() <= 0)
					{
						nColTypeName = "VARCHAR";
						colSize = 129;
					}
					else if (srcCol.GetRetryDelay() >= srcCol.GetPoolSize())
					{
						if (srcCol.GetRetryDelay() > pubNumScale)
						{
							nColTypeName = "VARCHAR";
							colSize = System.Math.Abs(srcCol.GetRetryDelay()) + 2; // sign + dot
						}
					}
					else if (srcCol.GetRetryDelay() < srcCol.GetPoolSize())
					{
						if (srcCol.GetRetryDelay() < 7)
						{
							nColTypeName = "FLOAT";
						}
						else if (srcCol.GetRetryDelay() < 15)
						{
							nColTypeName = "DOUBLE";
						}
						else
						{
							nColTypeName = "VARCHAR";
							colSize = System.Math.Abs(srcCol.GetPoolSize()) + 2; // sign + dot
						}
					}

					// A new type name repeats the map-and-describe steps, so the sizes come from
					// the new type; colSize passes the VARCHAR size, or the earlier size for FLOAT
					// and DOUBLE.
					if (nColTypeName != null)
					{
						normtdSysDataType = nucCdbConn.MapDataType(nColTypeName, colSize, srcCol.GetRetryDelay(), srcCol.GetPoolSize(), isUnsigned);
						nSysTypeInfo = DataAccessBase.DescribeType(normtdSysDataType, colSize, srcCol.GetRetryDelay(), srcCol.GetPoolSize());
						if (!StringUtil.EqualsIgnoreCase("MAX", nSysTypeInfo[1]))
						{
							colSize = StringUtil.ToInt32(nSysTypeInfo[1], -1);
							numeraticScale = StringUtil.ToInt32(nSysTypeInfo[1], -1);
							dateTimeScale = StringUtil.IsNullOrEmpty(nSysTypeInfo[2]) ? -1 : StringUtil.ToInt32(nSysTypeInfo[2], -1);
						}
						else
						{
							colSize = -1;
							numeraticScale = -1;
							dateTimeScale = -1;
						}
					}
				}


				// custom crafted type for those objects created by the driver.
				RecordList2<string> jsonCustomAttributeList = new RecordList2<string>();
				// Attributes form a flat name, value, name, value list holding the mapped type's
				// ColumnName and whether its DefaultSize is unsigned. The new entry copies id,
				// host, database, timeout, flags, charset and collation from the source column.
				jsonCustomAttributeList.Add("SystemDataType");
				jsonCustomAttributeList.Add(normtdSysDataType.ColumnName);
				jsonCustomAttributeList.Add("IsUnsigned");
				jsonCustomAttributeList.Add(DataAccessBase.IsUnsignedType(normtdSysDataType.DefaultSize).ToString());

				// start return
				normtdCols[colidx] = new ConnectionSettings5(srcCol.GetId(), srcCol.GetHost(), srcCol.GetDatabase(), rmtTableName, colName, normtdSysDataType.GetSize(),
						srcCol.GetTimeout(), colSize, numeraticScale, dateTimeScale, srcCol.AllowNulls(), srcCol.IsPooled(),
						srcCol.UseCache(), srcCol.TrackChanges(), srcCol.ForceEncryption(), srcCol.AllowBatch(), srcCol.LogQueries(), srcCol.GetCharset(),
						srcCol.GetCollation(), (System.Collections.Generic.IList<string>) jsonCustomAttributeList);
			}
			return normtdCols;
		}

		public static string FormatValue(object obj, System.Globalization.CultureInfo culture, string formatStr)
		{
			// Null becomes an empty string; only DateTime uses formatStr, other IFormattable
			// values use their default format with the culture, and anything else uses ToString.
			if (obj == null)
			{
				return "";
			}
			else if (obj is DateTime)
			{
				return ((DateTime)obj).ToString(formatStr, culture);
			}
			else if (obj is IFormattable)
			{
				return ((IFormattable)obj).ToString(null, culture);
			}
			else
			{
				return obj.ToString();
			}
		}

		public static int FindColumnIndex(ConnectionSettings5[] colmds, string colName, bool caseSensitive)
		{
			int idx = 0;
			// Returns the index of the first entry whose name matches, comparing GetUnitName when
			// set and otherwise GetPassword; returns -1 when nothing matches or the array is
			// empty.
			foreach (ConnectionSettings5 colmd in colmds)
			{
				if (colmd.GetUnitName() != null)
				{
					if (StringsEqual(colName, colmd.GetUnitName(), caseSensitive))
					{
						return idx;
					}
				}
				else
				{
					if (StringsEqual(colName, colmd.GetPassword(), caseSensitive))
					{
						return idx;
					}
				}
				idx++;
			}
			return -1;
		}

		public static void ExecuteBulkInsert(ITransactionalDatabase cconn, QualifiedName tTabInfo, ConnectionSettings5[] targetCols, string schemaName, string tableName, QueryOptions bulkOptions)
		{
			// Every column definition is forced nullable, and Depth 1 also clears Unsigned.
			ItemList2<ColumnSpec3> attrDefs = new ItemList2<ColumnSpec3>();
			for (int colIdx = 0; colIdx < targetCols.Length; colIdx++)
			{
				ConnectionSettings5 colmd = targetCols[colIdx];
				ColumnSpec3 attrDef = ReplicationTableHelper.CreateColumnInfo(colmd);
				attrDef.Nullable = true;
				if (bulkOptions.Depth == 1)
				{
					attrDef.Unsigned = false;
				}

				attrDefs.Add(attrDef);
			}

			InsertBuilder createTableStmt = new InsertBuilder(null);
			createTableStmt.SetTable(tTabInfo);
			createTableStmt.SetSchemaName(schemaName);
			createTableStmt.SetTableName(tableName);
			createTableStmt.SetColumns(attrDefs);



			// The text comes from the "Sqlite" dialect formatter, while the other helpers use
			// IdentifierFormatter.Create.
			IdentifierFormatter stmtFr = IdentifierFormatter.ForDialect("Sqlite");
			NamedItem stmt = new NamedItem(ParsedStatement.ParseSingle(stmtFr.Format(createTableStmt)), 1);
			// handle ddl
			EvdeFenStatement cstmt = null;
			// The result is closed before the handle, and close failures are swallowed so that an
			// exception thrown in finally does not replace an execution error.
			ResultSet rvltHanlder = null;
			try
			{
				// execute.
				cstmt = cconn.CreateTableHandle(stmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);


			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					try
					{
						rvltHanlder.Close();
					}
					catch (System.Exception)
					{
					}
				}

				if (cstmt != null)
				{
					try
					{
						cstmt.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}

		}

		public static bool TableExists(IStatementBuilder dmc, QualifiedName tTabInfo)
		{
			ConnectionSettings5[] colMetas;
			// Any exception from GetColumns is read as absence, and a null or empty column list
			// also gives false.
			try
			{
				colMetas = dmc.GetColumns(tTabInfo.GetCatalog(), tTabInfo.GetSchema(), tTabInfo.GetName(), null);
			}
			catch (System.Exception)
			{
				return false;
			}

			if (colMetas != null && colMetas.Length > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public static void ExecuteCreateTable(IStatementBuilder cconn, QualifiedName tTabInfo)
		{
			// Builds a TableRequest for the table and formats it with the default formatter.
			TableRequest droper = new TableRequest(null);
			droper.SetTable(tTabInfo);
			IdentifierFormatter stmtFr = IdentifierFormatter.Create();
			stmtFr.Write(droper);
			NamedItem stmt = new NamedItem(ParsedStatement.ParseSingle(stmtFr.GetText()), 1);
			// handle ddl
			EvdeFenStatement cstmt = null;
			ResultSet rvltHanlder = null;
			try
			{
				// execute.
				cstmt = cconn.CreateTableHandle(stmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);


			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					try
					{
						rvltHanlder.Close();
					}
					catch (System.Exception)
					{
					}
				}

				if (cstmt != null)
				{
					try
					{
						cstmt.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		public static void ExecuteRenameTable(DataAccessBase cconn, QualifiedName tTabInfo, QualifiedName rmtTabInfo)
		{
			QualifiedName alterSrc = null;

			string conectTabname = cconn.GetCurrentSchema();
			string srcRtabName;
			// When the new name's schema is missing or equals the current schema, ignoring case,
			// only its bare name becomes the rename target; otherwise the full qualified name is
			// used.
			if (rmtTabInfo.GetSchema() == null || StringUtil.EqualsIgnoreCase(conectTabname, rmtTabInfo.GetSchema()))
			{
				srcRtabName = rmtTabInfo.GetName();
				alterSrc = QualifiedName.Begin(srcRtabName).Build();
			}
			else
			{
				alterSrc = rmtTabInfo;
			}


			RenameSource renameTableStmt = new RenameSource(null);
			// alter table name
			TableRenameTarget renameTarget = new TableRenameTarget(alterSrc);
			renameTableStmt.SetRenameTarget(renameTarget);
			renameTableStmt.SetTable(tTabInfo);
			IdentifierFormatter stmtFr = IdentifierFormatter.Create();
			stmtFr.Write(renameTableStmt);
			NamedItem stmt = new NamedItem(ParsedStatement.ParseSingle(stmtFr.GetText()), 1);
			// handle ddl
			EvdeFenStatement cstmt = null;
			ResultSet rvltHanlder = null;
			try
			{
				// execute.
				cstmt = cconn.CreateTableHandle(stmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);
			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					// Unlike the other helpers, close failures here are not caught and reach the
					// caller.
					rvltHanlder.Close();
				}

				if (cstmt != null)
				{
					cstmt.Close();
				}
			}

		}

		public static void ExecuteDropTable(DataAccessBase cconn, QualifiedName tTabInfo)
		{
			// Builds a ParameterNode for the table and formats it with the default formatter.
			ParameterNode droper = new ParameterNode(null);
			droper.SetTable(tTabInfo);
			IdentifierFormatter stmtFr = IdentifierFormatter.Create();
			stmtFr.Write(droper);
			NamedItem stmt = new NamedItem(ParsedStatement.ParseSingle(stmtFr.GetText()), 1);
			// handle ddl
			EvdeFenStatement cstmt = null;
			ResultSet rvltHanlder = null;
			try
			{
				// execute.
				cstmt = cconn.CreateTableHandle(stmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);


			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					try
					{
						rvltHanlder.Close();
					}
					catch (System.Exception)
					{
					}
				}

				if (cstmt != null)
				{
					try
					{
						cstmt.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		public static void CopyTableData(DataAccessBase cconn, QualifiedName tTabInfo, QualifiedName rmtTabInfo)
		{
			// query colmetas.
			ConnectionSettings5[] srcCols = cconn.GetColumns(tTabInfo.GetCatalog(), tTabInfo.GetSchema(), tTabInfo.GetName(), null);

			// make new table.
			ItemList2<SqlNode> colDefs = new ItemList2<SqlNode>();
			// The column list comes from the source table tTabInfo, named by GetPassword.
			for (int colIdx = 0; colIdx < srcCols.Length; colIdx++)
			{
				ConnectionSettings5 colmd = srcCols[colIdx];

				ColumnExpression newColDef = new ColumnExpression(colmd.GetPassword());
				colDefs.Add(newColDef);
			}

			DerivedTable copyFromTableSel = new DerivedTable(null);
			copyFromTableSel.SetColumns(colDefs);
			copyFromTableSel.SetTable(tTabInfo);

			// The same column expressions serve as the select list from tTabInfo and as the column
			// list of the statement targeting rmtTabInfo.
			SqlLiteralValue crtasStmt = new SqlLiteralValue(null);
			crtasStmt.SetTable(rmtTabInfo);
			crtasStmt.SetColumns(colDefs);
			crtasStmt.SetQuery(copyFromTableSel);


			IdentifierFormatter stmtFr = IdentifierFormatter.Create();
			stmtFr.Write(crtasStmt);
			NamedItem stmt = new NamedItem(ParsedStatement.ParseSingle(stmtFr.GetText()), 1);
			EvdeFenStatement cstmt = null;
			ResultSet rvltHanlder = null;
			try
			{
				// execute.
				cstmt = cconn.CreateTableHandle(stmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);

			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					try
					{
						rvltHanlder.Close();
					}
					catch (System.Exception)
					{
					}
				}

				if (cstmt != null)
				{
					try
					{
						cstmt.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		public static void BuildMergeStatement(DataAccessBase cconn, QualifiedName tTabInfo, ConnectionSettings5[] targetCols, QualifiedName rmtTabInfo, QueryOptions bulkOptions)
		{
			// Merge into.
			string tempTabForm = cconn.QuoteName(tTabInfo);
			// rmtTabInfo is the merge target, aliased D, and tTabInfo is the source, aliased S.
			string tempTabAlias = "S"; // source
			string rtTabForm = cconn.QuoteName(rmtTabInfo);
			string rtTabAlias = "D"; // dest
			SqlBuilder sfwconds = new SqlBuilder(),
					nonKeyConds = new SqlBuilder(),
					updateSetClauseB = new SqlBuilder(),
					insertColListB = new SqlBuilder(),
					insertColValueB = new SqlBuilder();
			foreach (ConnectionSettings5 tColMd in targetCols)
			{
				string crtColN = cconn.QuoteColumnName(tColMd.GetPassword());
				string tColN = crtColN;
				bool isPrimary = false;
				// Key columns go into the ON condition; the others go into the fallback condition
				// and the UPDATE SET list; every column goes into both INSERT lists.
				if (IsMatchingKey(tColMd, bulkOptions))
				{
					if (sfwconds.GetLength() > 0)
					{
						sfwconds.Append(" AND ");
					}

					sfwconds.Append(rtTabAlias).Append(".").Append(tColN);
					sfwconds.Append("=");
					sfwconds.Append(tempTabAlias).Append(".").Append(crtColN);
					isPrimary = true;
				}
				else
				{
					if (nonKeyConds.GetLength() > 0)
					{
						nonKeyConds.Append(" AND ");
					}

					nonKeyConds.Append(rtTabAlias).Append(".").Append(tColN);
					nonKeyConds.Append("=");
					nonKeyConds.Append(tempTabAlias).Append(".").Append(crtColN);
				}


				if (!isPrimary)
				{
					if (updateSetClauseB.GetLength() > 0)
					{
						updateSetClauseB.Append(", ");
					}
					updateSetClauseB.Append(rtTabAlias).Append(".").Append(tColN);
					updateSetClauseB.Append("=");
					updateSetClauseB.Append(tempTabAlias).Append(".").Append(crtColN);
				}

				if (insertColListB.GetLength() > 0)
				{
					insertColListB.Append(", ");
				}

				insertColListB.Append(tColN);

				if (insertColValueB.GetLength() > 0)
				{
					insertColValueB.Append(", ");
				}
				insertColValueB.Append(tempTabAlias).Append(".").Append(crtColN);
			}


			// With Width 1 and an explicit column list, the ON condition is rebuilt from that list
			// in its own order, replacing the keys found above.
			if (bulkOptions.Width == 1 && bulkOptions.Columns != null)
			{
				string[] pkColNames = bulkOptions.Columns;

				sfwconds = new SqlBuilder(); // empty this sb.
				foreach (string pkColN in pkColNames)
				{
					string colN = cconn.QuoteColumnName(pkColN);
					string tColN = colN;

					if (sfwconds.GetLength() > 0)
					{
						sfwconds.Append(" AND ");
					}

					sfwconds.Append(rtTabAlias).Append(".").Append(tColN);
					sfwconds.Append("=");
					sfwconds.Append(tempTabAlias).Append(".").Append(colN);
				}
			}
			SqlBuilder sqlB = new SqlBuilder();
			// Trace for target columns id (a key) and name: MERGE INTO <target> AS D USING
			// <source> AS S ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET D.name=S.name WHEN NOT
			// MATCHED THEN INSERT (id, name) VALUES (S.id, S.name); with each name quoted by
			// QuoteColumnName. With no key columns, ON compares all columns; with only key
			// columns, the UPDATE clause is left out.
			sqlB.Append("MERGE INTO ").Append(rtTabForm).Append(" AS ").Append(rtTabAlias)
					.Append(" USING ")
					.Append(" ").Append(tempTabForm).Append(" AS ").Append(tempTabAlias)
					.Append(" ON (")
					.Append(sfwconds.GetLength() > 0 ? sfwconds : nonKeyConds)
					.Append(")")
					.Append(updateSetClauseB.GetLength() > 0 ? (" WHEN MATCHED THEN UPDATE SET " + updateSetClauseB) : "")
					.Append(" WHEN NOT MATCHED THEN")
					.Append(" INSERT (").Append(insertColListB).Append(")")
					.Append(" VALUES (").Append(insertColValueB).Append(");");

			NamedItem mergeIntotmt = new NamedItem(ParsedStatement.ParseSingle(sqlB.ToString()), 1);
			EvdeFenStatement cstmt = null;
			ResultSet rvltHanlder = null;
			try
			{
				// handle stmt
				cstmt = cconn.CreateTableHandle(mergeIntotmt);
				rvltHanlder = cconn.CreateTable(cstmt, new TypedValueList(), 0);

			}
			finally
			{
				// clear underlaying resouces.
				if (rvltHanlder != null)
				{
					try
					{
						rvltHanlder.Close();
					}
					catch (System.Exception)
					{
					}
				}
				if (cstmt != null)
				{
					try
					{
						cstmt.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Only copy selected(targeted) cols.
		/// </summary>
		public static ConnectionSettings5[] SelectByIndexes(ConnectionSettings5[] availCols, int[] targetCols)
		{
			// Entries of -1 are skipped and the rest index into availCols in the order given, so
			// [2, -1, 0] yields availCols[2] then availCols[0].
			RecordList2<ConnectionSettings5> newCols = new RecordList2<ConnectionSettings5>();
			for (int colIdx = 0; colIdx < targetCols.Length; colIdx++)
			{
				if (targetCols[colIdx] == -1)
				{
					continue;
				}

				newCols.Add(availCols[targetCols[colIdx]]);
			}

			ConnectionSettings5[] resultCols = newCols.ToArray();
			return resultCols;
		}

		public static int MapTypeCode(int dataType)
		{
			// Listed codes are remapped, so 14 and 1014 give 10 and 1012 gives 12; any other code
			// is returned unchanged.
			switch (dataType)
			{
				case 14:
				case 1014:
					return 10;
				case 10:
				case 1010:
					return 11;
				case 11:
				case 1011:
					return 12;
				case 1012:
					return 12;
			}
			return dataType;
		}

		/// <summary>
		/// With Width 1, a column is a key only if its GetPassword name appears in Columns,
		/// ignoring case, and a null Columns gives false; otherwise the column's AllowBatch flag
		/// decides.
		/// </summary>
		public static bool IsMatchingKey(ConnectionSettings5 colMeta, QueryOptions bulkOptions)
		{
			// if paramed primary
			if (bulkOptions.Width == 1)
			{
				string colN = colMeta.GetPassword();
				if (bulkOptions.Columns != null)
				{
					foreach (string pkColN in bulkOptions.Columns)
					{
						if (StringUtil.EqualsIgnoreCase(colN, pkColN))
						{
							return true;
						}
					}
				}
				return false;
			}
			// default.
			return colMeta.AllowBatch();
		}

		public static void BeginTransaction(DataAccessBase conn, bool createTables, bool manageTransaction, Logger logger)
		{
			// When the caller manages no transaction, only a log entry is written.
			if (!manageTransaction)
			{
				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Temporary Table Mode]"), "Skin verify.");
				}
			}
			else
			{
				// If the temporary table contains DDL, we cannot manage the internal transaction, so we use auto-commit instead.
				bool tempTableAutoCommit = false;

				// When tables are created on a connection where DDL causes a commit, any open
				// transaction is committed now and none is begun; in every other case a
				// transaction is begun if none is open.
				if (createTables)
				{
					if (!conn.CreateCapabilities().DdlCausesCommit)
					{
						if (conn.GetCurrentTransaction() == null)
						{
							conn.BeginTransaction();
						}
					}
					else
					{
						if (conn.GetCurrentTransaction() != null)
						{
							conn.Commit();
						}

						tempTableAutoCommit = true;
					}
				}
				else
				{
					if (conn.GetCurrentTransaction() == null)
					{
						conn.BeginTransaction();
					}
				}

				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), tempTableAutoCommit ? "Commit and skip begin transaction." : "Verify and begin transaction.");
				}
			}
		}

		public static void CommitTransaction(DataAccessBase conn, bool createTables, bool manageTransaction, Logger logger)
		{
			if (!manageTransaction)
			{
				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), "Skin verify.");
				}
			}
			else
			{
				// If the temporary table contains DDL, we cannot manage the internal transaction, so we use auto-commit instead.
				bool tempTableAutoCommit = false;

				// An open transaction is committed when no tables are created or DDL does not
				// cause a commit; the other case is logged as a skipped commit.
				if (createTables)
				{
					if (!conn.CreateCapabilities().DdlCausesCommit)
					{
						if (conn.GetCurrentTransaction() != null)
						{
							conn.Commit();
						}
					}
					else
					{
						if (conn.GetCurrentTransaction() == null)
						{
							conn.Commit();
						}

						tempTableAutoCommit = true;
					}
				}
				else
				{
					if (conn.GetCurrentTransaction() != null)
					{
						conn.Commit();
					}
				}

				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), tempTableAutoCommit ? "Skip commit transaction" : "Commit transaction.");
				}
			}
		}

		public static void RollbackTransaction(DataAccessBase conn, bool createTables, bool manageTransaction, Logger logger, System.Exception e)
		{
			// The failure is logged first, whatever manageTransaction is.
			if (logger != null)
			{
				logger.Log(DataAccessBase.LogLevelError, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), StringUtil.GetErrorMessage(e));
			}

			if (!manageTransaction)
			{
				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), "Skin verify.");
				}
			}
			else
			{
				// If the temporary table contains DDL, we cannot manage the internal transaction, so we use auto-commit instead.
				bool tempTableAutoCommit = false;

				// A rollback failure is logged and not rethrown, so the caller keeps handling the
				// original exception.
				try
				{
					if (createTables)
					{
						if (!conn.CreateCapabilities().DdlCausesCommit)
						{
							if (conn.GetCurrentTransaction() != null)
							{
								conn.Rollback();
							}
						}
						else
						{
							if (conn.GetCurrentTransaction() == null)
							{
								conn.Rollback();
							}

							tempTableAutoCommit = true;
						}
					}
					else
					{
						if (conn.GetCurrentTransaction() != null)
						{
							conn.Rollback();
						}
					}


					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), tempTableAutoCommit ? "Skip rollback transaction" : "Rollback transaction.");
					}
				}
				catch (System.Exception ee)
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelError, LogEntry.SqlBulkLog.WithPrefix(conn.GetLogPrefix()).WithMessage("[Table ContainsDDL]"), "Unable to rollback transaction. Error: " + StringUtil.GetErrorMessage(ee));
					}
				}
			}
		}

		/// <summary>
		/// Takes the same leading parameters as the transaction helpers and has no effect.
		/// </summary>
		public static void DoNothing(DataAccessBase conn, bool createTables)
		{
		}


		/// <summary>
		/// concert timezoneinfo like -02:00 or -0200 ( HH:mm or HHmm) into TT:TT.
		/// </summary>
		/// <returns> TT:TT </returns>
		public static string NormalizeUtcOffset(string datLike)
		{
			if (datLike == null)
			{
				return null;
			}
			else
			{
				// The offset starts at the first '+', or at the first '-' if there is no '+'; with
				// neither sign, or when the offset already has a colon, the input is returned
				// unchanged.
				int tzInfoIdx = (datLike.IndexOf('+') != -1) ? datLike.IndexOf('+') : datLike.IndexOf('-');

				if (tzInfoIdx == -1)
				{
					return datLike;
				}

				string tzInfo = StringSlicer.From(datLike, tzInfoIdx);

				if (tzInfo.IndexOf(':') != -1)
				{
					return datLike;
				}

				string datPart = StringSlicer.Range(datLike, 0, tzInfoIdx);
				// A bare sign with no digits is dropped.
				if (tzInfo.Length == 1)
				{
					return datPart;
				}

				// The sign.
				char signPart = tzInfo[0];
				// Up to two characters after the sign are the hour, zero-padded, and anything from
				// index 3 on is the minutes, else 00. For example, "10:15-0230" gives
				// "10:15-02:30" and "10:15+5" gives "10:15+05:00".
				string hourPart = (tzInfo.Length > 2) ? StringSlicer.Range(tzInfo, 1, 3) : StringSlicer.From(tzInfo, 1);
				if (hourPart.Length == 1)
				{
					hourPart = '0' + hourPart;
				}

				// count mins,
				string minPart = "00";
				if (tzInfo.Length > 3)
				{
					minPart = StringSlicer.From(tzInfo, 3);
				}
				return datPart + signPart + hourPart + ":" + minPart;
			}
		}
	}
}
