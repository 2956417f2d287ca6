/*
 * Abstract base for the connection's operations. It forwards transaction and query calls to an
 * optional parent transaction, resolves schema file paths and ignored types from connection
 * settings, and turns a command request into a result set. ExecuteQuery picks a paging mode from
 * the statement kind and builds a page source, either through CreatePager or as a ProviderChain
 * when a key resolver on the connection splits the request. It then hands the source to
 * ProcessCommand or BuildCommandResult, depending on a global setting. Both read rows from the
 * source, choose and bind a column definition, and wrap rows and source in a CachedResultSet. The
 * dialect catalog, ignore list and request factory are each built on first use and then cached.
 */
using System;
using QueryEngine;
using QueryEngine.yro;

namespace QueryEngine
{
	internal abstract class OperationBase : ITransactionFactory , IValueSink , IQueryBuilder , ITransaction
	{
		/// <summary>
		/// Filled by GetDialect on its first call and not reset afterwards, so a later
		/// SetConnection does not change the dialect already chosen.
		/// </summary>
		private SchemaCatalog schemaCatalog;

		/// <summary>
		/// The lowercased ignore list, parsed from the "ignoretypes" connection property on the
		/// first FilterIgnoredTypes call. It stays an empty list when that property is unset or
		/// empty.
		/// </summary>
		private Off<string> ignoredTypes = null;

		/// <summary>
		/// Begin returns this object, and BuildQuery, CreateCommand and Dispose2 delegate to it. It
		/// may be null, in which case those calls return null or do nothing.
		/// </summary>
		protected internal ITransaction parent;
  
		internal static yyX GenerateSchemaFilesOp = new yyX(1,"GenerateSchemaFiles");

		/// <summary>
		/// The constructor and SetConnection cast the given context to ConnectionBase, so any other
		/// context type fails with InvalidCastException.
		/// </summary>
		protected internal ConnectionBase connection;

		/// <summary>
		/// Created on demand by GetRequestFactory. It is shared by all request parsing, readers and
		/// page providers that this operation creates.
		/// </summary>
		private ExtensionColumnReader requestFactory = null;

		protected internal OperationBase(IConnectionContext context, ITransaction parentTransaction) 
		{
			connection = (ConnectionBase)context;
			this.parent = parentTransaction;
		}

		/// <summary>
		/// Only the connection is replaced. The cached catalog, ignore list and request factory
		/// that were built against the previous connection are kept.
		/// </summary>
		public virtual void SetConnection(IConnectionContext context)
		{
			connection = (ConnectionBase)context;
		}

		public TypeMap GetTransactionInfo()
		{
			TypeMap map = connection.GetTypeMap();
			return map;
		}

		/// <summary>
		/// Hands back the parent itself rather than starting anything new. The result is null when
		/// there is no parent.
		/// </summary>
		public ITransaction Begin()
		{
			ITransaction transaction = parent;
			return transaction;
		}

		/// <summary>
		/// The `is` test also fails for a null parent, so both a missing parent and a parent that
		/// is not a query builder give null.
		/// </summary>
		public virtual MetadataRecord[] BuildQuery(string catalogName, string schemaName, string tableName, string[] columns)
		{
			MetadataRecord[] records;
			if (parent is IQueryBuilder)
			{
				records = ((IQueryBuilder)parent).BuildQuery(catalogName, schemaName, tableName, columns);
			}
			else 
            {
				records = null;
			}

			return records;
		}

		public virtual IResultSet CreateCommand(DbCommandRequest request)
		{
            IResultSet result;
            if (parent != null)
            {
                result = parent.CreateCommand(request);
            }
            else
            {
                result = null;
            }

			return result;
		}

		public abstract bool IsActive();

		public abstract void SetReadOnly(bool readOnly);

		/// <summary>
		/// Listener hook, registered in ProcessCommand. Only a CachedResultSet value gets a
		/// NextPageToken row resolver; any other value is ignored.
		/// </summary>
		public virtual void WriteValue(object value)
		{
			if (value is CachedResultSet)
			{
				CachedResultSet resultSet = (CachedResultSet) value;
				this.AddPageTokenColumn(resultSet);
			}
		}

	    /// <summary>
	    /// Typed values are accepted and dropped.
	    /// </summary>
	    public void WriteTyped(OIt value)
	    {
	    }

		public abstract void Detach();

		public abstract void Suspend();

		public abstract void Resume();

		public abstract int GetIsolationLevel();

		public abstract void SetTimeout(int timeout);

		public abstract void ReleaseSavepoint();

		public abstract CatalogInfo[] GetLocks();

