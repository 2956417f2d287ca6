using System;

namespace DataProvider{
	/// <summary>Represents the Oracle database. Implements the main functions for using the Oracle database.</summary>
	internal class OracleDataAccessor : CDataDriverAccess {
		/// <summary>
		///		The info of change data capture config.
		/// </summary>
		protected internal FormatSettings logSettings;

		/// <summary>
		///     The maximum length of table name size.
		/// </summary>
		private int maxTableNameLength;

		/// <summary>
		///     The change synchronization strategy.
		/// </summary>
		private ChangeSyncStrategy changeSync;

		/// <summary>
		///     The list for the index information of table.
		/// </summary>
		private ResultList<ConfigurationValues> indexInfos = new ResultList<ConfigurationValues>();

		/// <summary>
		///     The temp table list.
		/// </summary>
		private RecordList2<string> tempTables = null;

		/// <summary>
		/// A flag indicating whether LogMiner is used for change data capture.
		/// </summary>
		private bool useLogMiner = true;

		/// <summary>
		/// A flag indicating whether temp tables are skipped when indexes are disabled and restored.
		/// </summary>
		private bool skipTempTables = true;

		/// <summary>Constructor that specifies the arguments.</summary>
		/// <param name="database">The database.</param>
		public OracleDataAccessor(IDatabase database) : base(database){
		}

		/// <summary>Processes the procedure to get the information of database.</summary>
		/// <param name="skipDdl">A value indicating whether to prevent DDL execution to create a virtual table, etc.</param>
		/// <exception cref="System.Exception">Occurs when an error occurs while getting the information.</exception>
		protected internal override void Initialize(bool skipDdl){
			base.Initialize(skipDdl);
			currentMode = DataAccessBase.DefaultMode;
			if(!skipDdl){
				ServerVersion version = GetServerVersion();
				// Releases 12.2 and later accept identifiers up to 128 characters; older releases
				// allow 30. A reported 12.2 gives 128, and 12.1 or 11.2 give 30.
				int limit = (version.Major == 12 && version.Minor >= 2 || version.Major > 12) ? 128 : 30;
				maxTableNameLength = StringUtil.ToInt(this.QuoteIdentifier("tablenamemaxsize"), limit);
				// A configured length is capped at the server limit, and -1 also falls back to it.
				if(maxTableNameLength > limit || maxTableNameLength == -1){
					maxTableNameLength = limit;
				}
			}
		}

		/// <summary>Returns the name of data source.</summary>
		/// <returns>the name of data source</returns>
		public override string GetDataAccessName(){
			string name = "CDataOracleDataAccess";
			return name;
		}

		/// <summary>Gets the version of the database.</summary>
		/// <returns>A Version class with information about the Oracle DB version.</returns>
		public override ServerVersion GetServerVersion(){
			// The version is read once and cached, so later calls make no further round trip.
			ServerVersion version = serverVersion != null ? serverVersion : (serverVersion = ReadServerVersion());
			return version;
		}

		/// <summary>Checks the product version for the version of the database.</summary>
		/// <returns>The version of the database.</returns>
		/// <exception cref="System.Exception">An error occurred while getting the DBMS version.</exception>
		private ServerVersion ReadServerVersion(){
			CDataStatement statement = null;
			ResultSet data = null;

			try{
				const string query = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
				statement = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(query), 1));
				data = CreateTable(statement, null, 0);
				if(data.Next()){
					var version = (System.String)data.GetValue(0);
					LogFormat(LogDebug, "Current server version: {0}", version);
					// Only the first two dot-separated parts are used; "19.3.0.0.0" gives major 19
					// and minor 3.
					var parts = version.Split('.');
					return new ServerVersion(StringUtil.ParseInt(parts[0]), StringUtil.ParseInt(parts[1]));
				}
			} catch (System.Exception ex){
				LogFormat(LogInfo, "Getting Oracle version is failed. error: {0}", StringUtil.GetExceptionMessage(ex));
			} finally{
				if(data != null){
					try{
						data.Close();
					} catch (System.Exception){
						// Do nothing.
					}
				}
				if(statement != null){
					try{
						statement.Release();
					} catch (System.Exception){
						// Do nothing.
					}
				}
			}

