/*
 * Implements the Oracle side of the data provider. When a connection opens it sets the SQL syntax
 * and a table-name length limit based on the server version, and that limit is used to truncate
 * every table name the class builds. It also supplies the type mapping list, turns limit/offset
 * into ROWNUM queries, and builds MERGE statements that copy a staging table into a target.
 * Staging tables are global temporary tables recorded in _addedTempTable; PreWrite and PostWrite
 * skip those tables, and TruncateTempTable only empties those. For other tables, PreWrite fills
 * _removeIndexes with the indexes and constraints it disables, and PostWrite re-enables them and
 * drains the list. SetReplicationMode chooses between LogMiner and Flashback, and it must run
 * before the first GetStorageStrategy call, because that call caches its builder.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace ConnectionProperties
{
	/// <summary>
	/// Oracle用のデータプロバイダ
	///</summary>
	internal class OracleDataProvider : BaseProvider
	{
		/// <summary>
		/// ログモード情報
		/// </summary>
		protected internal LogModeInfo LogModeInfo;
		/// <summary>
		/// Stays zero until ConfigureSession runs with connected true. Name truncation in Merge,
		/// PreWrite, PostWrite, CreateTempTable and TruncateTempTable uses it, and each new
		/// OracleCommand receives it.
		/// </summary>
		private int _maxTableNameLength;
		/// <summary>
		/// Built on the first GetStorageStrategy call and never reset in this class. Later calls
		/// get the same builder whatever arguments they pass.
		/// </summary>
		private CommandBuilder2 _storageStrategy;
		/// <summary>
		/// Holds the indexes and constraints that PreWrite disabled, each tagged with its truncated
		/// table name so entries for several tables can coexist. PostWrite removes an entry only
		/// after re-enabling it.
		/// </summary>
		private ResultList<IndexInfo2> _removeIndexes = new ResultList<IndexInfo2>();
		/// <summary>
		/// Stays null until the first CreateTempTable call. Membership in this list makes PreWrite
		/// and PostWrite skip a table and allows TruncateTempTable to empty it.
		/// </summary>
		private ItemList2<string> _addedTempTable = null;
        /// <summary>
        /// Defaults to true, so if SetReplicationMode never ran, GetStorageStrategy picks the
        /// LogMiner builders.
        /// </summary>
        private bool _useLogMiner = true;
        /// <summary>
        /// This private field is only ever assigned true in this class, so the temp-table skip in
        /// PreWrite and PostWrite depends only on the table being listed in _addedTempTable.
        /// </summary>
        private bool _isInsert = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionInfo">ค่าคุณสมบัติของ Connection</param>
        public OracleDataProvider(ConnectionInfo connectionInfo) : base(connectionInfo)
		{
		}

		/// <summary>
		/// OnConnected
		/// </summary>
		/// <param name="connected"></param>
		protected internal override void ConfigureSession(bool connected)
		{
			// The base runs first, so the Oracle syntax set on the next line is the value that
			// remains.
			base.ConfigureSession(connected);
			SyntaxType = GenericDataAccess.OracleSyntax;

			// The length limit is only recomputed on a connected call. A disconnected call leaves
			// the previous value in place.
			if (connected)
			{
				// Uses the cached version. If the version query fails, the fallback 12.0 is used,
				// which gives a limit of 30.
				var ver = GetServerVersion();
				int maxLen;
				
				// && binds tighter than ||, so 12.2 and later, or any major version above 12, gets
				// 128. For example, 12.1 gives 30 and 19.3 gives 128.
				if (ver.Major == 12 && ver.Minor >= 2 || ver.Major > 12)
				{
					maxLen = 128;
				}
				else
				{
					maxLen = 30;
				}

				// The "tablenamemaxsize" property is parsed with maxLen as the default. On a 12.2
				// server a setting of 50 stays 50, 200 is clipped to 128, and -1 becomes 128.
				_maxTableNameLength = PropertyNameValidator.ParseIntOrDefault(GetProperty("tablenamemaxsize"), maxLen);
				// Only values above the version limit, or exactly -1, are replaced. Any other
				// value is kept as parsed.
				if (_maxTableNameLength > maxLen || _maxTableNameLength == -1)
				{
					_maxTableNameLength = maxLen;
				}
			}
		}

		/// <summary>
		/// DbProviderFactoryの名前
		/// </summary>
		public override string GetProviderName()
		{
			return "CDataOracleDataAccess";
		}

		/// <summary>
		/// Oracle のバージョン
		/// </summary>
		public override IntPair GetServerVersion()
		{
			// QueryServerVersion always returns a pair, so the query runs once and later calls are
			// served from the cache.
			if (CachedServerVersion == null)
			{
				CachedServerVersion = QueryServerVersion();
			}

			return CachedServerVersion;
		}

		/// <summary>
		/// Getting Oracle version(C#)
		/// </summary>
		private IntPair QueryServerVersion()
		{
			ConnectionHandle2 cmd = null;
			ResultSet rdr = null;
			try
			{
				// Reads the VERSION of the first returned row whose PRODUCT starts with "Oracle".
				var sql = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
				cmd = PrepareCommand(new CommandRequest(SqlParser.Parse(sql), 1));
				rdr = ExecuteQuery(cmd, null, 0);
				// If no row comes back, control falls past the try block to the 12.0 default at
				// the end of the method.
				if (rdr.Read())
				{
					var verStr = (string)rdr.GetValue(0);
					LogFormat(GenericDataAccess.LogVerbose, "Current server version: {0}", verStr);

					// The version text is split on dots, and major and minor come from the first
					// two parts: "19.0.0.0.0" gives (19, 0). Text with fewer than two parts throws
					// inside the try and ends with the default.
					var verNums = PropertyNameValidator.Split(verStr, '.');
					return new IntPair(PropertyNameValidator.ToInt(verNums[0]), PropertyNameValidator.ToInt(verNums[1]));
                }
			}
			catch (Exception ex)
			{
				// Failures are logged at info level and not rethrown, so a version lookup never
				// stops the session setup.
				LogFormat(GenericDataAccess.LogInfo, "Getting Oracle version is failed. error: {0}", PropertyNameValidator.GetErrorMessage(ex));
			}
			finally
			{
				// The reader is closed before the command, and each close swallows its own error
				// so the other close still runs.
				if (rdr != null)
				{
					try
					{
						rdr.Close();
					}
					catch (Exception ) { }
				}

				if (cmd != null)
				{
					try
					{
						cmd.Close();
					}
					catch (Exception ) { }
				}
			}

			// デフォルト値
			return new IntPair(12, 0);
		}

		/// <summary>
		/// カラム情報を取得
		/// </summary>        
		public override ColumnInfo[] GetColumns(string catalog, string schema,
												  string table, string columnPattern)
		{
			// The connection is checked before logging and before any lookup. Only catalog, schema
			// and table are passed on to GetColumnsInternal.
			CheckConnection();
			LogMessage(PropertyNameValidator.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), GenericDataAccess.LogInfo);
			return GetColumnsInternal(catalog, schema, table);
		}

		/// <summary>
		/// ドライバファクトリを取得する    
		/// </summary>
		/// <param name="Catalog"></param>
		/// <param name="Schema"></param>
		/// <param name="testOptions"></param>
		/// <returns></returns>        
		protected internal override DriverFactory GetDriverFactory(string Catalog, string Schema,
													   ContextVariables<string, string> testOptions)
		{
			// The same OCI driver factory is returned whatever catalog, schema or options are
			// passed.
			return DriverFactory.GetInstance("System.Data.CData.OracleOci");
		}

		/// <summary>
		///  コマンドの作成
		/// </summary>        
		protected internal override DbCommand2 CreateCommand()
		{
			// Each call creates a new command that receives the name length limit current at that
			// moment.
			return new OracleCommand(this, _maxTableNameLength, false, true);
		}

        /// <summary>
        ///  型情報一覧
        /// </summary>
        protected internal override ItemList GetDataTypeMap()
        {
            // Builds an ordered list of generic-to-Oracle type mappings. Several entries share an
            // Oracle type name: NUMBER for the bit and all numeric types, BLOB for both binary
            // types, TIMESTAMP for time and timestamp, and VARCHAR2 twice. ProviderType and
            // DataType are what tell them apart. Every entry is marked IsBestMatch except the UUID
            // entry.
            var info = new ItemList();

            // VarChar
            var seg1 = new TypeMapping();
            seg1.TypeName = "VARCHAR2";
            seg1.ProviderType = 16;
            // VARCHAR2 is capped at 4000 and sized through the "length" parameter. CLOB below
            // shares provider type 16 but is unbounded.
            seg1.ColumnSize = 4000;
            seg1.CreateFormat = "VARCHAR2({0})";
            seg1.CreateParameters = "length";
            seg1.DataType = "VARCHAR";
            seg1.IsFixedLength = false;
            seg1.IsBestMatch = true;
            seg1.ParameterConverter = null;
            seg1.ValueConverter = null;
            info.Add(seg1);

            // Clob
            var seg2 = new TypeMapping();
            seg2.TypeName = "CLOB";
            seg2.ProviderType = 16;
            seg2.ColumnSize = int.MaxValue;
            seg2.CreateFormat = "CLOB";
            seg2.CreateParameters = null;
            seg2.DataType = "VARCHAR";
            // CLOB has no create parameters, so a column created from this mapping is emitted as
            // plain CLOB.
            seg2.IsFixedLength = true;
            seg2.IsBestMatch = true;
            seg2.ParameterConverter = null;
            seg2.ValueConverter = null;
            info.Add(seg2);

            // Char
            var seg3 = new TypeMapping();
            seg3.TypeName = "CHAR";
            seg3.ProviderType = 23;
            seg3.ColumnSize = 255;
            seg3.CreateFormat = "CHAR({0})";
            seg3.CreateParameters = "length";
            seg3.DataType = "CHAR";
            seg3.IsFixedLength = false;
            seg3.IsBestMatch = true;
            seg3.ParameterConverter = null;
            seg3.ValueConverter = null;
            info.Add(seg3);

            // Char (VARCHAR2)
            var seg4 = new TypeMapping();
            seg4.TypeName = "VARCHAR2";
            // This second VARCHAR2 entry serves provider type 23, with 16 as the alternate, and an
            // unbounded size, unlike the 4000-limited entry above.
            seg4.AlternateProviderType = 16;
            seg4.ProviderType = 23;
            seg4.ColumnSize = int.MaxValue;
            seg4.CreateFormat = "VARCHAR2({0})";
            seg4.CreateParameters = "length";
            seg4.DataType = "CHAR";
            seg4.IsFixedLength = false;
            seg4.IsBestMatch = true;
            seg4.ParameterConverter = null;
            seg4.ValueConverter = null; 
            info.Add(seg4);

            // Bit
            var seg5 = new TypeMapping();
            seg5.TypeName = "NUMBER";
            // Bits are stored as NUMBER. ConvertValue turns a bool into 1 or 0 for provider type
            // 3, which is this entry's type.
            seg5.AlternateProviderType = 7;
            seg5.ProviderType = 3;
            seg5.ColumnSize = 38;
            seg5.CreateFormat = "NUMBER";
            seg5.CreateParameters = null;
            seg5.DataType = "BIT";
            seg5.IsFixedLength = true;
            seg5.IsBestMatch = true;
            seg5.ParameterConverter = null;
            seg5.ValueConverter = null;
            info.Add(seg5);

            // Binary
            var seg6 = new TypeMapping();
            seg6.TypeName = "BLOB";
            seg6.ProviderType = 1;
            seg6.ColumnSize = int.MaxValue;
            seg6.CreateFormat = "BLOB";
            seg6.CreateParameters = null;
            seg6.DataType = "BINARY";
            seg6.IsFixedLength = true;
            seg6.IsBestMatch = true;
            seg6.ParameterConverter = null;
            seg6.ValueConverter = null;
            info.Add(seg6);

            // VarBinary
            var seg7 = new TypeMapping();
            seg7.TypeName = "BLOB";
            seg7.ProviderType = 1;
            seg7.ColumnSize = int.MaxValue;
            seg7.CreateFormat = "BLOB";
            seg7.CreateParameters = null;
            seg7.DataType = "VARBINARY";
            seg7.IsFixedLength = true;
            seg7.IsBestMatch = true;
            seg7.ParameterConverter = null;
            seg7.ValueConverter = null;
            info.Add(seg7);

            // Int64
            var seg8 = new TypeMapping();
            seg8.TypeName = "NUMBER";
            seg8.ProviderType = 12;
            seg8.ColumnSize = 38;
            seg8.CreateFormat = "NUMBER";
            seg8.CreateParameters = null;
            seg8.DataType = "BIGINT";
            seg8.IsFixedLength = true;
            seg8.IsBestMatch = true;
            seg8.ParameterConverter = null;
            seg8.ValueConverter = null;
            info.Add(seg8);

            // Int32
            var seg9 = new TypeMapping();
            seg9.TypeName = "NUMBER";
            seg9.ProviderType = 11;
            seg9.ColumnSize = 38;
            seg9.CreateFormat = "NUMBER";
            seg9.CreateParameters = null;
            seg9.DataType = "INTEGER";
            seg9.IsFixedLength = true;
            seg9.IsBestMatch = true;
            seg9.ParameterConverter = null;
            seg9.ValueConverter = null;
            info.Add(seg9);

            // Int16
            var seg10 = new TypeMapping();
            seg10.TypeName = "NUMBER";
            seg10.ProviderType = 10;
            seg10.ColumnSize = 38;
            seg10.CreateFormat = "NUMBER";
            seg10.CreateParameters = null;
            seg10.DataType = "SMALLINT";
            seg10.IsFixedLength = true;
            seg10.IsBestMatch = true;
            seg10.ParameterConverter = null;
            seg10.ValueConverter = null;
            info.Add(seg10);

            // Float
            var seg11 = new TypeMapping();
            seg11.TypeName = "NUMBER";
            seg11.ProviderType = 15;
            seg11.ColumnSize = 38;
            seg11.CreateFormat = "NUMBER";
            seg11.CreateParameters = null;
            seg11.DataType = "FLOAT";
            seg11.IsFixedLength = true;
            seg11.IsBestMatch = true;
            seg11.ParameterConverter = null;
            seg11.ValueConverter = null;
            info.Add(seg11);

            // Double
            var seg12 = new TypeMapping();
            seg12.TypeName = "NUMBER";
            seg12.ProviderType = 8;
            seg12.ColumnSize = 38;
            seg12.CreateFormat = "NUMBER";
            seg12.CreateParameters = null;
            seg12.DataType = "DOUBLE";
            seg12.IsFixedLength = true;
            seg12.IsBestMatch = true;
            seg12.ParameterConverter = null;
            seg12.ValueConverter = null;
            info.Add(seg12);

            // Decimal
            var seg13 = new TypeMapping();
            seg13.TypeName = "NUMBER";
            seg13.ProviderType = 7;
            seg13.ColumnSize = 38;
            seg13.CreateFormat = "NUMBER";
            seg13.CreateParameters = null;
            seg13.DataType = "DECIMAL";
            seg13.IsFixedLength = true;
            seg13.IsBestMatch = true;
            seg13.ParameterConverter = null;
            seg13.ValueConverter = null;
            info.Add(seg13);

            // Date
            var seg14 = new TypeMapping();
            seg14.TypeName = "DATE";
            seg14.ProviderType = 5;
            seg14.ColumnSize = 7;
            seg14.CreateFormat = "DATE";
            seg14.CreateParameters = null;
            seg14.DataType = "DATE";
            seg14.IsFixedLength = true;
            seg14.IsBestMatch = true;
            seg14.ParameterConverter = null;
            seg14.ValueConverter = null;
            info.Add(seg14);

            // Time
            var seg15 = new TypeMapping();
            seg15.TypeName = "TIMESTAMP";
            seg15.ProviderType = 17;
            // Time and timestamp both create TIMESTAMP columns; provider types 17 and 6 separate
            // them.
            seg15.ColumnSize = 11;
            seg15.CreateFormat = "TIMESTAMP";
            seg15.CreateParameters = null;
            seg15.DataType = "TIME";
            seg15.IsFixedLength = true;
            seg15.IsBestMatch = true;
            seg15.ParameterConverter = null;
            seg15.ValueConverter = null;
            info.Add(seg15);

            // Timestamp
            var seg16 = new TypeMapping();
            seg16.TypeName = "TIMESTAMP";
            seg16.ProviderType = 6;
            seg16.ColumnSize = 11;
            seg16.CreateFormat = "TIMESTAMP";
            seg16.CreateParameters = null;
            seg16.DataType = "TIMESTAMP";
            seg16.IsFixedLength = true;
            seg16.IsBestMatch = true;
            seg16.ParameterConverter = null;
            seg16.ValueConverter = null;
            info.Add(seg16);

            // Uuid
            var seg17 = new TypeMapping();
            // The UUID type name already carries its length. CreateParameters is null here, and
            // IsBestMatch is false, unlike every other entry. ConvertValue sends values of this
            // provider type as strings.
            seg17.TypeName = "VARCHAR2(36)"; // GUID expressed as a string only.
            seg17.ProviderType = 9;
            seg17.ColumnSize = 36;
			seg17.CreateFormat = "VARCHAR2({0})";
            seg17.CreateParameters = null;
            seg17.DataType = "UUID";
            seg17.IsFixedLength = false;
            seg17.IsBestMatch = false;
            seg17.ParameterConverter = null;
            seg17.ValueConverter = null;
            info.Add(seg17);

            return info;
        }

		/// <summary>
		/// 現在はOracleで一時的テーブルをサポートしており。一時的テーブルを作られます
		/// </summary>
		protected internal override bool SupportsTempTable(string sqlType)
		{
			// Returns true whatever sqlType is passed.
			var result = true;

			return result;
		}

		/// <summary>
		/// クエリの実行
		/// </summary>
		public override ResultSet ExecuteQuery(ConnectionHandle2 handle, ParameterCache parameters, int timeout)
		{
			// Only a query whose source is a TABLE(...) function triggers a truncate of the table
			// named inside it before the query runs. TruncateTempTable acts only when that table
			// is a recorded temp table.
			if (handle.GetQuery().GetSource().GetKind() == SqlNodeKind.IsFunction)
			{
				var func = handle.GetQuery().GetSource().GetFunction();
				if (func != null && PropertyNameValidator.NameEquals("TABLE", func.GetName()))
				{
					var tableFunc = func.GetTable();
					TruncateTempTable(tableFunc);
                }
            }

			return base.ExecuteQuery(handle, parameters, timeout);
		}

		/// <summary>
		/// マージ処理
		/// </summary>
		public override void Merge(TableName sourceTable, TableName targetTable, SyncOptions options)
		{
			// Fails before reading any metadata when the base class reports that MERGE is
			// unsupported.
			if (!SupportsMerge())
			{
				throw new SchemaWarningException(ErrorFactory.Format("The merge operation is not supported in {0} data base.", GetDatabaseType()));
			}

			// The column list comes from the target table. The positions of key columns, as
			// decided by ColumnLookup.IsKeyColumn with the given options, are collected for the ON
			// clause.
			var cols = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null);
			var colNames = new ItemList2<string>();
			var identiryColIndexes = new ItemList2<int>();
			for (var i = 0; i < cols.Length; i++)
			{
				var col = cols[i];
				colNames.Add(col.GetName());
				if (ColumnLookup.IsKeyColumn(col, options))
				{
					identiryColIndexes.Add(i);
				}
			}

			// Copies the key positions into a plain array for BuildMergeSql.
			var indexes = new int[identiryColIndexes.GetCount()];
			for (var i = 0; i < indexes.Length; i++)
			{
				indexes[i] = identiryColIndexes.GetAt(i);
			}

			// Both names are truncated to the same limit CreateTempTable used and then quoted, so
			// the source name matches the staging table created earlier.
			var target = QuoteTableName(GenericDataAccess.TruncateTableName(targetTable, _maxTableNameLength));
			var source = QuoteTableName(GenericDataAccess.TruncateTableName(sourceTable, _maxTableNameLength));
			var sql = BuildMergeSql(target, source, colNames, indexes);
			try
			{
				// PreWrite sits inside the try so PostWrite always runs, even when the MERGE
				// throws. PreWrite itself never throws, because it logs its own failures.
				PreWrite(targetTable, options);
				ExecuteNonQuery(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.Other), 1), null, 0);
            }
			finally
			{
				PostWrite(targetTable, options);
			}

            // The source is truncated only after a successful MERGE. If the MERGE throws, the
            // finally block still runs PostWrite, but the exception skips this line.
            TruncateTempTable(sourceTable);
        }

		/// <summary>
		/// InsertとUpdateの後の処理
		/// </summary>
		public override void PostWrite(TableName tableName, SyncOptions options)
		{
			// Mirrors PreWrite: with the option off, nothing was disabled, so there is nothing to
			// restore.
			if (!options.DisableOracleIndexesOnInsert)
			{
				LogFormat(GenericDataAccess.LogVerbose, "Ignore PostWrite when DisableOracleIndexesOnInsert is set to false. ");
				return;
			}

			// Truncated the same way as in PreWrite, so the name matches the TableName stored on
			// the saved entries.
			var table = GenericDataAccess.TruncateTableName(tableName, _maxTableNameLength);

			// 一時的テーブルの制約を無効化する処理をスキップ
			if (_addedTempTable != null && _addedTempTable.Contains(table.GetName()) && _isInsert)
			{
				// Recorded temp tables are skipped in both PreWrite and PostWrite, so their
				// indexes are never touched.
				LogFormat(GenericDataAccess.LogVerbose, "Ignore PostWrite when the '{0}' table is the temp table. ", table.GetName());
				return;
			}

			try
			{
				// Two passes, both walking backwards so RemoveAt never shifts an entry that has
				// not been visited yet. The first pass rebuilds ordinary indexes, whose constraint
				// type is anything except "P", and the second re-enables primary keys.
				for (var i = _removeIndexes.GetCount() - 1; i >= 0; i--)
				{
					var idx = _removeIndexes.GetAt(i);
					if (PropertyNameValidator.TextEquals(idx.TableName, table.GetName())
                        && !PropertyNameValidator.TextEquals("P", idx.ConstraintType))
					{
						// インデックスを復旧
						LogFormat(GenericDataAccess.LogVerbose, "Enable the '{0}' index.", idx.IndexName);

						// REBUILD makes usable again an index that PreWrite marked UNUSABLE.
						ExecuteNonQuery(new CommandRequest(new SqlParser("ALTER INDEX " + idx.IndexName + " REBUILD", null, SqlNodeKind.Other), 1), null, 0);
						// An entry is dropped only after its statement succeeds. If a statement
						// throws, the loop stops, the error is logged below, and the remaining
						// entries stay in the list for a later PostWrite.
						_removeIndexes.RemoveAt(i);
					}
				}

				// インデックス/Primary制約を復旧する
				for (var i = _removeIndexes.GetCount() - 1; i >= 0; i--)
				{
					var idx = _removeIndexes.GetAt(i);
					if (PropertyNameValidator.TextEquals(idx.TableName, table.GetName())
                        && PropertyNameValidator.TextEquals("P", idx.ConstraintType))
					{
						// Primary制約を復旧
						LogFormat(GenericDataAccess.LogVerbose, "Enable the '{0}' primary key. ", idx.ConstraintName);
						// The constraint name is concatenated into the statement without quoting,
						// as are the index names in the rebuild statement above.
						ExecuteNonQuery(new CommandRequest(new SqlParser("ALTER TABLE " + QuoteTableName(table) + " ENABLE CONSTRAINT " + idx.ConstraintName, null, SqlNodeKind.Other), 1), null, 0);
						_removeIndexes.RemoveAt(i);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged, not thrown, so the caller (Merge among them) cannot tell that
				// a restore failed.
				LogFormat(GenericDataAccess.LogError, "Invoking postWrite is failed, ERROR: {0}", PropertyNameValidator.GetErrorMessage(ex));
			}
		}

		/// <summary>
		/// InsertとUpdateの前の処理
		/// </summary>
		public override void PreWrite(TableName tableName, SyncOptions options)
		{
			// Does nothing unless DisableOracleIndexesOnInsert is set.
			if (!options.DisableOracleIndexesOnInsert)
			{
				LogFormat(GenericDataAccess.LogVerbose, "Ignore preWrite when DisableOracleIndexesOnInsert is set to false. ");
				 return;
			}

			// Truncated to the limit so the lookup and the stored TableName use the same name that
			// PostWrite will compare against.
			var table = GenericDataAccess.TruncateTableName(tableName, _maxTableNameLength);

			// 一時的テーブルの制約を無効化する処理をスキップ
			if (_addedTempTable != null && _addedTempTable.Contains(table.GetName()) && _isInsert)
			{
				LogFormat(GenericDataAccess.LogVerbose, "Ignore PreWrite when the '{0}' table is the temp table. ", table.GetName());
				 return;
			}

			// The filter depends on which parts are present. Schema and name give "
			// i.TABLE_OWNER=? AND  i.TABLE_NAME=?" with @1 and @2. Name only gives "
			// i.TABLE_NAME=?" with @1. Schema only gives the owner filter alone.
			var whereSql = new SqlTextBuilder();
			var whereParams = new ParameterCache();
			if (!PropertyNameValidator.IsNullOrEmpty(table.GetSchema()))
			{
				whereSql.Append(" i.TABLE_OWNER=?");
				whereParams.Add(new ParameterDefinition("@1", (object)table.GetSchema()));
			}

			if (!PropertyNameValidator.IsNullOrEmpty(table.GetName()) && whereSql.GetLength() > 0)
			{
				whereSql.Append(" AND ");
				whereSql.Append(" i.TABLE_NAME=?");
				whereParams.Add(new ParameterDefinition("@2", (object)table.GetName()));
			}
			else if (!PropertyNameValidator.IsNullOrEmpty(table.GetName()) && whereSql.GetLength() == 0)
			{
				whereSql.Append(" i.TABLE_NAME=?");
				whereParams.Add(new ParameterDefinition("@1", (object)table.GetName()));
			}

			// The LEFT JOIN keeps indexes that have no constraint. For those, the constraint
			// columns read back as the "" default, so they are treated as ordinary indexes.
			whereSql.Insert(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i"
						 + " LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");

			DataRowReader rdr = null;
			try
			{
				// 現在存在しているIndex名と制約名を取得する
				try
				{
					rdr = ExecuteReader(whereSql.ToString(), whereParams);
					while (rdr.Read())
					{
						// Every row is appended tagged with the truncated table name. Calling
						// PreWrite twice for a table without a PostWrite in between appends the
						// same rows again.
						var index = new IndexInfo2();
						index.TableName = table.GetName();
						index.IndexName = rdr.GetString("INDEX_NAME", "");
						index.ConstraintName = rdr.GetString("CONSTRAINT_NAME", "");
						index.ConstraintType = rdr.GetString("CONSTRAINT_TYPE", "");
						_removeIndexes.Add(index);
					}
				}
				finally
				{
					if (rdr != null)
					{
						rdr.Close();
					}
				}

				// Walks every saved entry for this table, including any left over from earlier
				// calls. Type "P" disables the primary key constraint, and every other type marks
				// the index UNUSABLE.
				for (var i = 0; i < _removeIndexes.GetCount(); i++)
				{
					var idx = _removeIndexes.GetAt(i);
					if (PropertyNameValidator.TextEquals(idx.TableName, table.GetName()))
					{
						if (PropertyNameValidator.TextEquals("P", idx.ConstraintType))
						{
							LogFormat(GenericDataAccess.LogVerbose, "Disable the '{0}' primary key. ", idx.ConstraintName);
							ExecuteNonQuery(new CommandRequest(new SqlParser("ALTER TABLE " + QuoteTableName(table) + " DISABLE CONSTRAINT " + idx.ConstraintName, null, SqlNodeKind.Other), 1), null, 0);
						}
						else
						{
							LogFormat(GenericDataAccess.LogVerbose, "Disable the '{0}' index.", idx.IndexName);
							ExecuteNonQuery(new CommandRequest(new SqlParser("ALTER INDEX " + idx.IndexName + " UNUSABLE", null, SqlNodeKind.Other), 1), null, 0);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged only. Entries already added remain in _removeIndexes, so
				// PostWrite still tries to restore them.
				LogFormat(GenericDataAccess.LogError, "Invoking preWrite is failed. ERROR: {0}", PropertyNameValidator.GetErrorMessage(ex));
			}
		}

		/// <summary>
		/// テンプテーブルの作成処理
		/// </summary>
		public override TableName CreateTempTable(TableName sourceTable, TableName targetTable, bool insert, SyncOptions options)
		{
            // Each name is normalized, and the table names are truncated, then everything is
            // uppercased when the quoter works in upper case. The columns are read from the source
            // name. The staging table takes the source schema and the target's name, and the
            // schema is not truncated.
            string tableName1 = IdentifierNormalizer.Normalize(sourceTable.GetName(), IdentifierQuoter);
            tableName1 = GenericDataAccess.TruncateName(tableName1, _maxTableNameLength);
            tableName1 = (IdentifierQuoter.IsUpperCase()) ? PropertyNameValidator.Upper(tableName1) : tableName1;
            string tableName2 = IdentifierNormalizer.Normalize(sourceTable.GetSchema(), IdentifierQuoter);
            tableName2 = (IdentifierQuoter.IsUpperCase()) ? PropertyNameValidator.Upper(tableName2) : tableName2;
            string tableName3 = IdentifierNormalizer.Normalize(targetTable.GetName(), IdentifierQuoter);
            tableName3 = GenericDataAccess.TruncateName(tableName3, _maxTableNameLength);
            tableName3 = (IdentifierQuoter.IsUpperCase()) ? PropertyNameValidator.Upper(tableName3) : tableName3;

            // create a temporary table
            var TmpTable = TableName.Create(null, tableName2, tableName3).Normalize();
			ColumnInfo[] cols;

			// Only the insert path drops an existing table first. Otherwise creation is still
			// attempted with the existing table left in place.
			if (insert)
			{
				DropTableIfExists(TmpTable);
			}

			try
			{
				// Columns are read from the source table under its truncated name. An empty or
				// null result is turned into an error so no table is created without columns.
				cols = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), tableName1, null);
				if (cols == null || cols.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}

				// The staging table is created as GLOBAL TEMPORARY with the same column
				// definitions as the source, and "PRESERVE" is passed through to
				// ColumnLookup.CreateTable.
				ColumnLookup.CreateTable(this, TmpTable, cols, "GLOBAL TEMPORARY", "PRESERVE", options);
				_isInsert = true;
			}
			catch (Exception td)
			{
				// Any failure, including the missing-columns error, is rethrown as a provider
				// error that names the staging table's full name.
				throw ErrorFactory.Create(this.GetDatabaseType(), "Failed to create the temp table '{0}'. Error message: [{1}].", (TmpTable == null) ? ("") : (TmpTable.GetFullName()), PropertyNameValidator.GetErrorMessage(td));
			}

			// The list is created on first use. The name is appended on every call, so repeated
			// creation of the same table adds duplicates.
			if (_addedTempTable == null)
			{
				_addedTempTable = new ItemList2<string>();
			}

			_addedTempTable.Add(TmpTable.GetName());
			return TmpTable;
		}

		/// <summary>
		/// コマンド文字列の作成する処理　
		/// </summary>
		public override string CompileQuery(ParameterSetSource row)
		{
			// The row is parsed, prepared by a fresh command, and then rendered through an Oracle
			// translator using the current identifier case settings, with any limit or offset
			// turned into ROWNUM wrapping.
			var o = new SqlParser(row);
			var cve = CreateCommand();
			if (cve != null)
			{
				cve.Prepare(o);
			}

			var sb = new OracleSqlTranslator();
			sb.SetCaseSettings(IdentifierQuoter);
			var r = BuildLimitQuery(o, IdentifierQuoter, sb);

			return r;
		}

		/// <summary>
		/// 変更取得用のコマンドビルダーを取得
		/// </summary>
		public override CommandBuilder2 GetStorageStrategy(bool keysOnly, bool lastIndex, bool prepare)
		{
			// Only the first call chooses the builder, from _useLogMiner and keysOnly. Later calls
			// ignore all three arguments and return the cached builder.
			if (_storageStrategy == null)
			{
				if (_useLogMiner)
				{
					if (keysOnly)
					{
						_storageStrategy = new LogMinerKeyBuilder(this, lastIndex, prepare);
					}
					else
					{
						_storageStrategy = new LogMinerBuilder(this);
					}
				}
				else
				{
					if (keysOnly)
					{
						_storageStrategy = new FlashbackKeyBuilder(this, lastIndex, prepare);
					}
					else
					{
						_storageStrategy = new FlashbackBuilder(this);
					}
				}
			}

			return this._storageStrategy;
		}

		/// <summary>
		/// レプリケーション方式の判定
		/// LogMinerかFlashback Queryかのチェック
		/// </summary>
		public override void SetReplicationMode(TableName table)
		{
			// The log mode is queried once and kept in the field. QueryLogModeInfo returns an
			// object even on failure, with its flags left false, which leads on to the Flashback
			// check.
			if (LogModeInfo == null)
			{
				LogModeInfo = QueryLogModeInfo();
			}

			// LogMiner needs ARCHIVELOG plus either database-wide all-column supplemental logging,
			// or minimal logging together with an "ALL COLUMN LOGGING" group on this table. For
			// example, ARCHIVELOG with ALL=NO, MIN=YES and such a table group selects LogMiner.
			if (LogModeInfo.ArchiveLogEnabled
				&& (LogModeInfo.AllColumnLogging
				|| (LogModeInfo.MinimalLogging && IsAllColumnLogging(table))))
			{
				// LogMinerが利用可能な場合
				_useLogMiner = true;
			}
			else if (IsFlashbackEnabled(table.GetName()))
			{
				// Flashback Queryのみ可能な場合
				_useLogMiner = false;
			}
			else
			{
				// どちらもできない場合
				throw new QueueException("Replicate", "Please enable the Oracle LogMiner or Oracle Flashback Query when ReplicationType is set to ChangeDataCapture");
			}
		}

		/// <summary>
		/// プロシージャ呼び出し構文の作成
		/// </summary>
		protected internal override string ConvertCallSyntax(string cmdseq, ParameterCache paras)
		{
			// The command is compared trimmed and lower-cased. Text that already starts with "?"
			// or "call" passes through unchanged; anything else gets CALL plus a placeholder list,
			// built around the original untrimmed cmdseq.
			string result = null;
			var cmd = PropertyNameValidator.Lower(cmdseq.Trim());
			if (!cmd.StartsWith("?") && !cmd.StartsWith("call"))
			{
				var output = "";
				var args = "";
				if (paras != null)
				{
					for (var i = 0; i < paras.GetCount(); i++)
					{
						// A parameter with provider type 3 adds a "? = " prefix; if several have
						// that type, the prefix still appears only once. Every other parameter
						// adds one "?," to the argument list.
						if (paras.GetAt(i).GetProviderType() == 3)
						{
							output = "? = ";
						}
						else
						{
							args += "?,";
						}
					}

					if (!PropertyNameValidator.IsNullOrEmpty(args))
					{
						// Drops the trailing comma: three ordinary parameters give "(?,?,?)". An
						// empty cache gives "()", and a null cache leaves args as "", so no
						// parentheses are added.
						args = "(" + StringHelper.Substring(args, 0, args.Length - 1) + ")";
					}
					else
					{
						args = "()";
					}
				}

				result = output + "CALL " + cmdseq + args;
			}
			else
			{
				result = cmdseq;
			}

			// Both branches are wrapped in braces. For example, "MY_PROC" with one type-3
			// parameter and two others becomes "{? = CALL MY_PROC(?,?)}".
			var spEscape = "{" + result + "}";

			return spEscape;
		}

		/// <summary>
		/// プロシージャの情報取得 
		/// </summary>
		protected internal override RoutineInfo[] GetProcedures(DataRowReader reader, string schema,
															  string spName, string procedureType)
		{
			// A null reader yields an empty array. Otherwise the reader is always closed in
			// finally, and any error from Close is ignored.
			var holder = new ItemList2<RoutineInfo>();

			if (reader != null)
			{
				try
				{
					while (reader.Read())
					{
						// The schema argument is overwritten with the schema read from each row
						// before that row's routine is built.
						schema = ReadSchemaName(reader);
						var ccn = ReadRoutineInfo(reader, schema, spName);
						// A row is kept when spName is empty or equals the routine's schema, and
						// procedureType is empty or equals the routine's name, both checked with
						// TextEquals.
						if (ccn != null && (PropertyNameValidator.IsNullOrEmpty(spName) || PropertyNameValidator.TextEquals(ccn.GetSchema(), spName))
										&& (PropertyNameValidator.IsNullOrEmpty(procedureType) || PropertyNameValidator.TextEquals(ccn.GetName(), procedureType)))
						{
							LogMessage(PropertyNameValidator.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", ccn.GetCatalog(), ccn.GetSchema(), ccn.GetName()), GenericDataAccess.LogVerbose);
							holder.Add(ccn);
						}
					}
				}
				finally
				{
					try
					{
						reader.Close();
					}
					catch (Exception) { }
				}
			}

			LogMessage("Success getProcedures. Count:" + holder.GetCount(), GenericDataAccess.LogVerbose);

			return holder.ToArray(typeof(RoutineInfo));
		}

		/// <summary>
		/// データ型変換
		/// </summary>
		public override object ConvertValue(object value, int providerType, int type)
		{
			// For provider type 3 a bool becomes 1 or 0. A bool with any other provider type goes
			// on to the base conversion.
			if (providerType == 3 && value is bool)
			{
				return ((bool)value ? 1 : 0);
			}

			// Provider type 9 maps to UUID stored as VARCHAR2(36), so the value is sent as its
			// string form. A null value is left to the base conversion.
			if (value != null && providerType == 9)
			{
				return value.ToString();
			}

			return base.ConvertValue(value, providerType, type);
		}

		/// <summary>
		/// Despite its name, this returns only the primary key column names, in the order
		/// GetPrimaryKeys gives them.
		/// </summary>
		internal override ItemList2<string> GetColumnNames(string catalogName, string schemaName, string tableName)
		{
			var keys = GetPrimaryKeys(catalogName, schemaName, tableName);
			var result = new ItemList2<string>();
			foreach (var key in keys)
			{
				result.Add(key.GetColumnName());
			}

			return result;
		}

		/// <summary>
		///  一時的テーブルを削除する
		/// </summary>
		/// <param name="t">Table Name</param>
		private void DropTableIfExists(TableName t)
        {
            // The PL/SQL block truncates and then drops the table. Oracle error -942 (ORA-00942,
            // table or view does not exist) is swallowed, so a missing table is not an error,
            // while any other error is re-raised.
            string sqlCommand = "BEGIN\n  EXECUTE IMMEDIATE 'TRUNCATE TABLE {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
            // Both {0} placeholders receive the same quoted name.
            sqlCommand = PropertyNameValidator.Format(sqlCommand, QuoteTableName(t));
            var query = new CommandRequest(new SqlParser(sqlCommand, null, SqlNodeKind.Other), 1);

            ExecuteNonQuery(query, new ParameterCache(), 0);
        }
       
		/// <summary>
		/// 一時的テーブルのデータを削除する
		/// </summary>
		private void TruncateTempTable(TableName T)
        {
            // The name used in the statement is truncated and quoted, while the membership check
            // uses T.GetName() exactly as passed in. A failed truncate is logged and not thrown.
            var tableName = QuoteTableName(GenericDataAccess.TruncateTableName(T, _maxTableNameLength));

            if (_addedTempTable != null && _addedTempTable.Contains(T.GetName()))
			{
				try
				{
					var query = new CommandRequest(new SqlParser("TRUNCATE TABLE " + tableName, null, SqlNodeKind.Other), 1);
					ExecuteNonQuery(query, null, 0);
				}
				catch (Exception ex)
				{
					LogFormat(GenericDataAccess.LogError, "Truncating table is failed, ERROR: {0}", PropertyNameValidator.GetErrorMessage(ex));
				}
			}
		}

		/// <summary>
		/// Wraps the statement with ROWNUM for limit and offset. Limit 10 with offset 20 gives
		/// "&gt; 20 and "ROW_NUMBER" &lt;= 30". Offset 20 alone gives "&gt; 20". Limit 10 alone
		/// uses the shorter "WHERE ROWNUM &lt;= 10" form. A limit object whose values are both zero
		/// or less falls through to the plain statement.
		/// </summary>
		private string BuildLimitQuery(SqlParser parser, IdentifierCaseSettings caseSettings, SqlTranslatorBase translator)
		{
			var limit = parser.GetLimit();
			var sb = SqlFormatter2.Create(translator);
			sb.SetCaseSettings(caseSettings);

			if (limit != null)
			{
				// ROWNUM is captured under the alias "ROW_NUMBER" in the inner query so the outer
				// filter can test a range. The outer select list comes from FormatLimitColumns, so
				// that extra column is not returned.
				var template = "SELECT {0} FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({1}) \"SQL\" ) WHERE \"ROW_NUMBER\" {2}";
				if (limit.GetLimit() > 0 && limit.GetOffset() > 0)
				{
					var withLimit = "> " + limit.GetOffset() + " and \"ROW_NUMBER\" <= " + (limit.GetLimit() + limit.GetOffset());
					template = PropertyNameValidator.Format(template, this.FormatLimitColumns(limit.GetColumns(), sb), sb.Format(parser.GetStatement()), withLimit);
					return template;
				}
				else if (limit.GetLimit() > 0 || limit.GetOffset() > 0)
				{
					if (limit.GetOffset() > 0)
					{
						var withLimit = "> " + limit.GetOffset();
						template = PropertyNameValidator.Format(template, this.FormatLimitColumns(limit.GetColumns(), sb), sb.Format(parser.GetStatement()), withLimit);
						return template;
					}
					else if (limit.GetLimit() > 0)
					{
						// The limit-only form needs no ROW_NUMBER column, because filtering ROWNUM
						// directly with <= is enough to keep the first rows.
						template = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
						var withLimit = "<= " + limit.GetLimit();
						template = PropertyNameValidator.Format(template, sb.Format(parser.GetStatement()), withLimit);
					}

					return template;
				}
			}

			return sb.Format(parser.GetStatement());
		}

		private string BuildMergeSql(string target, string source, ItemList2<string> columnNames, int[] keyIndexes)
		{
			var onClause = new SqlTextBuilder();
			var updateSet = new SqlTextBuilder();
			var insertColumns = new SqlTextBuilder();
			var insertValues = new SqlTextBuilder();

			var identity = false;
			for (var i = 0; i < columnNames.GetCount(); i++)
			{
				var name = columnNames.GetAt(i);

				if (insertColumns.GetLength() > 0)
				{
					insertColumns.Append(",");
				}

				insertColumns.Append(QuoteColumnName(name));

				// Reset for every column. The inner loop stops at the first matching key position,
				// so a key column goes into ON and never into SET.
				identity = false;
				for (var j = 0; j < keyIndexes.Length; j++)
				{
					if (keyIndexes[j] == i)
					{
						identity = true;
						if (onClause.GetLength() > 0)
						{
							onClause.Append(" AND ");
						}

						onClause.Append("A.").Append(QuoteColumnName(name)).Append("=B.").Append(QuoteColumnName(name));
						break;
					}
				}

				if (!identity)
				{
					if (updateSet.GetLength() > 0)
					{
						updateSet.Append(",");
					}

					updateSet.Append("A.").Append(QuoteColumnName(name)).Append("=B.").Append(QuoteColumnName(name));
				}

				if (insertValues.GetLength() > 0)
				{
					insertValues.Append(",");
				}

				insertValues.Append("B.").Append(QuoteColumnName(name));
			}

			// When every column is a key, the SET list is empty and the WHEN MATCHED clause is
			// left out entirely.
			var result = "MERGE /*+ APPEND */ INTO " + target + " A USING " + source + " B ON (" + onClause.ToString() + ")" +
				(updateSet.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() : "") +
				" WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
			return result;
        }

		/// <summary>
		/// Runs three lookups in sequence inside one try block. An error in any of them stops the
		/// later ones, is logged, and returns whatever was already filled in.
		/// </summary>
		private LogModeInfo QueryLogModeInfo()
		{
			ConnectionHandle2 handle = null;
			ResultSet rdr = null;
			var result = new LogModeInfo();

			try
			{
				// 1.日志是否开启
				var sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
				handle = PrepareCommand(new CommandRequest(SqlParser.Parse(sql), 1));
				rdr = ExecuteQuery(handle, null, 0);
				if (rdr.Read())
				{
					// The two supplemental logging columns are read only when LOG_MODE is
					// ARCHIVELOG. Otherwise all three flags stay false.
					if (PropertyNameValidator.TextEquals((string)rdr.GetTypedValue(0, 16), "ARCHIVELOG"))
					{
						result.ArchiveLogEnabled = true;
                        if (PropertyNameValidator.TextEquals((string)rdr.GetTypedValue(1, 16), "YES"))
						{
							result.AllColumnLogging = true;
                        }
						if (PropertyNameValidator.TextEquals((string)rdr.GetTypedValue(2, 16), "YES"))
						{
							result.MinimalLogging = true;
                        }
                    }
				}

                // Taken from the cached version, so the server is not queried again here.
                result.ServerVersion = GetServerVersion();

				// 2.Multitenant構造であるかどうかを確認する
				if (result.ServerVersion.Major >= 12)
				{
					// CON_ID is read as text and parsed. 0 means not multitenant, 1 marks the root
					// container, and 2 or higher marks a non-root container. Both non-zero cases
					// also keep the container name.
					sql = "SELECT SYS_CONTEXT('USERENV', 'CON_ID') AS container_id,"
						+ "  SYS_CONTEXT('USERENV', 'CON_NAME') AS container_name FROM DUAL";

					handle = PrepareCommand(new CommandRequest(SqlParser.Parse(sql), 1));
					rdr = ExecuteQuery(handle, null, 0);
					if (rdr.Read())
					{
						var index = PropertyNameValidator.ToInt((string)rdr.GetValue(0));
						if (index == 0)
						{
							result.IsMultitenant = false;
						}
						else
						{
							result.IsMultitenant = true;

							result.ContainerName = (string)rdr.GetValue(1);

							if (index == 1)
							{
								// CDBであるの場合
								result.IsRootContainer = true;
							}
							else if (index == 2)
							{
								// PDBであるの場合
								result.IsRootContainer = false;
							}
							else if (index > 2)
							{
								result.IsRootContainer = false;
							}

							LogFormat(GenericDataAccess.LogVerbose, "Currently using multi-tenant Oracle.");
						}
					}
				}

				// 3.タイムフォーマット情報
				sql = "SELECT VALUE, PARAMETER FROM NLS_SESSION_PARAMETERS"
					+ " WHERE PARAMETER IN ('NLS_TIMESTAMP_FORMAT', 'NLS_TIMESTAMP_TZ_FORMAT', 'NLS_DATE_FORMAT')";
				handle = PrepareCommand(new CommandRequest(SqlParser.Parse(sql), 1));
				rdr = ExecuteQuery(handle, null, 0);
				// Up to three NLS format parameters are copied into the result. Any other key is
				// ignored.
				while (rdr.Read())
				{
					var key = PropertyNameValidator.ToText(rdr.GetValue(1));
					var value = PropertyNameValidator.ToText(rdr.GetValue(0));
					switch (key)
					{
						case "NLS_TIMESTAMP_FORMAT":
							{
								result.TimestampFormat = value;
								break;
							}
						case "NLS_TIMESTAMP_TZ_FORMAT":
							{
								result.TimestampTzFormat = value;
								break;
							}
						case "NLS_DATE_FORMAT":
							{
								result.DateFormat = value;
								break;
							}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged rather than thrown, so SetReplicationMode still receives an
				// object and goes on to the Flashback check.
				LogMessage("Failed to check the database log mode : " + PropertyNameValidator.GetErrorMessage(ex), 2);
			}
			finally
			{
				if (rdr != null)
				{
					try
					{
						rdr.Close();
					}
					catch (Exception ) { }
				}

				if (handle != null)
				{
					try
					{
						handle.Close();
					}
					catch (Exception ) { }
				}
			}

			return result;
		}

		/// <summary>
		/// 開始する前にログレベルがAllであるかどうか
		/// </summary>
		private bool IsAllColumnLogging(TableName T)
		{
			ConnectionHandle2 handle = null;
			ResultSet rdr = null;

			try
			{
				var owner = T.GetSchema();
				var name = T.GetName();

				// 1.テーブル情報の取得
				var queryInfo = GetTables(T.GetCatalog(), owner, name, new[] { "table" });
				if (queryInfo != null && queryInfo.Length == 1)
				{
					owner = queryInfo[0].GetSchema();
					name = queryInfo[0].GetName();
				}

				// 2.ログレベルチェック
				var sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
				var paras = new ParameterCache();
				paras.Add(new ParameterDefinition("@1", (object)owner));
				paras.Add(new ParameterDefinition("@2", (object)name));
				handle = PrepareCommand(new CommandRequest(SqlParser.Parse(sql), 1));
				rdr = ExecuteQuery(handle, paras, 0);
				// Returns true on the first "ALL COLUMN LOGGING" group. No such row, or any error,
				// ends in false.
				while (rdr.Read())
				{
					if (PropertyNameValidator.TextEquals((string)rdr.GetValue(0), "ALL COLUMN LOGGING"))
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				LogMessage(PropertyNameValidator.GetErrorMessage(ex), 2);
			}
			finally
			{
				if (rdr != null)
				{
					try
					{
						rdr.Close();
					}
					catch (Exception ) { }
				}

		        if (handle != null)
				{
					try
					{
						handle.Close();
                    }
                    catch (Exception ) { }
                }
			}

			return false;
		}

		/// <summary>
		/// 開始する前にテーブルの存在するかどうか
		/// </summary>
		private bool IsFlashbackEnabled(string tableName)
		{
			// tab stays "" unless a row is read, so a query error or a missing row leaves the
			// final comparison working on that initial value.
			ResultSet rdr = null;
			ConnectionHandle2 handle = null;
			var tab = "";

			try
			{
				var pars = new ParameterCache();
				pars.Add(new ParameterDefinition("@p1", 16, (object)tableName));
				pars.Add(new ParameterDefinition("@p2", 16, (object)"ENABLED"));

				// Builds a query model equivalent to SELECT TABLE_NAME FROM
				// DBA_FLASHBACK_ARCHIVE_TABLES WHERE TABLE_NAME = @p1 AND STATUS = @p2, with @p2
				// bound to "ENABLED".
				var rule1 = new ColumnFilter(new EntityReference("TABLE_NAME"), ComparisonOperator.Equal, new ColumnDefinition("@p1"));
				var rule2 = new ColumnFilter(new EntityReference("STATUS"), ComparisonOperator.Equal, new ColumnDefinition("@p2"));
				var filter = new CompositeFilter(rule1, LogicalOperator.And, rule2);

				var columns = new ColumnCollection<ColumnDefinition2>();
				columns.Add(new EntityReference("TABLE_NAME", "TABLE_NAME", null));

				var query = new FetchContext((SqlTranslatorBase)null);
				query.SetTable(TableName.Create("", "", "DBA_FLASHBACK_ARCHIVE_TABLES").Normalize());
				query.SetColumns(columns);
				query.SetFilter(filter);

				var formatter = SqlFormatter2.Create();
				formatter.Write(query);
				handle = PrepareCommand(new CommandRequest(SqlParser.Parse(formatter.GetSql()), 1));
				rdr = ExecuteQuery(handle, pars, 0);

				if (rdr.Read())
				{
					tab = (string)rdr.GetTypedValue(0, 16);
				}
			}
			catch(Exception ex)
			{
				LogMessage(PropertyNameValidator.GetErrorMessage(ex), 2);
			}
			finally
			{
				if (rdr != null)
				{
					try
					{
						rdr.Close();
					}
					catch (Exception )
					{
					}
				}
				
				if (handle != null)
				{
					try
					{
						handle.Close();
					}
					catch (Exception ) { }
				}
			}

			// Compares only the first returned row's name with the requested name, using
			// TextEquals.
			return PropertyNameValidator.TextEquals(tab, tableName);
		}

		/// <summary>
		/// オプションの設定によってプロバイダを作成するかどうか
		/// </summary>
		public static bool IsOracleProvider(string providerName)
		{
			// Matches the same provider name that GetDriverFactory passes, and an empty or null
			// name is rejected before any match is tried.
			return !PropertyNameValidator.IsNullOrEmpty(providerName) && PropertyNameValidator.TextMatches(providerName, "System.Data.CData.OracleOci");
		}

		/// <summary>
		/// Builds the outer select list for the ROWNUM wrapper, which can only refer to the inner
		/// query's output names. A SpecialNode anywhere replaces the whole list with one new
		/// SpecialNode. Aliased nodes are kept as they are. Aggregate, subquery and expression
		/// columns must have an alias and are referenced by it, otherwise the method throws. Other
		/// columns are referenced by alias, or by name when they have no alias.
		/// </summary>
		private string FormatLimitColumns(ColumnCollection<ColumnDefinition2> columns, SqlFormatter2 formatter)
		{
			var items = new ColumnCollection<ColumnDefinition2>(columns.GetCount());
			foreach (var item in columns)
			{
				if (item is SpecialNode)
				{
					items.Clear();
					items.Add(new SpecialNode());
					break;
				}

				if (item is AliasedColumnNode)
				{
					items.Add(item);
				}
				else if (item is AggregateNode || item is SubqueryNode || item is ExpressionNode)
				{
					if (item.HasAlias())
					{
						items.Add(new EntityReference(item.GetAlias()));
					}
					else
					{
						throw new QueueException("RealDb", "The function column or sub-query column or expression column requires an alias when the query contains a limit or offset clause");
					}
				}
				else if (item.HasAlias())
				{
					items.Add(new EntityReference(item.GetAlias()));
				}
				else
				{
					items.Add(new EntityReference(item.GetName()));
				}
			}

			return formatter.FormatColumns(items);
		}
	}
}