		public Off<IEntry> ReadRecords(string tableName, bool isUsingRsd)
		{
			ConnectionParams stmtcontext = new ConnectionParams();
			stmtcontext.S("@info", "1");
			string s_jsonukey = ResolveFilePath(tableName, isUsingRsd);
			yGq req = yGq.G(s_jsonukey, stmtcontext);
			ExtensionColumnReader formatparser = this.GetRequestFactory();
			ybl value = new ybl();
			ExtensionColumnRow solver = formatparser.p((string)req.B());
			if (solver != null)
			{
				IDocumentNode xml = formatparser.d(req, value);
				formatparser.U(xml, solver);
			}
			Off<IEntry> v = value.F();
			return v;
		}

		public virtual IRecordInfo CreateTransaction(DbCommandRequest request)
		{
			// Delegates creation to the connection's schema options.
			ITransactionFactory factory = connection.GetSchemaOptions();
			IRecordInfo info = factory.CreateTransaction(request);
			return info;
		}

		public IRecordInfo CreateTransactionFor(DbCommandRequest request)
		{
			// Ignores the request and always returns a fresh ValidationResult.
			IRecordInfo info = new ValidationResult((Mode)1);
			return info;
		}

		public IConnectionContext GetConnection()
		{
			IConnectionContext context = connection;
			return context;
		}

		public abstract CatalogItem[] GetProcedureList(string catalogName);

		public abstract MetadataRecord[] GetIndexList(string catalogName, string schemaName, string tableName);

		public abstract MetadataRecord[] GetKeyList(string catalogName, string schemaName, string tableName);

		public abstract ColumnDefinition[] GetColumnList(string catalogName, string schemaName, string tableName);

		public abstract IndexSchemaRow[] GetConstraintList(string catalogName, string schemaName, string tableName);

		public abstract ProcedureInfo[] GetPrivilegeList(string catalogName, string schemaName, string procedureName);

		public abstract ProcedureParameterInfo[] GetSequenceList(string catalogName, string schemaName, string procedureName);

		public abstract IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int behavior);

		public abstract void Commit();

		public abstract void Rollback();

		public abstract void Savepoint();

		/// <summary>
		/// Only the parent is disposed; with no parent the call does nothing.
		/// </summary>
		public void Dispose2()
		{
			if (parent != null)
			{
				parent.Dispose2();
			}
		}

		/// <summary>
		/// Example: location "/schemas/", name "Orders" and useRsd true give "/schemas/Orders.rsd".
		/// A name with any dot, such as "Orders.rsb", gets no extension added.
		/// </summary>
		protected internal string ResolveFilePath(string name, bool useRsd)
		{
			string path = name.IndexOf('.') >= 0 ? CombinePath(connection.GetSchemaLocation(), name) : CombinePath(connection.GetSchemaLocation(), name) + (useRsd ? ".rsd" : ".rsb");
			return path;
		}

		/// <summary>
		/// For command type 4, the name comes from ra(), then rq(), then the third part of the
		/// parsed H() reference. A reference with fewer than three parts gives "". Other command
		/// types read U(), or give "" when it is null.
		/// </summary>
		protected internal static string GetSchemaName(ColumnCheck statement, int commandType)
		{
			ReferenceParser parser;
			string[] parts;
			string tlocation;
			if (commandType == 4)
			{
				if (statement.ra() != null) 
                {
					tlocation = statement.ra().L();
				}
                else if (statement.rq() != null) 
                {
                    tlocation = statement.rq().vT();
                }
                else 
                {
                    parser = new ReferenceParser(statement.H());
                    parts = Oyv.x(parser);
                    if (parts.Length >= 3)
                    {
                        tlocation = parts[2];
                    }
                    else
                    {
                        tlocation = "";
                    }
                }
			}
			else
			{
				if(statement.U() != null)
				{
					tlocation = statement.U().vT();
				}
				else
				{ 
				    tlocation = "";
				}
			}

			return tlocation;
		}