			// When the query fails or returns no row, version 12.0 is assumed, which selects the
			// 30-character name limit.
			return new ServerVersion(12, 0);
		}

		/// <summary>Gets a list of columns in the specified database catalog and schema and tables with matching pattern.</summary>
		/// <param name="catalog">A string of the database catalog.</param>
		/// <param name="schema">A string of the database schema.</param>
		/// <param name="tablePattern">A string of the table pattern.</param>
		/// <param name="columnPattern">A string of the column pattern.</param>
		/// <returns>An array containing information on all columns in the specified database catalog and schema and tables with matching pattern.</returns>
		public override ConnectionSettings5[] GetColumns(string catalog, string schema, string tablePattern, string columnPattern){
			EnsureOpen();
			this.Log($"Invoking getColumns({catalog}, {schema}, {tablePattern})", LogInfo);
			return ReadColumns(catalog, schema, tablePattern);
		}

		/// <summary>Gets the database schema engine.</summary>
		/// <param name="catalog">The database catalog name used by the schema.</param>
		/// <param name="schema">The schema name.</param>
		/// <param name="properties">The object which includes the key and value of parameter.</param>
		/// <returns>The database schema engine.</returns>
		protected internal override ConnectionFactory CreateIdentifier(string catalog, string schema, ConnectionProperties<string, string> properties){
			ConnectionFactory com = ConnectionFactory.Create("System.Data.CData.OracleOci");
			return com;
		}

		/// <summary>Gets the query analyzer.</summary>
		/// <returns>We call this function to create and return an instance of the query analyzer.</returns>
		protected internal override SchemaMappingRewriter CreateRowLoader(){
			SchemaMappingRewriter rewriter = new IndexOfRewriter(this, maxTableNameLength, false, true);
			return rewriter;
		}

		/// <summary>Creates a type map for the specified database mapping.</summary>
		/// <returns>Returns the type map.</returns>
		protected internal override TypeMappingList GetDataTypes(){
			var types = new TypeMappingList();

			types.Add(new ColumnSpec{
				ColumnName = "VARCHAR2",
				DefaultSize = 16,
				Scale = 4000,
				Alias = "VARCHAR2({0})",
				DefaultValue = "length",
				TypeName = "VARCHAR",
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "CLOB",
				DefaultSize = 16,
				Scale = int.MaxValue,
				Alias = "CLOB",
				TypeName = "VARCHAR",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "CHAR",
				DefaultSize = 23,
				Scale = 255,
				Alias = "CHAR({0})",
				DefaultValue = "length",
				TypeName = "CHAR",
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "VARCHAR2",
				SizeOverride = 16,
				DefaultSize = 23,
				Scale = int.MaxValue,
				Alias = "VARCHAR2({0})",
				DefaultValue = "length",
				TypeName = "CHAR",
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				SizeOverride = 7,
				DefaultSize = 3,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "BIT",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "BLOB",
				DefaultSize = 1,
				Scale = int.MaxValue,
				Alias = "BLOB",
				TypeName = "BINARY",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "BLOB",
				DefaultSize = 1,
				Scale = int.MaxValue,
				Alias = "BLOB",
				TypeName = "VARBINARY",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 12,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "BIGINT",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 11,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "INTEGER",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 10,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "SMALLINT",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 15,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "FLOAT",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 8,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "DOUBLE",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "NUMBER",
				DefaultSize = 7,
				Scale = 38,
				Alias = "NUMBER",
				TypeName = "DECIMAL",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "DATE",
				DefaultSize = 5,
				Scale = 7,
				Alias = "DATE",
				TypeName = "DATE",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "TIMESTAMP",
				DefaultSize = 17,
				Scale = 11,
				Alias = "TIMESTAMP",
				TypeName = "TIME",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "TIMESTAMP",
				DefaultSize = 6,
				Scale = 11,
				Alias = "TIMESTAMP",
				TypeName = "TIMESTAMP",
				AllowNull = true,
				Searchable = true
			});

			types.Add(new ColumnSpec{
				ColumnName = "VARCHAR2(36)",
				DefaultSize = 9,
				Scale = 36,
				Alias = "VARCHAR2({0})",
				TypeName = "UUID",
				Searchable = false
			});

			return types;
		}

		protected internal override bool IsDateTimeType(string typeName){
			bool result = true;
			return result;
		}

		/// <summary>Executes the specified statement and returns its result. A temp table targeted by a DDL statement on a table is truncated first.</summary>
		/// <param name="statement">The statement to execute.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="options">The execution options.</param>
		/// <returns>The result of the statement.</returns>
		/// <exception cref="System.Exception">Occurs when an error occurs.</exception>
		public override ResultSet CreateTable(CDataStatement statement, TypedValueList parameters, int options){
			// A DDL statement on a table that is a tracked temp table empties that table before
			// the statement runs.
			if(statement.GetItem().GetTarget().GetKind() == CommandKind.SQL_COMMAND_DDL){
				TableRequest alterTableStatementNode = statement.GetItem().GetTarget().AsWindow();
				if(alterTableStatementNode != null && StringUtil.SameText("TABLE", alterTableStatementNode.GetObjectType())){
					QualifiedName tableName = alterTableStatementNode.GetTable();
					TruncateTempTable(tableName);
				}
			}

			ResultSet data = base.CreateTable(statement, parameters, options);
			return data;
		}

		/// <summary>Merge the source table to the target table if the unique key of the source and target tables exist.</summary>
		/// <param name="source">The table used to determine the merger row.</param>
		/// <param name="target">The table that the row is merged into.</param>
		/// <param name="options">The describes the options and storage behavior of the merge row.</param>
		/// <exception cref="NativeExecuteException">Occurs when the database does not support merge operation.</exception>
		public override void MergeTempTable(QualifiedName source, QualifiedName target, QueryOptions options){
			if(!SupportsMerge()){
				throw new NativeExecuteException(ResourceMessages.Format("The merge operation is not supported in {0} data base.", GetProviderName()));
			}

			ConnectionSettings5[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
			RecordList2<string> columnNames = new RecordList2<string>();

			RecordList2<int> keyIndexes = new RecordList2<int>();
			// Column names keep the order GetColumns returns, and the key positions point into
			// that same order.
			for(int i = 0, count = columns.Length; i < count; i++){
				ConnectionSettings5 column = columns[i];
				columnNames.Add(column.GetPassword());
				if(SchemaUtilities.IsMatchingKey(column, options)){
					keyIndexes.Add(i);
				}
			}

			int[] keyColumnIndexes = new int[keyIndexes.Length()];
			for(int k = 0; k < keyColumnIndexes.Length; k++){
				keyColumnIndexes[k] = keyIndexes.GetAt(k);
			}

			// Both names are shortened to the same limit used when the temp tables were created,
			// so they resolve to the created objects.
			string targetName = QuoteName(DataAccessBase.LimitTableName(target, maxTableNameLength));
			string sourceTableName = QuoteName(DataAccessBase.LimitTableName(source, maxTableNameLength));
			string mergeCommand = BuildMergeCommand(targetName, sourceTableName, columnNames, keyColumnIndexes);

			// Indexes are restored in finally, so a failed merge does not leave the target's
			// indexes unusable or its primary key disabled.
			try{
				DisableIndexesBeforeWrite(target, options);
				ExecuteNonQuery(new NamedItem(new ParsedStatement(mergeCommand, null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
			} finally{
				RestoreIndexesAfterWrite(target, options);
			}

			// Truncates merged source table.
			TruncateTempTable(source);
		}

		/// <summary>Executes the command to restore the index which was disabled after the read and write execution.</summary>
		/// <param name="tableName">The name of the table to enable indexes.</param>
		/// <param name="options">The object which includes the key and value of parameter.</param>
		public override void RestoreIndexesAfterWrite(QualifiedName tableName, QueryOptions options){
			if(!options.Active){
				LogFormat(LogDebug, "Ignore PostWrite when DisableOracleIndexesOnInsert is set to false. ");
				return;
			}

			QualifiedName table = DataAccessBase.LimitTableName(tableName, maxTableNameLength);
			if(tempTables != null && tempTables.Contains(table.GetName()) && skipTempTables){
				LogFormat(LogDebug, "Ignore PostWrite when the '{0}' table is the temp table. ", table.GetName());
				return;
			}

			try{
				// Ordinary indexes are rebuilt before the primary key is enabled. Entries are
				// removed once handled, so iteration runs backwards to keep the remaining indices
				// valid.
				for(int i = indexInfos.Count() - 1; i >= 0; i--){
					ConfigurationValues ndx = indexInfos.GetAt(i);
					if(StringUtil.EqualsIgnoreCase(ndx.Key, table.GetName())){
						// Primary-key entries are left here and handled in the next loop.
						if(!StringUtil.EqualsIgnoreCase("P", ndx.Note)){
							LogFormat(LogDebug, "Enable the '{0}' index.", ndx.Value);
							ExecuteNonQuery(new NamedItem(new ParsedStatement("ALTER INDEX " + ndx.Value + " REBUILD", null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
							indexInfos.RemoveAt(i);
						}
					}
				}

				// Restores the primary key disabled.
				for(int i = indexInfos.Count() - 1; i >= 0; i--){
					ConfigurationValues ndx = indexInfos.GetAt(i);
					if(StringUtil.EqualsIgnoreCase(ndx.Key, table.GetName())){
						if(StringUtil.EqualsIgnoreCase("P", ndx.Note)){
							LogFormat(LogDebug, "Enable the '{0}' primary key. ", ndx.Label);
							ExecuteNonQuery(new NamedItem(new ParsedStatement("ALTER TABLE " + QuoteName(table) + " ENABLE CONSTRAINT " + ndx.Label, null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
							indexInfos.RemoveAt(i);
						}
					}
				}
			} catch (System.Exception ex){
				LogFormat(LogError, "Invoking postWrite is failed, ERROR: {0}", StringUtil.GetExceptionMessage(ex));
			}
		}

		/// <summary>Executes the command to disable the specified index before the read or write execution.</summary>
		/// <param name="tableName">The table name with indexes to disable.</param>
		/// <param name="options">The object which includes the key and value of parameter.</param>
		public override void DisableIndexesBeforeWrite(QualifiedName tableName, QueryOptions options){
			if(!options.Active){
				LogFormat(LogDebug, "Ignore preWrite when DisableOracleIndexesOnInsert is set to false. ");
				return;
			}

			QualifiedName table = DataAccessBase.LimitTableName(tableName, maxTableNameLength);
			// Temp tables are skipped in both this method and the restore method under the same
			// condition, so the two stay paired.
			if(tempTables != null && tempTables.Contains(table.GetName()) && skipTempTables){
				LogFormat(LogDebug, "Ignore PreWrite when the '{0}' table is the temp table. ", table.GetName());
				return;
			}

			// Builds the command to get the index information.
			SqlBuilder script = new SqlBuilder();
			TypedValueList parameters = new TypedValueList();
			if(!StringUtil.IsNullOrEmpty(table.GetSchema())){
				script.Append(" i.TABLE_OWNER=?");
				parameters.Add(new TypedValue("@1", table.GetSchema()));
			}

			// The owner filter decides whether an AND is needed and whether the name binds as the
			// first or second parameter.
			if(!StringUtil.IsNullOrEmpty(table.GetName()) && script.Length() > 0){
				script.Append(" AND ");
				script.Append(" i.TABLE_NAME=?");
				parameters.Add(new TypedValue("@2", table.GetName()));
			} else if(!StringUtil.IsNullOrEmpty(table.GetName()) && script.Length() == 0){
				script.Append(" i.TABLE_NAME=?");
				parameters.Add(new TypedValue("@1", table.GetName()));
			}

			// The SELECT prefix is inserted after the filters are built, so an empty filter set
			// leaves a trailing WHERE.
			script.Insert(0,
				"SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i LEFT" +
				" JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME" +
				" AND i.TABLE_OWNER=c.OWNER WHERE ");

			try{
				// Gets the result.
				ResultSetReader ndxReader = null;
				try{
					ndxReader = ExecuteReader(script.ToString(), parameters);
					while(ndxReader.Read()){
						ConfigurationValues table_index = new ConfigurationValues();
						table_index.Key = table.GetName();
						table_index.Value = ndxReader.GetStringOr("INDEX_NAME", "");
						table_index.Label = ndxReader.GetStringOr("CONSTRAINT_NAME", "");
						table_index.Note = ndxReader.GetStringOr("CONSTRAINT_TYPE", "");
						indexInfos.Add(table_index);
					}
				} finally{
					if(ndxReader != null){
						ndxReader.Close();
					}
				}

				// Disables the primary key for the table.
				for(int i = 0; i < indexInfos.Count(); i++){
					ConfigurationValues ndx = indexInfos.GetAt(i);
					if(StringUtil.EqualsIgnoreCase(ndx.Key, table.GetName())){
						// A primary-key constraint is disabled as a constraint, and any other
						// index is marked unusable so it is not maintained during the write.
						if(StringUtil.EqualsIgnoreCase("P", ndx.Note)){
							LogFormat(LogDebug, "Disable the '{0}' primary key. ", ndx.Label);
							ExecuteNonQuery(new NamedItem(new ParsedStatement("ALTER TABLE " + QuoteName(table) + " DISABLE CONSTRAINT " + ndx.Label, null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
						} else{
							LogFormat(LogDebug, "Disable the '{0}' index.", ndx.Value);
							ExecuteNonQuery(new NamedItem(new ParsedStatement("ALTER INDEX " + ndx.Value + " UNUSABLE", null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
						}
					}
				}
			} catch (System.Exception ex){
				LogFormat(LogError, "Invoking preWrite is failed. ERROR: {0}", StringUtil.GetExceptionMessage(ex));
			}
		}

		/// <summary>Creates a temporary table with column definition of the specified table.</summary>
		/// <param name="source">The name of the source table to create the temporary table.</param>
		/// <param name="tempName">The name of the temporary table.</param>
		/// <param name="dropExisting">The whether or not to drop existing table.</param>
		/// <param name="options">The options used to create the table.</param>
		/// <returns>The temporary table.</returns>
		/// <exception cref="System.Exception">Occurs when an error occurs while creating the temporary table.</exception>
		public override QualifiedName CreateTempTable(QualifiedName source, QualifiedName tempName, bool dropExisting, QueryOptions options){
			string name = SqlQuoter.Unquote(source.GetName(), nameCase);
			// The source name is shortened exactly as in MergeTempTable and TruncateTempTable, so
			// later lookups match.
			name = DataAccessBase.LimitNameLength(name, maxTableNameLength);
			name = nameCase.IsUpperCase() ? name.ToUpper() : name;

			string schema = SqlQuoter.Unquote(source.GetSchema(), nameCase);
			schema = nameCase.IsUpperCase() ? schema.ToUpper() : schema;

			string tempTablename = SqlQuoter.Unquote(tempName.GetName(), nameCase);
			tempTablename = DataAccessBase.LimitNameLength(tempTablename, maxTableNameLength);
			tempTablename = nameCase.IsUpperCase() ? tempTablename.ToUpper() : tempTablename;

			QualifiedName tempTable = QualifiedName.BeginWithParts(null, schema, tempTablename).GetAlias();

			// Drops existing temp table.
			if(dropExisting){
				DropTable(tempTable);
			}

			try{
				ConnectionSettings5[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), name, null);
				if(columns == null || columns.Length < 1){
					throw new Exception("Lack of the column information.");
				}

				// Creates the temporary table.
				SchemaUtilities.ExecuteBulkInsert(this, tempTable, columns,
					"GLOBAL TEMPORARY", // Specifies a global temporary table.
					"PRESERVE", // Specifies 'ON COMMIT PRESERVE ROWS'.
					options);

				// Creating a temp table sets the flag that makes index disabling and restoring
				// skip temp tables.
				skipTempTables = true;
			} catch (System.Exception ex){
				string fmt = "Failed to create the temp table '{0}'. Error message: [{1}].";
				throw ResourceMessages.CreateException(GetProviderName(), fmt, tempTable == null ? "" : tempTable.GetQualifiedName(), StringUtil.GetExceptionMessage(ex));
			}

			// Adds the tmp table to the tmp table list.
			if(tempTables == null)
				tempTables = new RecordList2<string>();
			// Only names created here are tracked, and only tracked names are truncated by
			// TruncateTempTable.
			tempTables.Add(tempTable.GetName());
			return tempTable;
		}

		/// <summary>Generates the limit syntax to the specified command.</summary>
		/// <param name="node">A object represent the command.</param>
		/// <returns>The command script</returns>
		public override string RenderQuery(ColumnSchemaRow node){
			ParsedStatement cmd = new ParsedStatement(node);
			SchemaMappingRewriter analyzer = CreateRowLoader();
			if(analyzer != null){
				analyzer.VisitNode(cmd);
			}

			OracleOptions options = new OracleOptions();
			options.SetNameCase(nameCase);
			string cmdText = BuildLimitQuery(cmd, nameCase, options);
			return cmdText;
		}

		/// <summary>Returns the change synchronization strategy.</summary>
		/// <param name="withOperations">Whether the strategy reports the operation of each change.</param>
		/// <param name="skipSupported">Optionally you can specify whether or not the data source supports the Skip keyword.</param>
		/// <param name="constantsSupported">Optionally you can specify whether or not the data source supports constant indicators.</param>
		/// <returns>The change synchronization strategy.</returns>
		public override ChangeSyncStrategy CreateChangeSync(bool withOperations, bool skipSupported, bool constantsSupported){
			ChangeSyncStrategy strategy;

			// The strategy is built on the first call and reused. Later changes to useLogMiner or
			// to the arguments have no effect after that.
			if(changeSync == null) {
				if(useLogMiner) {
					if(withOperations){
						changeSync = new OperationCdcSource(this, skipSupported, constantsSupported);
					} else {
						changeSync = new DeleteFlagCdcSource(this);
					}
				} else {
					if(withOperations){
						changeSync = new VersionQueryBuilder(this, skipSupported, constantsSupported);
					} else {
						changeSync = new DeleteVersionQueryBuilder(this);
					}
				}
			}

			strategy = changeSync;
			return strategy;
		}

		/// <summary>Determines if the Oracle supports LogMiner and Flashback for replication to enable CDC replication.</summary>
		/// <param name="table">The table that used to check archive supported.</param>
		/// <exception cref="DetailedException">Occurs when neither LogMiner nor Flashback can be used for the table.</exception>
		public override void CheckReplication(QualifiedName table){
			// Checks the configuration for capture.
			if(logSettings == null)
				logSettings = ReadCaptureSettings();

			// LogMiner requires ARCHIVELOG mode together with either database-wide all-column
			// logging, or minimal logging plus all-column logging on the table. Otherwise
			// flashback archive is tried.
			if(logSettings.supportsLimit && (logSettings.supportsOffset || logSettings.supportsCaseSensitive && HasAllColumnLogging(table))){
				useLogMiner = true;
			} else if(IsFlashbackEnabled(table.GetName())){
				useLogMiner = false;
			} else{
				throw new DetailedException("Replicate", "Please enable the Oracle LogMiner or Oracle Flashback Query when ReplicationType is set to ChangeDataCapture");
			}
		}

		/// <summary>Makes a command text from the specified SQL command.</summary>
		/// <param name="commandText">Command text to be transformed.</param>
		/// <param name="parameters">Parameters used when running the query.</param>
		/// <returns>The transformed command text.</returns>
		protected internal override string NormalizeName(string commandText, TypedValueList parameters){
			string scriptText = null;
			string lowerText = commandText.Trim().ToLower();
			// A text that already starts with "?" or "call" is only wrapped in braces. Any other
			// text becomes an escaped CALL, for example "P" with two inputs becomes "{CALL
			// P(?,?)}".
			if(!lowerText.StartsWith("?") && (!lowerText.StartsWith("call"))){
				string resultSetOutput = "";
				string emptyChar = "";

				// Checks whether the procedure has a return value.
				if(parameters != null){
					for(int i = 0; i < parameters.Count(); i++){
						// A parameter of kind 3 adds a "? = " return prefix, and every other
						// parameter adds a "?" placeholder.
						if(parameters.GetAt(i).GetScale() == 3){
							resultSetOutput = "? = ";
						} else{
							emptyChar += "?,";
						}
					}

					if(!StringUtil.IsNullOrEmpty(emptyChar)){
						emptyChar = "(" + emptyChar.Substring(0, emptyChar.Length - 1) + ")";
					} else{
						emptyChar = "()";
					}
				}

				scriptText = resultSetOutput + "CALL " + commandText + emptyChar;
			} else{
				scriptText = commandText;
			}

			string result = "{" + scriptText + "}";
			return result;
		}

		/// <summary>Gets a list of SchemaEntry structures for stored procedures.</summary>
		/// <param name="reader">The reader over the stored procedure information.</param>
		/// <param name="catalog">Data source catalog name using Storage procedure.</param>
		/// <param name="schemaPattern">The schema name pattern of the stored procedure.</param>
		/// <param name="namePattern">The stored procedure name pattern.</param>
		/// <returns>An array of the SchemaEntry structure containing information on all stored procedures.</returns>
		/// <exception cref="System.Exception">Occurs when an error occurs while getting a list of stored procedures.</exception>
		protected internal override SchemaEntry[] GetProcedures(ResultSetReader reader, string catalog, string schemaPattern, string namePattern){
			RecordList2<SchemaEntry> procedures = new RecordList2<SchemaEntry>();

			if(reader != null){
				try{
					while(reader.Read()){
						catalog = GetCatalogName(reader);
						SchemaEntry procedure = ReadProcedureInfo(reader, catalog, schemaPattern);

						// An empty schema or name pattern accepts every schema or name; both
						// patterns apply independently.
						if(procedure != null && (StringUtil.IsNullOrEmpty(schemaPattern) || StringUtil.EqualsIgnoreCase(procedure.GetTableName(), schemaPattern)) && (StringUtil.IsNullOrEmpty(namePattern) || StringUtil.EqualsIgnoreCase(procedure.GetSchemaName(), namePattern))){
							this.Log($"SpInfo Catalog:{procedure.GetKeyName()}, Schema:{procedure.GetTableName()}, Name:{procedure.GetSchemaName()}", LogDebug);
							procedures.Add(procedure);
						}
					}
				} finally{
					try{
						reader.Close();
					} catch (System.Exception){
						// Do nothing.
					}
				}
			}

			this.Log("Success getProcedures. Count:" + procedures.Length(), DataAccessBase.LogDebug);
			return procedures.ToTypedArray(typeof(SchemaEntry));
		}

		/// <summary>Determines and returns the data for the specified object.</summary>
		/// <param name="value">The data object</param>
		/// <param name="targetType">The external type</param>
		/// <param name="driverType">You must specify the driver type info.</param>
		/// <returns>The data.</returns>
		public override object ConvertValue(object value, int targetType, int driverType){
			object result;

			if (targetType == 3 && value is bool)
			{
				// A boolean is sent as 1 or 0 for target type 3.
				result = ((bool) value) ? 1 : 0;
			}
			else if (value != null && targetType == 9)
			{
                result = value.ToString();
			}
            else result = base.ConvertValue(value, targetType, driverType);

            return result;
		}

		/// <summary>Gets a primary key list of the record.</summary>
		/// <param name="catalog">A database catalog name to get infomation.</param>
		/// <param name="schema">The schema of the table to get the primary key.</param>
		/// <param name="table">The name of the table to get the primary key.</param>
		/// <returns>Returns list of primary key column names.</returns>
		internal override RecordList2<string> GetPrimaryKeyNames(string catalog, string schema, string table){
			ConnectionDescriptor[] pKeysColumns = GetIndexes(catalog, schema, table);
			RecordList2<string> keysColumns = new RecordList2<string>();
			foreach(ConnectionDescriptor key in pKeysColumns){
				keysColumns.Add(key.GetReference());
			}

			RecordList2<string> keys = keysColumns;
			return keys;
		}

		/// <summary>
		///     Drops the specified table.
		/// </summary>
		/// <param name="table">The table to be dropped.</param>
		private void DropTable(QualifiedName table){
			// The statement truncates and then drops the table. SQLCODE -942 is the error for a
			// missing table, so a missing table is ignored and any other error is re-raised.
			string cmdText =
				"BEGIN\n" +
				"  EXECUTE IMMEDIATE 'TRUNCATE TABLE {0}';" +
				"  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n" +
				"  EXCEPTION\n" +
				"  WHEN OTHERS THEN\n" +
				"  IF SQLCODE != -942 THEN\n" +
				"    RAISE;\n" +
				"  END IF;\n" +
				"END;";

			cmdText = ResourceMessages.Format(cmdText, QuoteName(table));
			NamedItem cmd = new NamedItem(new ParsedStatement(cmdText, null, CommandKind.SQL_COMMAND_QUERY), 1);
			ExecuteNonQuery(cmd, new TypedValueList(), 0);
		}

		/// <summary>
		///     Truncates the specified table if it is a temp table.
		/// </summary>
		/// <param name="table">The table to be truncated.</param>
		private void TruncateTempTable(QualifiedName table){
			string targetName = QuoteName(DataAccessBase.LimitTableName(table, maxTableNameLength));
			// Only tables created through CreateTempTable are truncated, and truncate failures are
			// logged but not thrown.
			if(tempTables != null && tempTables.Contains(table.GetName())){
				try{
					ExecuteNonQuery(new NamedItem(new ParsedStatement("TRUNCATE TABLE " + targetName, null, CommandKind.SQL_COMMAND_QUERY), 1), null, 0);
				} catch (System.Exception ex){
					LogFormat(LogError, "Truncating table is failed, ERROR: {0}", StringUtil.GetExceptionMessage(ex));
				}
			}
		}

		/// <summary>
		///     Generates a query text.
		/// </summary>
		/// <param name="statement">The command text.</param>
		/// <param name="nameOptions">The format provider.</param>
		/// <param name="dialect">Specifies the query format information for the acquired statement.</param>
		/// <returns>The limit query text.</returns>
		private string BuildLimitQuery(ParsedStatement statement, NameCaseOptions nameOptions, SqlDialect dialect){
			SelectStatement range = statement.AsSelect();
			IdentifierFormatter queryFormatter = IdentifierFormatter.Create(dialect);
			queryFormatter.SetNameCase(nameOptions);

			string lCommandText;
			if(range != null){
				// ROWNUM is numbered in an inner query and filtered outside, because a direct
				// ROWNUM greater-than filter on the same level returns no rows.
				lCommandText = "SELECT {0} FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" " +
				               "FROM ({1}) \"SQL\" ) WHERE \"ROW_NUMBER\" {2}";
				if(range.GetLimit() > 0 && range.GetOffset() > 0){
					// Rows after the first offset are kept up to offset plus limit inclusive;
					// offset 20 and limit 10 keep ROW_NUMBER 21 to 30.
					string limitClause = "> " + range.GetOffset() + " and \"ROW_NUMBER\" <= " + (range.GetLimit() + range.GetOffset());
					// The outer select lists only the caller's columns so the added ROW_NUMBER
					// column is not returned.
					lCommandText = ResourceMessages.Format(lCommandText, this.BuildSelectColumns(range.GetColumns(), queryFormatter), queryFormatter.Format(statement.GetNode()), limitClause);

				} else if(range.GetLimit() <= 0 && range.GetOffset() > 0){
					string limitClause = "> " + range.GetOffset();
					lCommandText = ResourceMessages.Format(lCommandText, this.BuildSelectColumns(range.GetColumns(), queryFormatter), queryFormatter.Format(statement.GetNode()), limitClause);
				} else if(range.GetLimit() > 0){
					// With no offset the plain ROWNUM filter is enough, so no row number column is
					// added and the outer query can select every column.
					lCommandText = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) " +
					               "WHERE ROWNUM {1}";
					string limitClause = "<= " + range.GetLimit();
					lCommandText = ResourceMessages.Format(lCommandText, queryFormatter.Format(statement.GetNode()), limitClause);
				} else{
					lCommandText = queryFormatter.Format(statement.GetNode());
				}
			} else{
				lCommandText = queryFormatter.Format(statement.GetNode());
			}

			return lCommandText;
		}

		/// <summary>Generate the Oracle merge command.</summary>
		/// <param name="source">Source table name.</param>
		/// <param name="target">Target table name.</param>
		/// <param name="columns">Columns to be merged.</param>
		/// <param name="keyIndexes">Index of the key column.</param>
		/// <returns>The merge command.</returns>
		private string BuildMergeCommand(string source, string target, RecordList2<string> columns, int[] keyIndexes){
			SqlBuilder on = new SqlBuilder();
			SqlBuilder upd = new SqlBuilder();
			SqlBuilder cols = new SqlBuilder();
			SqlBuilder vals = new SqlBuilder();
			for(int i = 0; i < columns.Length(); i++){
				string column = columns.GetAt(i);
				if(cols.Length() > 0)
					cols.Append(",");
				cols.Append(QuoteColumn(column));

				bool isKeyField = false;
				for(int k = 0; k < keyIndexes.Length;k++){
					if(keyIndexes[k] == i){
						isKeyField = true;

						if(on.Length() > 0)
							on.Append(" AND ");
						on.Append("A.").Append(QuoteColumn(column)).Append("=B.").Append(QuoteColumn(column));
						break;
					}
				}

				if(!isKeyField){
					if(upd.Length() > 0)
						upd.Append(",");
					upd.Append("A.").Append(QuoteColumn(column)).Append("=B.").Append(QuoteColumn(column));
				}

				if(vals.Length() > 0)
					vals.Append(",");
				vals.Append("B.").Append(QuoteColumn(column));
			}

			// Rows are matched on the key columns. Matched rows update every non-key column, and
			// the UPDATE clause is left out when all columns are keys.
			string commandText = "MERGE /*+ APPEND */ INTO " + source + " A USING " + target + " B ON (" + on.ToString() + ")" +
			                     (upd.Length() > 0 ? " WHEN MATCHED THEN UPDATE SET " + upd.ToString() : "") +
			                     " WHEN NOT MATCHED THEN INSERT (" + cols.ToString() + ") VALUES (" + vals.ToString() + ")";

			return commandText;
		}

		/// <summary>Reads the database settings needed for change data capture.</summary>
		/// <returns>The change data capture settings.</returns>
		private FormatSettings ReadCaptureSettings(){
			CDataStatement fda = null;
			ResultSet data = null;
			FormatSettings cr = new FormatSettings();

			try{
				// 1. Gets a status whether ARCHIVELOG is enabled.
				const string query = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
				fda = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(query), 1));
				data = CreateTable(fda, null, 0);
				if(data.Next()){
					// 1) Checks archive enabled.
					if(StringUtil.EqualsIgnoreCase((System.String)data.GetValueAs(0, 16), "ARCHIVELOG")){
						cr.supportsLimit = true;

						// 2) Checks log enabled on the all columns.
						if(StringUtil.EqualsIgnoreCase((System.String)data.GetValueAs(1, 16), "YES")){
							cr.supportsOffset = true;
						}

						// 3) Checks minimal log enabled.
						if(StringUtil.EqualsIgnoreCase((System.String)data.GetValueAs(2, 16), "YES")){
							cr.supportsCaseSensitive = true;
						}
					}
				}

				cr.converter = GetServerVersion();
				// Container information is queried only on release 12 or later. A container ID of
				// 0 is treated as non-multitenant, and ID 1 sets supportsUnicode.
				if(cr.converter.Major >= 12){
					// 2. Gets a status whether multi-tenancy is enabled.
					const string query2 = "SELECT SYS_CONTEXT('USERENV', 'CON_ID') AS container_id," +
					                      "  SYS_CONTEXT('USERENV', 'CON_NAME') AS container_name FROM DUAL";
					fda = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(query2), 1));
					data = CreateTable(fda, null, 0);
					if(data.Next()){
						int ConID = StringUtil.ParseInt((System.String)data.GetValue(0));
						if(ConID == 0){
							cr.supportsSchemas = false;
						} else{
							cr.supportsSchemas = true;
							cr.delimiter = (System.String)data.GetValue(1);
							if(ConID == 1){
								cr.supportsUnicode = true;
							} else if(ConID == 2){
								cr.supportsUnicode = false;
							} else if(ConID > 2){
								cr.supportsUnicode = false;
							}

							LogFormat(LogDebug, "Currently using multi-tenant Oracle.");
						}
					}
				}

				// 3. For checking log mining, need to get timestamp format.
				const string query6 =
					"SELECT VALUE, PARAMETER FROM NLS_SESSION_PARAMETERS WHERE PARAMETER " +
					"IN ('NLS_TIMESTAMP_FORMAT', 'NLS_TIMESTAMP_TZ_FORMAT', 'NLS_DATE_FORMAT')";
				fda = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(query6), 1));
				data = CreateTable(fda, null, 0);
				// The session timestamp and date formats are captured so that logged values can be
				// parsed.
				while(data.Next()){
					string param = StringUtil.ToText(data.GetValue(1));
					string value = StringUtil.ToText(data.GetValue(0));
					switch(param){
						case "NLS_TIMESTAMP_FORMAT":
							cr.dateTimeFormat = value;
							break;
						case "NLS_TIMESTAMP_TZ_FORMAT":
							cr.timestampTzFormat = value;
							break;
						case "NLS_DATE_FORMAT":
							cr.dateFormat = value;
							break;
					}
				}
			} catch (System.Exception ex){
				this.Log("Failed to check the database log mode : " + StringUtil.GetExceptionMessage(ex), 2);
			} finally{
				if(data != null){
					try{
						data.Close();
					} catch (System.Exception){
						// Do nothing.
					}
				}

				if(fda != null){
					try{
						fda.Release();
					} catch (System.Exception){
						// Do nothing.
					}
				}
			}

			return cr;
		}

		/// <summary>Checks that the table has supplemental logging for all columns.</summary>
		/// <param name="table">The table to check.</param>
		/// <returns>True if the supplemental logging for all columns is enabled on the table.</returns>
		private bool HasAllColumnLogging(QualifiedName table){
			CDataStatement statement = null;
			ResultSet data = null;

			try{
				string owner = table.GetSchema();
				string tableName = table.GetName();

				ColumnKey[] rnTbL = GetTables(table.GetCatalog(), owner, tableName, new string[] { "table" });
				// The stored owner and name are used only when exactly one table matches, so the
				// log group lookup uses the dictionary's own spelling of the names.
				if(rnTbL != null && rnTbL.Length == 1){
					owner = rnTbL[0].GetSchema();
					tableName = rnTbL[0].GetTable();
				}

				const string supplogQ = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";

				TypedValueList suppLogParam = new TypedValueList();
				suppLogParam.Add(new TypedValue("@1", owner));
				suppLogParam.Add(new TypedValue("@2", tableName));
				statement = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(supplogQ), 1));
				data = CreateTable(statement, suppLogParam, 0);
				while(data.Next()){
					if(StringUtil.EqualsIgnoreCase((System.String)data.GetValue(0), "ALL COLUMN LOGGING")){
						return true;
					}
				}
			} catch (System.Exception ex){
				this.Log(StringUtil.GetExceptionMessage(ex), 2);
			} finally{
				if(data != null){
					try{
						data.Close();
					} catch (System.Exception){
						// Do nothing.
					}
				}

				if(statement != null){
					try{
						statement.Release();
					} catch (System.Exception){
						// Do nothing.
					}
				}
			}

			return false;
		}

		/// <summary>Checks whether the table can be captured by flashback.</summary>
		/// <param name="tableName">The table name to check.</param>
		/// <returns>True if the table is enabled in a flashback archive.</returns>
		private bool IsFlashbackEnabled(string tableName){
			ResultSet data = null;
			CDataStatement com = null;
			string output = "";
			try{
				TypedValueList parameters = new TypedValueList();
				parameters.Add(new TypedValue("@p1", 16, tableName));
				parameters.Add(new TypedValue("@p2", 16, "ENABLED"));
				ComparePredicate cmp1 = new ComparePredicate(new ColumnExpression("TABLE_NAME"), ComparisonKind.Equal, new ValueExpression("@p1"));
				ComparePredicate cmp2 = new ComparePredicate(new ColumnExpression("STATUS"), ComparisonKind.Equal, new ValueExpression("@p2"));
				BinaryPredicate whereClause = new BinaryPredicate(cmp1, CompareOperator.And, cmp2);
				ItemList2<SqlNode> selectedColumns = new ItemList2<SqlNode>();
				selectedColumns.Add(new ColumnExpression("TABLE_NAME", "TABLE_NAME", null));
				DerivedTable tableRef = new DerivedTable(null);
				tableRef.SetFrom(QualifiedName.BeginWithParts("", "", "DBA_FLASHBACK_ARCHIVE_TABLES").GetAlias());
				tableRef.SetColumns(selectedColumns);
				tableRef.SetWhere(whereClause);
				IdentifierFormatter formatter = IdentifierFormatter.CreateDefault();
				formatter.Visit(tableRef);
				string query = formatter.GetText();
				com = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(query), 1));
				data = CreateTable(com, parameters, 0);
				if(data.Next()){
					output = (System.String)data.GetValueAs(0, 16);
				}
			} catch (System.Exception ex){
				this.Log(StringUtil.GetExceptionMessage(ex), 2);
			} finally{
				if(data != null){
					try{
						data.Close();
					} catch (System.Exception){
						// Do nothing.
					}
				}

				if(com != null){
					try{
						com.Release();
					} catch (System.Exception){
						// Do nothing.
					}
				}
			}

			// The table counts as flashback-enabled only when an ENABLED archive row with a
			// matching name is found. Query errors give false.
			return StringUtil.EqualsIgnoreCase(output, tableName);
		}

		/// <summary>Determines whether the specified argument for the driver type contains the type name.</summary>
		/// <param name="provider">The driver type info.</param>
		/// <returns>The result of finding the type name in the argument.</returns>
		public static bool IsOracleOciProvider(string provider){
			bool result = !StringUtil.IsNullOrEmpty(provider) && StringUtil.ContainsText(provider, "System.Data.CData.OracleOci");

			return result;
		}

		/// <summary>
		///		Generates the select query with the given columnlist and QueryFormatter.
		/// </summary>
		/// <param name="columns">List of columns that will be used in select query.</param>
		/// <param name="formatter">The query formatter to be used.</param>
		/// <returns>The select command text.</returns>
		private string BuildSelectColumns(ItemList2<SqlNode> columns, IdentifierFormatter formatter){
			ItemList2<SqlNode> results = new ItemList2<SqlNode>(columns.GetCount());

			// A wildcard anywhere in the list replaces every other column, since the outer query
			// then returns every column of the inner result.
			foreach(SqlNode column in columns){
				if (column is WildcardSource)
                {
                    results.Clear();
                    results.Add(new WildcardSource());
                    break;
                } else if (column is ConstantWrapper)
                {
                    results.Add(column);
                }
                else if (column is FunctionCall || column is ColumnItem || column is ExpressionWrapper)
                {
                    // Computed columns can only be named through their alias in the outer query,
                    // so an unaliased one cannot be paged and raises an error.
                    if (column.HasAlias())
                    {
                        results.Add(new ColumnExpression(column.GetAlias()));
                    }
                    else
                    {
                        throw new DetailedException("RealDb", "The function column or sub-query column or expression column requires an alias when the query contains a limit or offset clause");
                    }
                    
                }
                else if (column.HasAlias())
                {
					results.Add(new ColumnExpression(column.GetAlias()));
				}
				else
                {
					results.Add(new ColumnExpression(column.GetName()));
				}

			}

			string result = formatter.FormatColumns(results);
			return result;
		}
	}
}