		/// <summary>
		/// Returns null when the type should be dropped, which happens when the list holds "*" or
		/// the lowercased type name; otherwise the name is returned unchanged. Example: with
		/// ignoretypes "Date,Time", the list is ["date","time"], so "DATE" gives null and "int"
		/// gives "int". Parse failures are rethrown as InvalidConnectionProperty errors that quote
		/// the lowered value.
		/// </summary>
		protected internal string FilterIgnoredTypes(string typeName)
		{
			string result = typeName;

			// The list is built only once, so a later change to the property is not picked up by
			// this object.
			if (ignoredTypes == null)
			{
				ignoredTypes = new Off<string>();

				string ignoreTypes = connection.ResolveConnection("ignoretypes");
				if ((ignoreTypes != null) && (!ignoreTypes.Equals("")))
				{
					ignoreTypes = ignoreTypes.ToLower();
					try
					{
                        string[] sArr = StringHelper.mZ(ignoreTypes, ',');
						for (int index = 0; index < sArr.Length; index++)
						{
                            ignoredTypes.Add (sArr[index]);
						}
					}
					catch(System.Exception thrown)
					{
						throw ErrorFactory.e ("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", thrown, new object[] { ignoreTypes });
					}
				}
			}

			// With an empty list, every type name passes through untouched.
			if (ignoredTypes.S () > 0)
			{
				if (ignoredTypes.Contains("*")||ignoredTypes.Contains(typeName.ToLower()))
				{
					result = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Chooses the catalog once. A fixed fallback name is used when setting 112 is on or when
		/// the connection's database name is empty; otherwise the database name selects the
		/// catalog.
		/// </summary>
		protected internal SchemaCatalog GetDialect()
		{
			if (schemaCatalog == null)
			{
				string type;
				if (connection.M((SettingKey)112))
				{
					type = "Garoon";
				}
				else
				{
					type = connection.GetDatabaseName();
					if (StringHelper.Ev(type))
					{
						type = "Garoon";
					}
				}

				schemaCatalog = SchemaCatalog.GetCatalog(type);
			}

			return schemaCatalog;
		}

		/// <summary>
		/// pageMode stays 0 for command type 4 or when statement.q() is true. Otherwise kinds m and
		/// L give 2, l and k give 1, i gives 3, s gives 4, and any other kind keeps 0.
		/// </summary>
		protected virtual IResultSet ExecuteQuery(DbCommandRequest request, ParameterList parameters, int behavior, string fileTable, ConnectionParams connectionParams)
		{
			int pageMode = 0;
			int commandType = request.C();
			ColumnCheck statement = request.M();
			if ((commandType != 4) && (!statement.q()))
			{
				if ((statement.F() == ColumnKind.m) || (statement.F() == ColumnKind.L))
				{
					pageMode = 2;
				}
				else if ((statement.F() == ColumnKind.l) || (statement.F() == ColumnKind.k))
				{
					pageMode = 1;
				}
				else if (statement.F() == ColumnKind.i)
				{
					pageMode = 3;
				}
				else if (statement.F() == ColumnKind.s)
				{
					pageMode = 4;
				}
			}

			// Declared before the try so that the catch block can reach a source that was already
			// built before the exception is rethrown.
			IDataSetSource source = null;
			try
			{
				ColumnSet apiColumns = connection.GetApiCallColumns();
				DbCommandRequest resolved = ConnectionHelper.a(request, apiColumns);
				// When the connection holds a key resolver and it returns at least one request, a
				// ProviderChain runs those requests. A null or empty result falls back to a single
				// pager over the resolved request.
				IKeyResolver resolver = (IKeyResolver)connection.G((SettingKey)77);
				if (resolver == null)
				{
					source = CreatePager(resolved, parameters, behavior, pageMode, fileTable, connectionParams);
				}
				else
				{
					DbCommandRequest[] requests = resolver.ResolveKeys(connection, resolved);
					if ((requests != null) && (requests.Length > 0))
					{
                        source = new ProviderChain(this, requests, parameters, behavior, pageMode, fileTable, connectionParams);
					}
					else
					{
						source = CreatePager(resolved, parameters, behavior, pageMode, fileTable, connectionParams);
					}
				}

				// Global setting 124 selects ProcessCommand; otherwise BuildCommandResult runs.
				// Both receive the original request rather than the resolved one.
				if (ConfigurationLookup.v.j((SettingKey)124, false))
				{
					object obj = ProcessCommand(request, behavior, source);
					return (IResultSet) obj;
				}
				else
				{
					object obj = BuildCommandResult(request, behavior, source);
					return (IResultSet) obj;
				}
			}
			catch (Exception)
			{
				if (source != null)
				{
					source.Open();
				}

				throw;
			}
		}

		/// <summary>
		/// The table comes from U(), or for command type 4 from the third part of the parsed
		/// reference; "DUMMY" is used when neither gives one. A ResourceNotFoundException is
		/// rethrown unless the ThrowsKeyNotFound option is on. When it is on, the rows become
		/// empty, the key is cleared and the count drops to 0.
		/// </summary>
		protected internal ITransport BuildCommandResult(DbCommandRequest request, int behavior, IDataSetSource source)
		{
			ColumnCheck statement = request.M();
			IQueryClause table = null;
			int resultCount = 1;
			if (statement.U() != null)
			{
				table = statement.U().vK();
			}
			else if (request.C() == 4)
			{
				ReferenceParser parser = new ReferenceParser(statement.H());
				String[] splitted = Oyv.x(parser);
				if (splitted.Length >= 3)
				{
					table = new IQueryClause(splitted[2]);
				};
			};
			if (table == null)
			{
				table = new IQueryClause("DUMMY");
			};
			string xmlkey = GetTransactionInfo().j();
			Off<IEntry> rows;
			try
			{
				rows = source.GetRows();
			}
			catch(ResourceNotFoundException)
			{
				if (!connection.HasOption("ThrowsKeyNotFound", false))
				{
					throw;
				}
                
				rows = new Off<IEntry>();
                xmlkey = "";
				resultCount = 0;
			};
			bool isFullSchema = ConnectionHelper.Ok(connection, request);
			bool isInsertAll = ConnectionHelper.OC(request, connection);
			// Statements with i, rJ or rm, insert-all requests and full-schema requests get a full
			// CachedResultSet. Statements whose U() passes Ql get a count of successes from
			// LastResultInfo, and everything else gets a CountCursor.
			if (statement.i() != null || statement.rJ() != null || statement.rm() != null || isInsertAll || isFullSchema)
			 {
				IVisitorOverloads visitor = null;
				ColumnCheck target;
				Off<IEntry> node = source.GetRowsCopy();
				// If the row copy is null, the key is cleared; for a full-schema request it
				// becomes "FullSchema". A non-empty type-map key that survives this and is not
				// "FullSchema" reaches the "Keyword not supported" throw below.
				if (!StringHelper.Ev(xmlkey) || isFullSchema)
				 {
					if (node == null)
					{
						xmlkey = null;
					}
                    else if (isFullSchema)
                    {
                        xmlkey = "FullSchema";
                    };
                };
				if (StringHelper.Ev(xmlkey))
				{
                    AliasMap<string, ColumnSet> aliases;
                    if (isInsertAll)
                    {
                        ColumnSet insertColumns = source.GetCursor();
                        // An insert-all whose source has no cursor columns returns a zero count at
                        // once, without building a result set.
                        if (insertColumns.k() == 0)
                        {
                            return new CountCursor(0);
                        }
                        aliases = new AliasMap<string, ColumnSet>();
                        aliases.j(table.a().ToLower(), insertColumns);
                        target = QueryColumnBinder.CreateSchema(insertColumns, table.a(), false);
                    }
                    else
                    {
                        aliases = connection.GetResultSetMap(statement.U());
                        if ((statement.i() != null) && (statement.i().n()))
                        {
                            target = QueryCompiler.U(statement, aliases, null);
                        }
                        else if (statement.rJ() != null)
                        {
                            // For rJ, the DELETEBY value of the first row lists the key columns.
                            // Example: "Id,Name" on table Orders builds "SELECT [Id], [Name] FROM
                            // [Orders]". With no names, the schema comes from the alias map entry
                            // for the lowercased table name.
                            TextBuilder sbq = new TextBuilder();
                            if (rows.S() > 0)
                            {
                                string deletebyv = rows.PQ(0).hA("DELETEBY");
                                if (!StringHelper.Ev(deletebyv))
                                {
                                    string[] deletebyvArr = StringHelper.SQ(deletebyv, true, ',');
                                    for (int i = 0; i < deletebyvArr.Length; i++)
                                    {
                                        string column = deletebyvArr[i];
                                        if (sbq.p() > 0)
                                        {
                                            sbq.Ys(", ");
                                        };
                                        sbq.Ys("[").Ys(EscapeIdentifier(column)).Ys("]");
                                    };
                                };
                            };
                            string tablename = table.a();
                            if (sbq.p() > 0)
                            {
                                target = ColumnCheck.n("SELECT " + sbq.ToString() + " FROM [" + EscapeIdentifier(tablename) + "]");
                            }
                            else
                            {
                                target = QueryColumnBinder.CreateSchemaCore(aliases.U(tablename.ToLower()), tablename, true, statement.U());
                            };
                        }
                        else
                        {
                            target = statement;
                        };
                    };
                    ProjectionBuilder cat = new ProjectionBuilder(connection);
                    cat.BuildFromSource(statement, null);
                    visitor = new QueryColumnBinder(connection, cat, table.t(), table.L(), table.a(), aliases);
                }
                else if (TextUtil.e(xmlkey, "FullSchema"))
                {
                    visitor = new MetadataSchemaManager(connection, table.a(), rows, node);
                    target = QueryColumnBinder.CreateSchemaCore(((MetadataSchemaManager)visitor).GetSchema(), table.a(), false, statement.U());
                }
                else
				 {
					 throw new ConnectionException("", ErrorFactory.y("Keyword not supported: '{0}'",xmlkey));
				 };
				// The binding visitor is applied only when the target statement has a column
				// definition.
				if (target.i() != null) 
				{
					target.i().vX(visitor);
				};
				bool forceExactNames = connection.GetBoolSetting((SettingKey)0, false);
				bool useTableAlias = connection.GetBoolSetting((SettingKey)1, true);
				bool qualifyNames = statement.U() != null && statement.U().vf();
				CachedResultSet resultSet = new CachedResultSet((ColumnSpec)target.U(), (IProviderContext)connection, null);
				resultSet.SetCachedRows(rows);
				resultSet.SetPageSource(source);
				// Uses a row index hint of -1 here; ProcessCommand passes its affected-row count
				// instead.
				resultSet.SetRowIndexHint(-1);
				resultSet.SetUsePaging(yAv.M(behavior));
				resultSet.SetForceExactNames(forceExactNames);
				resultSet.SetUseTableAlias(useTableAlias);
				resultSet.SetQualifyColumnNames(qualifyNames);
				resultSet.Initialize();
				return resultSet;
			}
			else if (ConnectionHelper.Ql(statement.U()))
			{
				// Counts the LastResultInfo rows whose Success column holds true and returns that
				// count with no rows.
				BulkRowsTable rowsTable = connection.GetQueryBuilder();
				IResultSet lastResult = rowsTable.QueryAllByName("LastResultInfo");
				ColumnSet columns = new ColumnSet(lastResult.GetColumns());
				int successIndex = columns.JR("Success", null);
				int successCount = 0;
				while (lastResult.IsClosed())
				{
					object success = lastResult.GetValueRange(successIndex, 3);
					if (success is bool)
					{
						if ((bool) success)
						{
							successCount++;
						}
					}
				}

				CountCursor countCursor = new CountCursor(null, successCount);
				return countCursor;
			}
			else
			{
				// The cursor carries the rows only when there are any. resultCount is 1, or 0
				// after a swallowed not-found error.
				return new CountCursor((rows.S() > 0)?rows:null,resultCount);
			}
		}

		/// <summary>
		/// Lazily creates one factory bound to this connection and operation, and reuses it on
		/// later calls.
		/// </summary>
		internal ExtensionColumnReader GetRequestFactory()
		{
			if (this.requestFactory == null)
			{
				this.requestFactory = new ExtensionColumnReader(connection, this);
			}

			return this.requestFactory;
		}

		/// <summary>
		/// affectedRows starts at -1. A swallowed not-found error sets it to 0 only when U() is
		/// present together with rN, o or B. A result from ReadLastResultInfo takes precedence over
		/// everything else.
		/// </summary>
		protected internal IResultSet ProcessCommand(DbCommandRequest request, int behavior, IDataSetSource source)
		{
			ColumnCheck statement = request.M();
			IQueryClause link = GetTableName(statement, request.C());
			int affectedRows = -1;
			if (link == null)
			{
				link = new IQueryClause("DUMMY");
			};
			Off<IEntry> rows = null;
			try
			{
				rows = source.GetRows();
			}
			catch (ResourceNotFoundException)
			{
				if (!connection.HasOption("ThrowsKeyNotFound", false))
				{
					throw;
				}
                
				rows = new Off<IEntry>();
				if (statement.U() != null && (statement.rN() != null || statement.o() != null || statement.B() != null))
				{
					affectedRows = 0;
				}
            }
            IResultSet result;
            CachedResultSet lastResult = ReadLastResultInfo(statement.U(), link, request.k());
            if (lastResult != null)
            {
                result = lastResult;
            }
            else
            {
                Off<IEntry> node = source.GetRowsCopy();
                // Example: if the first row has "@affectedrows" = "3", affectedRows becomes 3 and
                // that row is removed, so it never appears as data. A value that cannot be parsed
                // gives -1, and the row is still removed.
                if (rows != null && rows.S() > 0)
                {
                    string affectedValue = rows.PQ(0).hA("@affectedrows");
                    if (!StringHelper.Ev(affectedValue))
                    {
                        affectedRows = StringHelper.S(affectedValue, -1);
                        rows.RemoveAt(0);
                    }
                }
                AliasMap<string, ColumnSet> aliases = null;
                ColumnDef definition;
                IVisitorOverloads visitor;
                // A non-empty row copy means the rows carry their own schema, so
                // MetadataSchemaManager builds the definition. Otherwise the statement's i, rJ,
                // insert-all or plain-batch case decides.
                if (node != null && node.S() > 0)
                {
                    visitor = new MetadataSchemaManager(connection, link.a(), rows, node);
                    definition = QueryColumnBinder.CreateSchemaCore(((MetadataSchemaManager)visitor).GetSchema(), link.a(), false, statement.U()).i();
                }
                else
                {
                    if (statement.i() != null)
                    {
                        aliases = connection.GetResultSetMap(statement.U());
                        if (statement.i().n())
                        {
                            definition = QueryCompiler.U(statement, aliases, null).i();
                        }
                        else
                        {
                            definition = statement.i();
                        }
                    }
                    else if (statement.rJ() != null)
                    {
                        aliases = connection.GetResultSetMap(statement.U());
                        TextBuilder columnsBuilder = new TextBuilder();
                        if (rows.S() > 0)
                        {
                            string deleteBy = rows.PQ(0).hA("DELETEBY");
                            if (!StringHelper.Ev(deleteBy))
                            {
                                string[] deleteByColumns = StringHelper.SQ(deleteBy, true, ',');
                                for (int index = 0; index < deleteByColumns.Length; index++)
                                {
                                    string column = deleteByColumns[index];
                                    if (columnsBuilder.p() > 0)
                                    {
                                        columnsBuilder.Ys(", ");
                                    };
                                    columnsBuilder.Ys("[").Ys(EscapeIdentifier(column)).Ys("]");
                                };
                            };
                        };
                        string tableName = link.a();
                        if (columnsBuilder.p() > 0)
                        {
                            definition = ColumnCheck.n("SELECT " + columnsBuilder.ToString() + " FROM [" + EscapeIdentifier(tableName) + "]").i();
                        }
                        else
                        {
                            definition = QueryColumnBinder.CreateSchemaCore(aliases.U(tableName.ToLower()), tableName, true, statement.U()).i();
                        };
                    }
                    else if (ConnectionHelper.OC(request, connection))
                    {
                        ColumnSet insertColumns = source.GetCursor();
                        if (insertColumns.k() > 0)
                        {
                            aliases = new AliasMap<string, ColumnSet>();
                            aliases.j(link.a().ToLower(), insertColumns);
                            definition = QueryColumnBinder.CreateSchema(insertColumns, link.a(), false).i();
                        }
                        else
                        {
                            definition = null;
                        };
                    }
                    else
                    {
                        // Records the batch on the connection and clears both definition and rows.
                        // The result set then has no columns or cached rows, only the affected-row
                        // hint.
                        RecordBatch(link, rows, affectedRows, request.k());
                        definition = null;
                        rows = null;
                    };
                    if (definition != null)
                    {
                        ProjectionBuilder projection = new ProjectionBuilder(connection);
                        projection.BuildFromSource(statement, null);
                        visitor = new QueryColumnBinder(connection, projection, link.t(), link.L(), link.a(), aliases);
                    }
                    else
                    {
                        visitor = null;
                    };
                };
                if (definition != null && visitor != null)
                {
                    definition.vX(visitor);
                };
                bool forceExactNames = connection.GetBoolSetting((SettingKey)0, false);
                bool useTableAlias = connection.GetBoolSetting((SettingKey)1, true);
                bool qualifyNames = statement.U() != null && statement.U().vf();
                CachedResultSet resultSet = new CachedResultSet((ColumnSpec)definition, (IProviderContext)connection, null);
                resultSet.SetCachedRows(rows);
                resultSet.SetPageSource(source);
                resultSet.SetRowIndexHint(affectedRows);
                resultSet.SetUsePaging(yAv.M(behavior));
                resultSet.SetForceExactNames(forceExactNames);
                resultSet.SetUseTableAlias(useTableAlias);
                resultSet.SetQualifyColumnNames(qualifyNames);
                // Registering this object as a value sink lets WriteValue add the page token
                // column later. The ShowAPICallColumn option adds it straight away.
                resultSet.AddListener((IValueSink)this);
                if (connection.HasOption("ShowAPICallColumn", false))
                {
                    AddPageTokenColumn(resultSet);
                };
                resultSet.Initialize();
                result = resultSet;
            };
            return result;
        }

        /// <summary>
        /// Doubles each ']' so that the name can sit inside square brackets; for example "a]b"
        /// becomes "a]]b". Null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            if (name == null)
            {
                return null;
            }

            return name.Replace("]", "]]");
        }

        /// <summary>
        /// Does nothing when the result set has no page source. Otherwise the token value is that
        /// source's name.
        /// </summary>
        private void AddPageTokenColumn(CachedResultSet resultSet)
		{
			IDataSetSource source = resultSet.GetPageSource();
			if (source != null)
			{
				IEntry entry = ConfigurationFactory.CreateSession();
				entry.sh("NextPageToken", source.GetSourceName());
				resultSet.SetRowResolver(entry);
			};
		}

		/// <summary>
		/// Returns null when spec does not pass Ql, and the caller then builds a normal result.
		/// Otherwise it sums the integer AffectedRows values, falling back to counting true Success
		/// values for rows without one. Example: AffectedRows 2 and 5 give 7, which is recorded as
		/// a batch with null rows and returned as the hint of an empty result set.
		/// </summary>
		private CachedResultSet ReadLastResultInfo(ColumnSpec spec, IQueryClause table, string batchKey)
		{
			if (ConnectionHelper.Ql(spec))
			{
				BulkRowsTable rowsTable = connection.GetQueryBuilder();
				IResultSet lastResult = rowsTable.QueryAllByName("LastResultInfo");
				ColumnSet columns = new ColumnSet(lastResult.GetColumns());
				int successIndex = columns.JR("Success", null);
				int affectedIndex = columns.JR("AffectedRows", null);
				int total = 0;
				while (lastResult.IsClosed())
				{
					object affected = new object();
					if (affectedIndex >= 0)
					{
						affected = lastResult.GetValueRange(affectedIndex, 11);
					}
					if (affected is int)
					{
						total += (int)affected;
					}
					else if (successIndex >= 0)
					{
						object success = lastResult.GetValueRange(successIndex, 3);
						if (success is bool)
						{
							if ((bool)success)
							{
								total++;
							}
						};
					};
				};
				CachedResultSet resultSet = new CachedResultSet(null, null, null, null);
				resultSet.SetRowIndexHint(total);
				RecordBatch(table, null, total, batchKey);
				return resultSet;
			}
			else
			{
				return null;
			};
		}

		/// <summary>
		/// For command type 4, a reference with fewer than three parts goes straight to "DUMMY"
		/// without trying U().
		/// </summary>
		private IQueryClause GetTableName(ColumnCheck statement, int commandType)
		{
			IQueryClause result;
			if (commandType == 4)
			{
				ReferenceParser parser = new ReferenceParser(statement.H());
				string[] splitted = Oyv.x(parser);
				if (splitted.Length >= 3)
				{
					return new IQueryClause(splitted[2]);
				};
			}
			else if (statement.U() != null)
			{
				return statement.U().vK();
			};
			result = new IQueryClause("DUMMY");

			return result;
		}

		private void RecordBatch(IQueryClause table, Off<IEntry> rows, int affectedRows, string batchKey)
		{
			BatchRequest batch = connection.GetAttributes();
			batch.y(table, batchKey, rows, affectedRows);
		}

		/// <summary>
		/// The parsed request is fetched through a RetryingOperation. If any errors are collected,
		/// the first one is thrown and the fetched rows are discarded.
		/// </summary>
		protected internal Off<IEntry> ExecuteAndFetch(DbCommandRequest request, ParameterList parameters, int behavior, object target, ConnectionParams connectionParams, int pageMode, ExecuteKind kind)
		{
			ybl val = new ybl();
			yGq sci = new yGq(request, parameters, behavior, target, pageMode, kind, connectionParams);
			IDocumentNode sob = this.GetRequestFactory().d(sci, val);
			IRowFetcher fetcher = CreateReader(sob, target, connectionParams);
			RetryingOperation operation = new RetryingOperation(connection, fetcher);
			operation.Fetch();
			Off<yyJ> errs = operation.GetErrors();
			if (errs.S() > 0)
			{
				throw errs.PQ(0);
			};
			return fetcher.GetFetched();
		}

		/// <summary>
		/// Only null is replaced, by the connection name; an empty string is returned as given.
		/// </summary>
		protected internal string ResolveCatalog(string name)
		{
			if (name == null)
			{
				name = connection.GetConnectionName();
			};
			return name;
		}

		/// <summary>
		/// Only null is replaced, by the database name; an empty string is returned as given.
		/// </summary>
		protected internal string ResolveOwner(string name)
		{
			if (name == null)
			{
				return connection.GetDatabaseName();
			};
			return name;
		}

		/// <summary>
		/// Drops one trailing "/" and a trailing "db.rsc" from the location before joining.
		/// Examples: "/data/" with "Orders" gives "/data/Orders", "/data" with "/Orders" gives
		/// "/data/Orders", and an empty location returns the name alone.
		/// </summary>
		protected internal static string CombinePath(string location, string name)
		{
			if (location.EndsWith("/"))
			{
				location = TextUtil.t(location, 0, location.Length - 1);
			};
			if (location.EndsWith("db.rsc"))
			{
				location = TextUtil.t(location, 0, location.Length - "db.rsc".Length);
			};
			if (name.StartsWith("/"))
			{
				return location + name;
			};

			if (!StringHelper.Ev(location))
			{
				return location + "/" + name;
			};
			return name;
		}

		/// <summary>
		/// pairs is a flat list of key and value entries. An empty key or value is ignored. An
		/// existing key, matched case-insensitively, has its value replaced; otherwise the key and
		/// value are appended. Example: with ["id","1"], setting "ID" to "2" gives ["id","2"].
		/// </summary>
		protected internal static void SetKeyValue(Off<string> pairs, string key, string value)
		{
			if (StringHelper.Ev(key) || StringHelper.Ev(value)) 
			{
				return;
			};

			if (pairs == null) 
			{
				pairs = new Off<string>();
			};

			int pos = IndexOfKey(pairs, key);
			if (pos > -1) 
			{
				pairs.i(pos + 1, value);
			}
			else
			{
				pairs.Add(key);
				pairs.Add(value);
			};
		}

		protected internal static int IndexOfKey(Off<string> pairs, string key)
		{
			int count = pairs.S();
			// Steps by two so that only key slots are compared and a value can never match as a
			// key.
			for (int i = 0; i < count; i += 2) 
			{
				string current = pairs.PQ(i);
				if (key.Equals(current, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				};
			};
			return -1;
		}

		public virtual IRowFetcher CreateReader(IDocumentNode node, object target, ConnectionParams connectionParams)
		{
			IRowFetcher fetcher = new StoreSyncOperation(this.GetRequestFactory(), node, target, connectionParams);
			return fetcher;
		}

		/// <summary>
		/// Global setting 123 chooses DirectPageIterator. Otherwise UserConnectionPageIterator is
		/// used, which also receives the request.
		/// </summary>
		internal virtual IRowFetcher CreateCursor(IDocumentNode node, object target, DbCommandRequest request, ConnectionParams connectionParams, IStatementVisitor visitor)
		{
			IRowFetcher fetcher;
			if (ConfigurationLookup.v.j((SettingKey)123, false))
			{
				fetcher = new DirectPageIterator(this.GetRequestFactory(), node, target, connectionParams, visitor);
			}
			else
			{
				fetcher = new UserConnectionPageIterator(this.GetRequestFactory(), node, target, connectionParams, request, visitor);
			};
			return fetcher;
		}

		internal PageProviderBase CreateDataSource(DbCommandRequest request, yGq pageRequest)
		{
			// The mode is read from setting 73 and defaults to disabled. When it resolves to
			// Enabled, a threaded provider is used whose node is parsed without a buffer;
			// otherwise a sequential provider is used whose parse fills a buffer.
			ParallelismMode mode = (ParallelismMode)connection.e((SettingKey)73, ParallelismMode.DisabledInstance);
			if (mode.ResolveThreadCount(connection, request) == ParallelismMode.Enabled) 
			{
				IDocumentNode node = this.GetRequestFactory().d(pageRequest, null);
				return new ThreadedPageProvider(this, connection, node, pageRequest.H(), pageRequest.W(), pageRequest.B(), pageRequest.n());
			}
			else
			{
				ybl buffer = new ybl();
				IDocumentNode node = this.GetRequestFactory().d(pageRequest, buffer);
				return new SequentialPageProvider(this, connection, node, pageRequest.H(), pageRequest.W(), pageRequest.B(), pageRequest.n());
			};
		}

		internal IDataSetSource CreatePager(DbCommandRequest request, ParameterList parameters, int behavior, int pageMode, string fileTable, ConnectionParams connectionParams)
		{
			yGq pageRequest = new yGq(request, parameters, behavior, fileTable, pageMode, (ExecuteKind)2, connectionParams);
			// With client-side paging on, a definition that has columns uses a single data source.
			// Without columns, a DualPageProvider pairs that source with a threaded one.
			if (connection.M((SettingKey)32) && connection.HasOption("UseClientSidePaging", false))
			{
				ColumnDef definition = request.M().i();
				if (definition != null && definition.U() > 0) 
				{
					return CreateDataSource(request, pageRequest);
				}
				else
				{
					PageProviderBase primary = CreateDataSource(request, pageRequest);
					IDocumentNode node = this.GetRequestFactory().d(pageRequest, null);
					PageProviderBase secondary = new ThreadedPageProvider(this, connection, node, pageRequest.H(), pageRequest.W(), pageRequest.B(), pageRequest.n());
					return new DualPageProvider(connection, primary, secondary);
				};
			}
			else if (connection.S((SettingKey)63, 0) > 0 && connection.GetIntSetting("ParallelLevel", 0) > 1)
			{
				IDocumentNode node = this.GetRequestFactory().d(pageRequest, null);
				return new ParallelPageProvider(this, connection, node, pageRequest.H(), pageRequest.W(), pageRequest.r(), pageRequest.B(), pageRequest.n(), pageRequest.y());
			};
			return CreateDataSource(request, pageRequest);
		}
	}
}
