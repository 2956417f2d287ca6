/*
 * Serves the built-in system tables (sys_catalogs, sys_tables, sys_tablecolumns, sys_keycolumns,
 * sys_sqlinfo and the others) as if they were ordinary queryable tables. GetMetadataColumns picks
 * a table's column layout by name, and ExecuteMetadataQuery binds a SELECT to that layout, reads
 * filter values out of the query's criteria, builds rows from the connection's catalog, key,
 * procedure, status and setting data, and wraps them in a CachedResultSet. Most layouts are built
 * once into static lists under one lock, with extra columns appended from configured mappings;
 * those same static mappings are read again when rows are built, so layout and rows stay in step.
 * LIKE patterns taken from the criteria are kept in instance fields until the row builders reapply
 * them, so one instance carries per-query state between these steps.
 */
using System;
using System.Data;

namespace QueryEngine
{
	/// <summary>
	/// One object serves as both the metadata provider and the ITransactionFactory, so the
	/// connection given to the constructor is also what GetConnection returns to transaction
	/// callers.
	/// </summary>
	internal class SystemTableMetadata : MetadataProviderBase, ITransactionFactory
	{
		/// <summary>
		/// One configured extra column for a system table: OutputName is the column added to the
		/// layout and set on each row, InputName is the key passed to the source record's vh lookup
		/// when that row is built.
		/// </summary>
		private sealed class ColumnMapping
		{
			public string OutputName;

			public string InputName;

			public ColumnMapping(string outputName, string inputName)
			{
				this.OutputName = outputName;
				this.InputName = inputName;
			}

			/// <summary>
			/// Compares only output names, so two mappings that read different inputs into the same
			/// output column count as a match.
			/// </summary>
			public bool MatchesOutputName(SystemTableMetadata.ColumnMapping other)
			{
				bool result;
				bool differs = !StringHelper.mK(this.OutputName, other.OutputName);
				if (!differs)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Shared lock for every lazily built static column list and name index below; each
		/// Get...Schema method takes it, so two threads cannot both build the same list at once.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// Composite format with four slots; filling it with A, B, C and D in that order gives
		/// FK_A_B_REF_C_D.
		/// </summary>
		private static string ForeignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";

		/// <summary>
		/// Each Off&lt;ColumnDefinition&gt; below holds the column layout of one system table. Null
		/// means not yet built; the matching Get...Schema method fills it inside syncRoot on first
		/// use and later calls reuse it.
		/// </summary>
		private static Off<ColumnDefinition> catalogsColumns;

		private static Off<ColumnDefinition> schemasColumns;

		private static Off<ColumnDefinition> tablesViewsColumns;

		private static Off<ColumnDefinition> tablesColumns;

		private static Off<ColumnDefinition> viewsColumns;

		private static Off<ColumnDefinition> tableColumnsColumns;

		private static Off<ColumnDefinition> viewColumnsColumns;

		private static Off<ColumnDefinition> proceduresColumns;

		private static Off<ColumnDefinition> procedureParametersColumns;

		private static Off<ColumnDefinition> keyColumnsColumns;

		private static Off<ColumnDefinition> foreignKeysColumns;

		private static Off<ColumnDefinition> connectionPropsColumns;

		private static Off<ColumnDefinition> sqlInfoColumns;

		private static Off<ColumnDefinition> queryStatsColumns;

		private static Off<ColumnDefinition> syncStatusColumns;

		private static Off<ColumnDefinition> identityColumns;

		private static Off<ColumnDefinition> indexesColumns;

		private static Off<ColumnDefinition> optionsColumns;

		private static Off<ColumnDefinition> informationColumns;

		/// <summary>
		/// Unlike the other layouts, this one is rebuilt on every GetTableTypesSchema call rather
		/// than kept after the first build.
		/// </summary>
		private static Off<ColumnDefinition> tableTypesColumns;

		/// <summary>
		/// Holds each lower-cased sys_tablesviews column name with its position. GetTablesViewsRows
		/// builds positional rows against it, so GetTablesViewsSchema must have run first;
		/// ExecuteMetadataQuery ensures that by fetching the layout before it builds rows.
		/// </summary>
		private static ConnectionParams tablesViewsIndex;

		/// <summary>
		/// Same kind of name-to-position index for sys_tabletypes, filled by GetTableTypesSchema
		/// and read by GetTableTypeRows.
		/// </summary>
		private static ConnectionParams tableTypesIndex;

		/// <summary>
		/// Extra column mappings parsed from settings. Each list is null until its Ensure... method
		/// runs and an empty list when the setting is absent, so a setting is parsed at most once
		/// per process.
		/// </summary>
		private static Off<SystemTableMetadata.ColumnMapping> customTableColumnsMappings;

		private static Off<SystemTableMetadata.ColumnMapping> customViewColumnsMappings;

		private static Off<SystemTableMetadata.ColumnMapping> customTablesMappings;

		private static Off<SystemTableMetadata.ColumnMapping> customViewsMappings;

		/// <summary>
		/// Table mappings followed by view mappings, assigned while the sys_tablesviews layout is
		/// built; the order matches the values GetTablesViewsRows adds.
		/// </summary>
		private static Off<SystemTableMetadata.ColumnMapping> customTablesViewsMappings;

		private static Off<SystemTableMetadata.ColumnMapping> customCatalogsMappings;

		/// <summary>
		/// Characters passed together with the backslash to StringHelper.SY before each pattern
		/// from the criteria is tested in ExecuteMetadataQuery.
		/// </summary>
		private char[] likeEscapeChars = new char[]
		{
			'%',
			'_',
			'^',
			'[',
			']',
			'\\'
		};

		/// <summary>
		/// LIKE pattern for SchemaName found in the current query, or null. ExecuteMetadataQuery
		/// sets it and the row builders read it back to filter what they fetched, so it carries
		/// state from one query to its rows.
		/// </summary>
		private string schemaPattern;

		private string tablePattern;

		/// <summary>
		/// Column pattern for the current query; besides column rows, GetProcedureParameterRows
		/// also filters parameter names with it.
		/// </summary>
		private string columnPattern;

		/// <summary>
		/// Set from the ProcedureName value only for sys_procedures and sys_procedureparameters
		/// queries; otherwise it keeps whatever an earlier query left.
		/// </summary>
		private string procedurePattern;

		/// <summary>
		/// Assigned only when the context is a ConnectionBase. GetSchemaInfo, every row builder and
		/// the sys_sqlinfo capability checks call through it, so they all need such a context.
		/// </summary>
		private ConnectionBase connection;

		/// <summary>
		/// Data type mapper taken from the connection; only the constructor assigns it.
		/// </summary>
		private IFieldMetadata fieldMetadata;

		/// <summary>
		/// Passes null as the base's second argument. A context that is not a ConnectionBase is
		/// accepted, but then connection and fieldMetadata stay null.
		/// </summary>
		public SystemTableMetadata(IConnectionContext context) : base(context, null)
		{
			bool flag = !(context is ConnectionBase);
			if (!flag)
			{
				this.connection = (ConnectionBase)context;
				this.fieldMetadata = this.connection.GetDataTypeMapper();
			}
		}

		/// <summary>
		/// Rebinds to another ConnectionBase; any other kind of context is ignored and the previous
		/// connection is kept. fieldMetadata is not reassigned here.
		/// </summary>
		public void SetConnection(IConnectionContext context)
		{
			bool flag = !(context is ConnectionBase);
			if (!flag)
			{
				this.connection = (ConnectionBase)context;
			}
		}

		/// <summary>
		/// Builds a new QueryValidator over the request on every call; nothing is cached.
		/// </summary>
		public IRecordInfo CreateTransaction(DbCommandRequest request)
		{
			IRecordInfo info = new QueryValidator(request);
			return info;
		}

		/// <summary>
		/// Ignores the request and always returns a new ValidationResult in Mode.Valid.
		/// </summary>
		public IRecordInfo CreateTransactionFor(DbCommandRequest request)
		{
			IRecordInfo info = new ValidationResult(Mode.Valid);
			return info;
		}

		/// <summary>
		/// Returns null when the constructor got a context that was not a ConnectionBase and
		/// SetConnection never replaced it.
		/// </summary>
		public IConnectionContext GetConnection()
		{
			IConnectionContext context = this.connection;
			return context;
		}

		/// <summary>
		/// The type map comes straight from the bound connection, so a connection must be set.
		/// </summary>
		public override TypeMap GetSchemaInfo()
		{
			TypeMap map = this.connection.GetTypeMap();
			return map;
		}

		/// <summary>
		/// Only the table argument picks the layout; catalog and schema are not read. Names are
		/// tested in a fixed order and the first hit wins. An unknown name throws a
		/// ConnectionException naming the table. Each hit returns a new ColumnSet over the cached
		/// list, and its array is returned.
		/// </summary>
		public override ColumnDefinition[] GetMetadataColumns(string catalog, string schema, string table)
		{
			ColumnSet columns;
			bool flag = !StringHelper.mK("sys_catalogs", table);
			if (!flag)
			{
				columns = this.GetCatalogsSchema();
			}
			else
			{
				flag = !StringHelper.mK("sys_schemas", table);
				if (!flag)
				{
					columns = this.GetSchemasSchema();
				}
				else
				{
					flag = !StringHelper.mK("sys_tables", table);
					if (!flag)
					{
						columns = this.GetTablesSchema();
					}
					else
					{
						flag = !StringHelper.mK("sys_views", table);
						if (!flag)
						{
							columns = this.GetViewsSchema();
						}
						else
						{
							flag = !StringHelper.mK("sys_tablesviews", table);
							if (!flag)
							{
								columns = this.GetTablesViewsSchema();
							}
							else
							{
								flag = !StringHelper.mK("sys_tablecolumns", table);
								if (!flag)
								{
									columns = this.GetTableColumnsSchema();
								}
								else
								{
									flag = !StringHelper.mK("sys_viewcolumns", table);
									if (!flag)
									{
										columns = this.GetViewColumnsSchema();
									}
									else
									{
										flag = !StringHelper.mK("sys_procedures", table);
										if (!flag)
										{
											columns = this.GetProceduresSchema();
										}
										else
										{
											flag = !StringHelper.mK("sys_procedureparameters", table);
											if (!flag)
											{
												columns = this.GetProcedureParametersSchema();
											}
											else
											{
												flag = !StringHelper.mK("sys_keycolumns", table);
												if (!flag)
												{
													columns = this.GetKeyColumnsSchema();
												}
												else
												{
													flag = !StringHelper.mK("sys_foreignkeys", table);
													if (!flag)
													{
														columns = this.GetForeignKeysSchema();
													}
													else
													{
														// The connection-properties table answers to two
														// names, so flag is false when either one matches
														// and both share one layout.
														flag = !StringHelper.mK("sys_connection_props", table) && !StringHelper.mK("sys_connection_properties", table);
														if (!flag)
														{
															columns = this.GetConnectionPropsSchema();
														}
														else
														{
															flag = !StringHelper.mK("sys_sqlinfo", table);
															if (!flag)
															{
																columns = this.GetSqlInfoSchema();
															}
															else
															{
																flag = !StringHelper.mK("sys_querystats", table);
																if (!flag)
																{
																	columns = this.GetQueryStatsSchema();
																}
																else
																{
																	flag = !StringHelper.mK("sys_syncstatus", table);
																	if (!flag)
																	{
																		columns = this.GetSyncStatusSchema();
																	}
																	else
																	{
																		flag = !StringHelper.mK("sys_identity", table);
																		if (!flag)
																		{
																			columns = this.GetIdentitySchema();
																		}
																		else
																		{
																			flag = !StringHelper.mK("sys_indexes", table);
																			if (!flag)
																			{
																				columns = this.GetIndexesSchema();
																			}
																			else
																			{
																				flag = !StringHelper.mK("sys_options", table);
																				if (!flag)
																				{
																					columns = this.GetOptionsSchema();
																				}
																				else
																				{
																					flag = !StringHelper.mK("sys_information", table);
																					if (!flag)
																					{
																						columns = this.GetInformationSchema();
																					}
																					else
																					{
																						flag = !StringHelper.mK("sys_tabletypes", table);
																						if (!flag)
																						{
																							columns = this.GetTableTypesSchema();
																						}
																						else
																						{
																							// Any name that matched none of the tests above ends
																							// here; for table sys_foo the message reads The
																							// table [sys_foo] does not exist.
																							string source = "";
																							string message = "The table [{0}] does not exist.";
																							object[] args = new object[]
																							{
																								table
																							};
																							throw new ConnectionException(source, ErrorFactory.y(message, args));
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// columns is assigned on every path that reaches here, because the only other path
			// throws.
			ColumnDefinition[] result = columns.o();
			return result;
		}

		/// <summary>
		/// Flow: reject anything without a SELECT part, bind the source table's layout to the
		/// query, return an empty result if the behavior flag asks for it, read the criteria
		/// (patterns first), choose a row builder by table name, and wrap the rows in a
		/// CachedResultSet. The pattern fields set here are read inside the row builders, so the
		/// criteria step must come before the dispatch.
		/// </summary>
		public override IResultSet ExecuteMetadataQuery(DbCommandRequest command, ParameterList parameters, int behavior)
		{
			ColumnCheck statement = command.M();
			// When statement.i() is null the command is rejected with code 400 before any metadata
			// is fetched.
			bool flag = statement.i() != null;
			if (!flag)
			{
				throw ExceptionTranslator.M(400, ErrorFactory.y("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			ColumnDef query = statement.i();
			IQueryClause source = query.vK();
			AliasMap<string, ColumnSet> aliases = new AliasMap<string, ColumnSet>();
			// Binding is skipped when there is no source clause or its table name is empty; the
			// rest of the method still runs.
			flag = (source == null || StringHelper.Ev(source.a()));
			if (!flag)
			{
				// Fetching the layout here also builds the static column lists, mappings and
				// indexes the row builders depend on, for example tablesViewsIndex for
				// sys_tablesviews.
				ColumnDefinition[] sourceColumns = this.GetMetadataColumns(source.t(), source.L(), source.a());
				// The layout is registered under the lower-cased query.vT() value only when that
				// value is not empty, so the projection and binder can resolve columns through it.
				flag = StringHelper.Ev(query.vT());
				if (!flag)
				{
					aliases.j(query.vT().ToLower(), new ColumnSet(sourceColumns));
				}
				ProjectionBuilder projection = new ProjectionBuilder(this.connection);
				projection.BuildFromSource(statement, aliases);
				// The binder gets the source catalog, schema and table names, the projection and
				// the alias map, and is attached to the query so its columns resolve against the
				// system table layout.
				QueryColumnBinder binder = new QueryColumnBinder(this.connection, projection, source.t(), source.L(), source.a(), aliases);
				query.vX(binder);
			}
			IResultSet result;
			// When yAv.j(behavior) holds, an empty CachedResultSet carrying the bound query is
			// returned and no row builder is called.
			flag = !yAv.j(behavior);
			if (!flag)
			{
				result = new CachedResultSet(new Off<IEntry>(), query, this.connection, null);
				return result;
			}
			string columnName = null;
			string tableName = null;
			string schemaName = null;
			bool pseudoOnly = false;
			// IsPseudoColumn is read as plain text and passed to StringHelper.mg with false as the
			// fallback.
			pseudoOnly = StringHelper.mg(this.GetCriteriaValue(query, "IsPseudoColumn", parameters), false);
			string catalogName = this.GetCriteriaValue(query, "CatalogName", parameters);
			// Pattern lookups (isPattern true) go into fields first, because the row builders
			// filter with these same fields after fetching.
			this.schemaPattern = this.FindCriteriaValue(query, "SchemaName", parameters, true);
			this.tablePattern = this.FindCriteriaValue(query, "TableName", parameters, true);
			this.columnPattern = this.FindCriteriaValue(query, "ColumnName", parameters, true);
			// One buffer serves the three pattern tests below; each reads it straight after its
			// own gv call.
			TextBuilder patternBuffer = new TextBuilder();
			flag = (this.schemaPattern != null);
			if (!flag)
			{
				schemaName = this.GetCriteriaValue(query, "SchemaName", parameters);
			}
			else
			{
				// With a schema pattern present, schemaName is null when the gv test on the SY
				// result is true and the buffer text otherwise; with no pattern, the plain value
				// from GetCriteriaValue is used.
				schemaName = ((StringHelper.gv(StringHelper.SY(this.schemaPattern, this.likeEscapeChars, '\\'), patternBuffer)) ? null : patternBuffer.ToString());
			}
			flag = (this.tablePattern != null);
			if (!flag)
			{
				tableName = this.GetCriteriaValue(query, "TableName", parameters);
			}
			else
			{
				// Same choice for the table name: null or buffer text when a pattern exists, plain
				// criteria value when it does not.
				tableName = ((StringHelper.gv(StringHelper.SY(this.tablePattern, this.likeEscapeChars, '\\'), patternBuffer)) ? null : patternBuffer.ToString());
			}
			flag = (this.columnPattern != null);
			if (!flag)
			{
				columnName = this.GetCriteriaValue(query, "ColumnName", parameters);
			}
			else
			{
				// Same choice for the column name.
				columnName = ((StringHelper.gv(StringHelper.SY(this.columnPattern, this.likeEscapeChars, '\\'), patternBuffer)) ? null : patternBuffer.ToString());
			}
			// criteriaValue is the vR() value of the query's criteria, or null when the query has
			// none.
			object criteriaValue = (query.vP() == null) ? null : query.vP().vR();
			Off<IEntry> rows = null;
			// When criteria exist but their value is null or false, the whole dispatch is skipped,
			// rows stays null and an empty result comes back without any metadata call.
			flag = (query.vP() != null && (criteriaValue == null || criteriaValue.Equals(false)));
			if (!flag)
			{
				// The dispatch switches on query.vT(), tested in a fixed order like
				// GetMetadataColumns; a name with no branch leaves rows null.
				flag = !StringHelper.mK("sys_catalogs", query.vT());
				if (!flag)
				{
					// The static catalog mappings are passed as they stand; they are null until
					// the sys_catalogs layout has been built, and GetCatalogRows then sets
					// CatalogName only.
					rows = this.GetCatalogRows(SystemTableMetadata.customCatalogsMappings);
				}
				else
				{
					flag = !StringHelper.mK("sys_schemas", query.vT());
					if (!flag)
					{
						// Schemas are listed for the CatalogName value only; schema and table
						// criteria are not applied here.
						rows = this.GetSchemaRows(catalogName);
					}
					else
					{
						flag = !StringHelper.mK("sys_tables", query.vT());
						if (!flag)
						{
							// TableType may appear more than once in the criteria, so every value
							// is collected; the array is null when there are none.
							string[] tableTypes = this.GetCriteriaValues(query, "TableType", parameters);
							rows = this.GetTableRows(catalogName, schemaName, tableName, tableTypes, SystemTableMetadata.customTablesMappings);
						}
						else
						{
							flag = !StringHelper.mK("sys_views", query.vT());
							if (!flag)
							{
								rows = this.GetViewRows(catalogName, schemaName, tableName, SystemTableMetadata.customViewsMappings);
							}
							else
							{
								flag = !StringHelper.mK("sys_tablesviews", query.vT());
								if (!flag)
								{
									rows = this.GetTablesViewsRows(catalogName, schemaName, tableName);
								}
								else
								{
									flag = !StringHelper.mK("sys_tablecolumns", query.vT());
									if (!flag)
									{
										string isKeyValue = this.GetCriteriaValue(query, "IsKey", parameters);
										// IsKey true gives keyMode 3 and anything else gives 1;
										// GetColumnRows reads the reference set for 2 and above
										// and, for 3, keeps only key columns.
										bool isKey = StringHelper.mg(isKeyValue, false);
										rows = this.GetColumnRows(catalogName, schemaName, tableName, columnName, isKey ? 3 : 1, pseudoOnly, SystemTableMetadata.customTableColumnsMappings);
									}
									else
									{
										flag = !StringHelper.mK("sys_viewcolumns", query.vT());
										if (!flag)
										{
											string isKeyValue = this.GetCriteriaValue(query, "IsKey", parameters);
											bool isKey = StringHelper.mg(isKeyValue, false);
											// View columns go through the same builder as table
											// columns and differ only in which static mappings add
											// extra cells.
											rows = this.GetColumnRows(catalogName, schemaName, tableName, columnName, isKey ? 3 : 1, pseudoOnly, SystemTableMetadata.customViewColumnsMappings);
										}
										else
										{
											flag = !StringHelper.mK("sys_indexes", query.vT());
											if (!flag)
											{
												rows = this.GetIndexRows(catalogName, schemaName, tableName);
											}
											else
											{
												flag = !StringHelper.mK("sys_procedures", query.vT());
												if (!flag)
												{
													// Catalog and schema are read again as plain values
													// here. schemaPattern from the pattern step is still
													// set and GetProcedureRows reapplies it.
													catalogName = this.GetCriteriaValue(query, "CatalogName", parameters);
													schemaName = this.GetCriteriaValue(query, "SchemaName", parameters);
													string procedureName = this.GetCriteriaValue(query, "ProcedureName", parameters);
													string procedureType = this.GetCriteriaValue(query, "ProcedureType", parameters);
													// The ProcedureName value is stored as
													// procedurePattern although it was read without
													// pattern lookup; procedureName then follows the
													// same null-or-buffer rule as the names above.
													this.procedurePattern = procedureName;
													procedureName = ((StringHelper.gv(this.procedurePattern, patternBuffer)) ? null : patternBuffer.ToString());
													rows = this.GetProcedureRows(catalogName, schemaName, procedureName, procedureType);
												}
												else
												{
													flag = !StringHelper.mK("sys_procedureparameters", query.vT());
													if (!flag)
													{
														catalogName = this.GetCriteriaValue(query, "CatalogName", parameters);
														schemaName = this.GetCriteriaValue(query, "SchemaName", parameters);
														string procedureName = this.GetCriteriaValue(query, "ProcedureName", parameters);
														// The parameter name is a plain value;
														// GetProcedureParameterRows filters on it in
														// addition to columnPattern.
														string parameterName = this.GetCriteriaValue(query, "ColumnName", parameters);
														this.procedurePattern = procedureName;
														procedureName = ((StringHelper.gv(this.procedurePattern, patternBuffer)) ? null : patternBuffer.ToString());
														rows = this.GetProcedureParameterRows(catalogName, schemaName, procedureName, parameterName);
													}
													else
													{
														flag = !StringHelper.mK("sys_keycolumns", query.vT());
														if (!flag)
														{
															string isForeignKeyValue = this.GetCriteriaValue(query, "IsForeignKey", parameters);
															bool isForeignKey = StringHelper.mg(isForeignKeyValue, false);
															// IsForeignKey wins over IsKey: IsForeignKey true
															// gives 4 (foreign keys only), otherwise IsKey true
															// gives 3 (primary keys only), and neither gives 2
															// (primary keys then foreign keys). Trace:
															// IsForeignKey false and IsKey true give 3, so only
															// primary-key rows come back.
															int keyMode = 2;
															flag = !isForeignKey;
															if (!flag)
															{
																keyMode = 4;
															}
															else
															{
																string isKeyValue = this.GetCriteriaValue(query, "IsKey", parameters);
																bool isKey = StringHelper.mg(isKeyValue, false);
																flag = !isKey;
																if (!flag)
																{
																	keyMode = 3;
																}
															}
															rows = this.GetKeyColumnRows(catalogName, schemaName, tableName, columnName, keyMode, pseudoOnly, null);
														}
														else
														{
															flag = !StringHelper.mK("sys_foreignkeys", query.vT());
															if (!flag)
															{
																// Imported keys (mode 5) are the default; a
																// ForeignKeyType of FOREIGNKEY_TYPE_EXPORT switches
																// to mode 6, which GetForeignKeyRows turns into
																// fetch kind 2 and labels as exports.
																int keyMode = 5;
																string foreignKeyType = this.GetCriteriaValue(query, "ForeignKeyType", parameters);
																flag = !StringHelper.mK("FOREIGNKEY_TYPE_EXPORT", foreignKeyType);
																if (!flag)
																{
																	keyMode = 6;
																}
																rows = this.GetForeignKeyRows(catalogName, schemaName, tableName, columnName, keyMode, pseudoOnly, null);
															}
															else
															{
																flag = (!StringHelper.mK("sys_connection_props", query.vT()) && !StringHelper.mK("sys_connection_properties", query.vT()));
																if (!flag)
																{
																	// Starts from the provider's property metadata and,
																	// for each property the connection's option list
																	// contains, overwrites Value with the connection's
																	// resolved value.
																	ProviderPropertyList properties = ProviderDefaults.BuildPropertyMetadata();
																	Off<string> options = this.connection.GetOptions();
																	for (int index = 0; index < properties.k(); index++)
																	{
																		IEntry property = properties.S(index);
																		string propertyName = StringHelper.EP(property.hA("PropertyName"));
																		// A property is skipped, leaving its Value as built,
																		// when TextUtil.e holds against any of RTK,
																		// OAuthClientId or OAuthClientSecret.
																		flag = (!TextUtil.e(propertyName, "RTK") && !TextUtil.e(propertyName, "OAuthClientId") && !TextUtil.e(propertyName, "OAuthClientSecret"));
																		if (!flag)
																		{
																			continue;
																		}
																		flag = options.Contains(propertyName);
																		if (!flag)
																		{
																			continue;
																		}
																		properties.S(index).sh("Value", this.connection.ResolveConnection(propertyName));
																	}
																	// Options whose lower-cased name starts with
																	// _persist_ become extra session rows, with values
																	// added in the sys_connection_props column order:
																	// name, description, String type, empty Values and
																	// Default, Session category, Required false, then
																	// the resolved value.
																	for (int index = 0; index < options.S(); index++)
																	{
																		string optionName = options.PQ(index).ToLower();
																		flag = !optionName.StartsWith("_persist_");
																		if (!flag)
																		{
																			// Such options are left out when their lower-cased
																			// name contains rtk, oauthclientid or
																			// oauthclientsecret.
																			flag = (!optionName.Contains("rtk") && !optionName.Contains("oauthclientid") && !optionName.Contains("oauthclientsecret"));
																			if (!flag)
																			{
																				continue;
																			}
																			Off<string> sessionProperty = new Off<string>();
																			sessionProperty.Add(optionName);
																			sessionProperty.Add("This is a session property, used to save information about this connection.");
																			sessionProperty.Add("String");
																			sessionProperty.Add("");
																			sessionProperty.Add("");
																			sessionProperty.Add("Session");
																			sessionProperty.Add("false");
																			sessionProperty.Add(this.connection.ResolveConnection(optionName));
																			sessionProperty.Add("True");
																			sessionProperty.Add("True");
																			sessionProperty.Add(optionName);
																			properties.t(sessionProperty.p(), ProviderPropertyList.f);
																		}
																	}
																	// properties.V() runs once, after the stored and
																	// session properties are both in place and before
																	// the rows are taken out.
																	properties.V();
																	rows = properties.M();
																}
																else
																{
																	flag = !StringHelper.mK("sys_sqlinfo", query.vT());
																	if (!flag)
																	{
																		// sys_sqlinfo and sys_options receive the raw
																		// criteria and filter their fixed row lists
																		// themselves.
																		rows = this.GetSqlInfoRows(query.vP(), this.connection);
																	}
																	else
																	{
																		flag = !StringHelper.mK("sys_querystats", query.vT());
																		if (!flag)
																		{
																			// Either the Id or the ConnectionId value may be
																			// null; both are passed on to
																			// StatementCache.FindMatching.
																			string id = this.GetCriteriaValue(query, "Id", parameters);
																			string connectionId = this.GetCriteriaValue(query, "ConnectionId", parameters);
																			rows = this.GetQueryStatsRows(connectionId, id);
																		}
																		else
																		{
																			flag = !StringHelper.mK("sys_syncstatus", query.vT());
																			if (!flag)
																			{
																				// The Query value is optional; GetSyncStatusRows
																				// parses it only when it is not empty.
																				string syncQuery = this.GetCriteriaValue(query, "Query", parameters);
																				rows = this.GetSyncStatusRows(syncQuery);
																			}
																			else
																			{
																				flag = !StringHelper.mK("sys_identity", query.vT());
																				if (!flag)
																				{
																					rows = this.GetIdentityRows();
																				}
																				else
																				{
																					flag = !StringHelper.mK("sys_options", query.vT());
																					if (!flag)
																					{
																						rows = SystemTableMetadata.GetOptionRows(query.vP());
																					}
																					else
																					{
																						flag = !StringHelper.mK("sys_information", query.vT());
																						if (!flag)
																						{
																							rows = this.GetInformationRows();
																						}
																						else
																						{
																							flag = !StringHelper.mK("sys_tabletypes", query.vT());
																							if (!flag)
																							{
																								rows = this.GetTableTypeRows();
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// A null rows (skipped dispatch or unmatched name) becomes an empty list, so the
			// result set always gets a row list.
			CachedResultSet resultSet = new CachedResultSet((rows == null) ? new Off<IEntry>() : rows, query, this.connection, null);
			result = resultSet;
			return result;
		}

		/// <summary>
		/// Each catalog becomes one row with CatalogName plus one cell per mapping, read from the
		/// catalog by the mapping's InputName. Any failure from GetCatalogs is rethrown as a
		/// ConnectionException wrapping the original; a null array from it gives an empty list.
		/// </summary>
		private Off<IEntry> GetCatalogRows(Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			CatalogInfo[] catalogs = null;
			try
			{
				catalogs = this.connection.GetCatalogs();
			}
			catch (System.Exception ex)
			{
				throw new ConnectionException("GetSchemas", StringHelper.Cd(ex), ex);
			}
			Off<IEntry> rows = new Off<IEntry>();
			bool flag = catalogs != null;
			if (flag)
			{
				CatalogInfo[] items = catalogs;
				for (int index = 0; index < items.Length; index++)
				{
					CatalogInfo catalog = items[index];
					IEntry row = ConfigurationFactory.CreateSession();
					row.sh("CatalogName", catalog.k());
					// mappings may be null here when the sys_catalogs layout has not been built in
					// this process, and then only CatalogName is set.
					flag = (mappings != null);
					if (flag)
					{
						// The try/finally disposes the enumerator even if a lookup throws
						// mid-loop; the same pattern recurs in every mapping loop below.
						ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = mappings.d();
						try
						{
							while (enumerator.MoveNext())
							{
								SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
								row.sh(mapping.OutputName, catalog.vh(mapping.InputName));
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
					}
					rows.Add(row);
				}
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Each schema entry becomes a row with CatalogName and SchemaName; fetch failures are
		/// wrapped in a ConnectionException and a null array gives an empty list.
		/// </summary>
		private Off<IEntry> GetSchemaRows(string catalog)
		{
			CatalogItem[] schemas = null;
			try
			{
				schemas = this.connection.GetSchemas(catalog);
			}
			catch (System.Exception ex)
			{
				throw new ConnectionException("GetCatalogs", StringHelper.Cd(ex), ex);
			}
			Off<IEntry> rows = new Off<IEntry>();
			bool flag = schemas != null;
			if (flag)
			{
				CatalogItem[] items = schemas;
				for (int index = 0; index < items.Length; index++)
				{
					CatalogItem schema = items[index];
					IEntry row = ConfigurationFactory.CreateSession();
					row.sh("CatalogName", schema.M());
					row.sh("SchemaName", schema.y());
					rows.Add(row);
				}
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Lists tables for sys_tables. The options read IncludeTableDescriptions and SortTables,
		/// both defaulting to true, and options.J is set to false. Fetch failures are wrapped in a
		/// ConnectionException.
		/// </summary>
		private Off<IEntry> GetTableRows(string catalog, string schema, string table, string[] tableTypes, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			MetadataOptions options = new MetadataOptions();
			options.P = this.connection.GetBoolSetting(SettingKey.IncludeTableDescriptions, true);
			options.J = false;
			options.K = ConfigurationLookup.v.j(SettingKey.SortTables, true);
			MetadataRecordSet records;
			bool flag;
			try
			{
				// When a TableTypes setting exists the fetch goes through connection.k, otherwise
				// through connection.q; both receive the same names, types and options.
				flag = (ConfigurationLookup.v.a(SettingKey.TableTypes, null) != null);
				if (flag)
				{
					records = this.connection.k(catalog, schema, table, tableTypes, options);
				}
				else
				{
					records = this.connection.q(catalog, schema, table, tableTypes, options);
				}
			}
			catch (System.Exception ex)
			{
				throw new ConnectionException("", StringHelper.Cd(ex), ex);
			}
			// Pattern filter: it runs only when schemaPattern is not null and gv(schemaPattern,
			// null) is true, and it applies mode 5 to the SchemaName field of the fetched records.
			// Every row builder below repeats this shape for its own patterns.
			flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				records.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.tablePattern, null) || this.tablePattern == null);
			if (!flag)
			{
				records.n(5, this.tablePattern, "TableName");
			}
			Off<IEntry> rows = new Off<IEntry>();
			// Each record gives five fixed cells, then one cell per table mapping; the cells are
			// named, so their order does not matter here.
			for (int index = 0; index < records.k(); index++)
			{
				IEntry row = ConfigurationFactory.CreateSession();
				MetadataRecord record = records.S(index);
				row.sh("CatalogName", record.W());
				row.sh("SchemaName", record.F());
				row.sh("TableName", record.S());
				row.sh("TableType", record.j());
				row.sh("Description", record.o());
				flag = (mappings != null);
				if (flag)
				{
					ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = mappings.d();
					try
					{
						while (enumerator.MoveNext())
						{
							SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
							row.sh(mapping.OutputName, record.vh(mapping.InputName));
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							enumerator.Dispose();
						}
					}
				}
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Reports per-record results of the connection's last batch operation. No batch gives an
		/// empty list. Id comes from the key column of the batch's table; Operation is INSERTED,
		/// UPDATED, DELETED or UPSERTED from the statement kind, or UNKNOWN. Rows come from the
		/// batch's in-memory results when present, otherwise from the LastResultInfo table.
		/// </summary>
		private Off<IEntry> GetIdentityRows()
		{
			BatchRequest batch = this.connection.GetAttributes();
			Off<IEntry> rows = new Off<IEntry>();
			bool flag = batch != null;
			if (!flag)
			{
				return rows;
			}
			// The key name is the first key column of the batch's table, or an empty string when
			// there is none or the lookup fails.
			string keyName = SystemTableMetadata.FindPrimaryKeyName(batch.o(), this.connection);
			Off<IEntry> results = batch.L();
			string batchId = batch.M();
			ColumnCheck statement = batch.y();
			string operation = "UNKNOWN";
			flag = (statement != null);
			if (flag)
			{
				flag = (statement.F() == ColumnKind.Insert);
				if (flag)
				{
					operation = "INSERTED";
				}
				else
				{
					flag = (statement.F() == ColumnKind.Update);
					if (flag)
					{
						operation = "UPDATED";
					}
					else
					{
						flag = (statement.F() == ColumnKind.Delete);
						if (flag)
						{
							operation = "DELETED";
						}
						else
						{
							flag = (statement.F() == ColumnKind.Upsert);
							if (flag)
							{
								operation = "UPSERTED";
							}
						}
					}
				}
			}
			flag = (results != null);
			if (flag)
			{
				ItemEnumerator<IEntry> enumerator = results.d();
				try
				{
					while (enumerator.MoveNext())
					{
						IEntry entry = enumerator.Current;
						IEntry row = ConfigurationFactory.CreateSession();
						// With a key name, Id is copied from that field of the result entry; with
						// an empty key name the entry's own Id field is used.
						row.sh("Id", entry.hA((StringHelper.Ev(keyName) ? "Id" : keyName)));
						row.sh("Batch", batchId);
						row.sh("Operation", operation);
						// A failed entry gets a Message only when ErrorMessage is not empty:
						// FAILED if there is no status code, otherwise code:message, so status 404
						// with message Not found gives 404:Not found.
						flag = !StringHelper.mg(entry.hA("Success"), false);
						if (flag)
						{
							string errorMessage = entry.hA("ErrorMessage");
							string errorStatusCode = entry.hA("ErrorStatusCode");
							flag = !StringHelper.Ev(errorMessage);
							if (flag)
							{
								string message = StringHelper.Ev(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
								row.sh("Message", message);
							}
						}
						rows.Add(row);
					}
				}
				finally
				{
					flag = (enumerator != null);
					if (flag)
					{
						enumerator.Dispose();
					}
				}
			}
			else
			{
				// No in-memory results: the rows are read from the LastResultInfo table through
				// the connection's query builder instead.
				BulkRowsTable table = this.connection.GetQueryBuilder();
				IResultSet resultSet;
				ColumnSet columns;
				try
				{
					resultSet = table.QueryAllByName("LastResultInfo");
					columns = new ColumnSet(resultSet.GetColumns());
				}
				catch (System.Exception)
				{
					// If that query or its column list throws, the empty list is returned instead
					// of an error.
					return rows;
				}
				try
				{
					int successIndex = columns.JR("Success", null);
					int statusCodeIndex = columns.JR("ErrorStatusCode", null);
					int messageIndex = columns.JR("ErrorMessage", null);
					// Without a key name idIndex stays -1, so rows from this path carry no Id.
					int idIndex = (StringHelper.Ev(keyName) ? -1 : columns.JR(keyName, null));
					while (resultSet.IsClosed())
					{
						IEntry row = ConfigurationFactory.CreateSession();
						flag = (idIndex > -1);
						if (flag)
						{
							row.sh("Id", (string)resultSet.GetValueRange(idIndex, 16));
						}
						row.sh("Batch", batchId);
						row.sh("Operation", operation);
						// The Success value is read as a bool and the message rule matches the
						// in-memory path.
						flag = !((bool)resultSet.GetValueRange(successIndex, 3));
						if (flag)
						{
							string errorMessage = (string)resultSet.GetValueRange(messageIndex, 16);
							string errorStatusCode = (string)resultSet.GetValueRange(statusCodeIndex, 16);
							flag = !StringHelper.Ev(errorMessage);
							if (flag)
							{
								string message = StringHelper.Ev(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
								row.sh("Message", message);
							}
						}
						rows.Add(row);
					}
				}
				finally
				{
					// Close errors are swallowed so they cannot hide rows already built or an
					// exception thrown in the loop.
					try
					{
						resultSet.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Each index entry becomes one row; boolean and numeric fields are turned into text with
		/// string.Concat. Unlike the table builders, a failure from GetIndexSet is not wrapped.
		/// </summary>
		private Off<IEntry> GetIndexRows(string catalog, string schema, string table)
		{
			ColumnInfoList indexes = null;
			indexes = this.connection.GetIndexSet(catalog, schema, table);
			bool flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				indexes.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.tablePattern, null) || this.tablePattern == null);
			if (!flag)
			{
				indexes.n(5, this.tablePattern, "TableName");
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < indexes.k(); index++)
			{
				IndexSchemaRow indexRow = indexes.GetColumnAt(index);
				IEntry row = ConfigurationFactory.CreateSession();
				row.sh("CatalogName", indexRow.x());
				row.sh("SchemaName", indexRow.S());
				row.sh("TableName", indexRow.a());
				row.sh("IndexName", indexRow.V());
				row.sh("ColumnName", indexRow.M());
				row.sh("IsUnique", string.Concat(indexRow.z()));
				row.sh("IsPrimary", string.Concat(indexRow.Qx()));
				row.sh("Type", string.Concat(indexRow.H()));
				row.sh("SortOrder", indexRow.k());
				row.sh("Ordinal_Position", string.Concat(indexRow.QQ()));
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Like GetTableRows but for views. IsUpdateable is computed with the type forced to VIEW,
		/// so it defaults to false unless the record's own IsUpdateable attribute says otherwise.
		/// </summary>
		private Off<IEntry> GetViewRows(string catalog, string schema, string table, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			MetadataRecordSet records = this.connection.GetTableSchemaSetAll(catalog, schema, table);
			bool flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				records.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.tablePattern, null) || this.tablePattern == null);
			if (!flag)
			{
				records.n(5, this.tablePattern, "TableName");
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < records.k(); index++)
			{
				IEntry row = ConfigurationFactory.CreateSession();
				MetadataRecord record = records.S(index);
				row.sh("CatalogName", record.W());
				row.sh("SchemaName", record.F());
				row.sh("TableName", record.S());
				row.sh("TableType", record.j());
				row.sh("Description", record.o());
				row.sh("IsUpdateable", SystemTableMetadata.GetIsUpdateable(record, "VIEW"));
				flag = (mappings != null);
				if (flag)
				{
					ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = mappings.d();
					try
					{
						while (enumerator.MoveNext())
						{
							SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
							row.sh(mapping.OutputName, record.vh(mapping.InputName));
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							enumerator.Dispose();
						}
					}
				}
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Builds positional rows for sys_tablesviews: six fixed values, then one value per table
		/// mapping, then one per view mapping, in the exact order of the layout and of
		/// tablesViewsIndex. Any change to the column order must be made here and in
		/// GetTablesViewsSchema together.
		/// </summary>
		private Off<IEntry> GetTablesViewsRows(string catalog, string schema, string table)
		{
			MetadataRecordSet records = this.connection.V(catalog, schema, table, false);
			bool flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				records.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.tablePattern, null) || this.tablePattern == null);
			if (!flag)
			{
				records.n(5, this.tablePattern, "TableName");
			}
			// Records are reordered with V() only when the SortTables setting is true, which is
			// also its default.
			flag = !this.connection.GetBoolSetting(SettingKey.SortTables, true);
			if (!flag)
			{
				records.V();
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < records.k(); index++)
			{
				NodeList values = new NodeList(SystemTableMetadata.tablesViewsIndex.r());
				MetadataRecord record = records.S(index);
				values.Add(record.W());
				values.Add(record.F());
				values.Add(record.S());
				values.Add(record.j());
				values.Add(record.o());
				// A null type tells GetIsUpdateable to use the record's own type, so views default
				// to false and everything else to true.
				values.Add(SystemTableMetadata.GetIsUpdateable(record, null));
				bool isTable = StringHelper.mK("TABLE", record.j());
				flag = (SystemTableMetadata.customTablesMappings != null);
				if (flag)
				{
					ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customTablesMappings.d();
					try
					{
						while (enumerator.MoveNext())
						{
							SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
							// A table fills its table-mapping slots and gets null in every
							// view-mapping slot, and a view the reverse, so every row has the same
							// width as the layout.
							flag = isTable;
							if (flag)
							{
								values.Add(record.vh(mapping.InputName));
							}
							else
							{
								values.Add(null);
							}
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							enumerator.Dispose();
						}
					}
				}
				flag = (SystemTableMetadata.customViewsMappings != null);
				if (flag)
				{
					ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customViewsMappings.d();
					try
					{
						while (enumerator.MoveNext())
						{
							SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
							flag = isTable;
							if (flag)
							{
								values.Add(null);
							}
							else
							{
								values.Add(record.vh(mapping.InputName));
							}
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							enumerator.Dispose();
						}
					}
				}
				// The values are paired with tablesViewsIndex, so each cell is found through the
				// position recorded for its lower-cased column name.
				IEntry row = new BagAdapter(new ResultRecord("", new CommandArgs(false, SystemTableMetadata.tablesViewsIndex, values, null)), true);
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Lists columns for sys_tablecolumns and sys_viewcolumns. keyMode below 2 reads column
		/// definitions; 2 or more reads the reference set. Fetch errors are logged at level 1 and
		/// leave the set empty, giving an empty result instead of a failure. Rows are then filtered
		/// by the three patterns, pseudo-column rules, key status and exact column name.
		/// </summary>
		private Off<IEntry> GetColumnRows(string catalog, string schema, string table, string column, int keyMode, bool pseudoOnly, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			ColumnSet columns = new ColumnSet();
			bool flag = keyMode < 2;
			if (!flag)
			{
				try
				{
					columns = this.connection.GetReferenceSet(catalog, schema, table);
				}
				catch (System.Exception ex)
				{
					this.connection.LogErrorText(CryptoException.e(ex), 1);
				}
			}
			else
			{
				ColumnOptions options = new ColumnOptions();
				options.P = true;
				options.J = false;
				options.K = true;
				// options.A is set only when the ShowAPICallColumn option is on.
				flag = this.connection.HasOption("ShowAPICallColumn", false);
				if (flag)
				{
					options.A = true;
				}
				try
				{
					ColumnDefinition[] definitions = this.connection.GetColumnSchemaRows(catalog, schema, table, options);
					columns = new ColumnSet(definitions);
				}
				catch (System.Exception ex)
				{
					this.connection.LogErrorText(CryptoException.e(ex), 1);
				}
			}
			flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				columns.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.tablePattern, null) || this.tablePattern == null);
			if (!flag)
			{
				columns.n(5, this.tablePattern, "TableName");
			}
			flag = (!StringHelper.gv(this.columnPattern, null) || this.columnPattern == null);
			if (!flag)
			{
				columns.n(5, this.columnPattern, "ColumnName");
			}
			string pseudoColumnsSetting = this.connection.ResolveConnection("PseudoColumns");
			// Pseudo columns listed for this table in the PseudoColumns connection setting, used
			// by the filter below.
			Off<yrP> pseudoColumns = SchemaUtil.W(pseudoColumnsSetting, table);
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < columns.k(); index++)
			{
				IEntry row = ConfigurationFactory.CreateSession();
				ColumnDefinition definition = columns.W(index);
				bool isPseudoColumn = StringHelper.mg(definition.vh("IsPseudoColumn"), false);
				// With pseudoOnly only pseudo columns are kept; otherwise ordinary columns are
				// kept and a pseudo column only when SchemaUtil.d accepts its name against the
				// list from the PseudoColumns setting.
				flag = !pseudoOnly;
				if (!flag)
				{
					flag = isPseudoColumn;
					if (!flag)
					{
						continue;
					}
				}
				else
				{
					flag = (!isPseudoColumn || SchemaUtil.d(pseudoColumns, definition.H()));
					if (!flag)
					{
						continue;
					}
				}
				// For keyMode 3, rows for which Wd fails on the reference set are dropped.
				flag = (keyMode == 3);
				if (flag)
				{
					flag = ((ReferenceSet)(object)columns).Wd(index);
					if (!flag)
					{
						continue;
					}
				}
				// A plain ColumnName value keeps only the column whose name matches it; null keeps
				// all.
				flag = (column != null);
				if (flag)
				{
					flag = StringHelper.mK(column, columns.H(index));
					if (!flag)
					{
						continue;
					}
				}
				row.sh("CatalogName", definition.o());
				row.sh("SchemaName", definition.a());
				row.sh("TableName", definition.d());
				row.sh("ColumnName", definition.H());
				int dataType = definition.G();
				row.sh("DataType", string.Concat(dataType));
				string dataTypeName = DataTableBuilder.i(definition, this.connection.GetDataTypeMapper());
				row.sh("DataTypeName", dataTypeName);
				// Length, NumericScale and NumericPrecision are set only when above -1, so -1
				// leaves the cell empty.
				flag = definition.y() > -1;
				if (flag)
				{
					row.sh("Length", string.Concat(definition.y()));
				}
				flag = definition.W() > -1;
				if (flag)
				{
					row.sh("NumericScale", string.Concat(definition.W()));
				}
				row.sh("IsNullable", string.Concat(definition.M()));
				row.sh("Description", definition.ca());
				row.sh("Ordinal", string.Concat(definition.e()));
				row.sh("IsAutoIncrement", string.Concat(definition.co()));
				row.sh("IsGeneratedColumn", string.Concat(definition.F()));
				row.sh("IsOwnedByDb", string.Concat(definition.k()));
				row.sh("IsReadOnly", string.Concat(definition.q()));
				row.sh("IsKey", string.Concat(definition.ce()));
				// PrimaryKeyName is copied only for key columns.
				flag = definition.ce();
				if (flag)
				{
					row.sh("PrimaryKeyName", definition.vh("PrimaryKeyName"));
				}
				bool isArray = StringHelper.mg(definition.vh("IsArray"), false);
				row.sh("IsArray", isArray ? "true" : "false");
				row.sh("IsPseudoColumn", isPseudoColumn ? "true" : "false");
				flag = definition.S() > -1;
				if (flag)
				{
					row.sh("NumericPrecision", string.Concat(definition.S()));
				}
				flag = (mappings != null);
				if (flag)
				{
					ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = mappings.d();
					try
					{
						while (enumerator.MoveNext())
						{
							SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
							row.sh(mapping.OutputName, definition.vh(mapping.InputName));
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							enumerator.Dispose();
						}
					}
				}
				// For keyMode 3, IsKey is forced to true and IsForeignKey to false after the other
				// cells, overriding the IsKey value written earlier.
				row.sh("IsHidden", string.Concat(definition.L()));
				flag = (keyMode == 3);
				if (flag)
				{
					row.sh("IsKey", "true");
					row.sh("IsForeignKey", "false");
				}
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Mode 4 returns foreign keys only, mode 3 primary keys only, and any other mode
		/// primary-key rows followed by foreign-key rows. Foreign keys here are always fetched as
		/// imports (mode 5).
		/// </summary>
		private Off<IEntry> GetKeyColumnRows(string catalog, string schema, string table, string column, int keyMode, bool pseudoOnly, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			bool flag = keyMode == 4;
			Off<IEntry> result;
			if (!flag)
			{
				bool primaryOnly = keyMode == 3;
				if (!primaryOnly)
				{
					Off<IEntry> rows = this.GetPrimaryKeyRows(catalog, schema, table);
					rows.t(this.GetForeignKeyRows(catalog, schema, table, column, 5, pseudoOnly, mappings));
					result = rows;
				}
				else
				{
					result = this.GetPrimaryKeyRows(catalog, schema, table);
				}
			}
			else
			{
				result = this.GetForeignKeyRows(catalog, schema, table, column, 5, pseudoOnly, mappings);
			}
			return result;
		}

		/// <summary>
		/// Keeps the reference-set columns whose ce() flag holds (the same flag GetColumnRows
		/// writes as IsKey) and turns them into key rows. Failures from GetReferenceSet are not
		/// caught here.
		/// </summary>
		private Off<IEntry> GetPrimaryKeyRows(string catalog, string schema, string table)
		{
			ColumnSet columns = this.connection.GetReferenceSet(catalog, schema, table);
			ColumnSet keyColumns = new ColumnSet();
			ColumnDefinition[] definitions = columns.o();
			for (int index = 0; index < definitions.Length; index++)
			{
				ColumnDefinition definition = definitions[index];
				bool flag = definition.ce();
				if (!flag)
				{
					continue;
				}
				keyColumns.y(definition);
			}
			Off<IEntry> result = SystemTableMetadata.CreateKeyRows(keyColumns.o());
			return result;
		}

		/// <summary>
		/// Mode 6 fetches kind 2 and labels rows FOREIGNKEY_TYPE_EXPORT; any other mode fetches
		/// kind 1 and labels them FOREIGNKEY_TYPE_IMPORT. A failed fetch is logged at level 1 and
		/// the empty array yields no rows.
		/// </summary>
		private Off<IEntry> GetForeignKeyRows(string catalog, string schema, string table, string column, int keyMode, bool pseudoOnly, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			ForeignKeyRow[] foreignKeys = new ForeignKeyRow[0];
			bool flag = keyMode == 6;
			Off<IEntry> result;
			if (!flag)
			{
				try
				{
					foreignKeys = this.connection.GetForeignKeyRows(catalog, schema, table, 1);
				}
				catch (System.Exception ex)
				{
					this.connection.LogErrorText(CryptoException.e(ex), 1);
				}
				result = this.CreateForeignKeyRows(foreignKeys, "FOREIGNKEY_TYPE_IMPORT");
			}
			else
			{
				try
				{
					foreignKeys = this.connection.GetForeignKeyRows(catalog, schema, table, 2);
				}
				catch (System.Exception ex)
				{
					this.connection.LogErrorText(CryptoException.e(ex), 1);
				}
				result = this.CreateForeignKeyRows(foreignKeys, "FOREIGNKEY_TYPE_EXPORT");
			}
			return result;
		}

		/// <summary>
		/// Fetches procedures, then filters by schemaPattern, procedurePattern and a non-empty
		/// ProcedureType value, each with mode 5, before building one row per procedure.
		/// </summary>
		private Off<IEntry> GetProcedureRows(string catalog, string schema, string procedure, string procedureType)
		{
			ProcedureCollection procedures = this.connection.GetProcedureSetInternal(catalog, schema, procedure, false);
			bool flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				procedures.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.procedurePattern, null) || this.procedurePattern == null);
			if (!flag)
			{
				procedures.n(5, this.procedurePattern, "ProcedureName");
			}
			flag = StringHelper.Ev(procedureType);
			if (!flag)
			{
				procedures.n(5, procedureType, "ProcedureType");
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < procedures.k(); index++)
			{
				IEntry row = ConfigurationFactory.CreateSession();
				ProcedureInfo info = procedures.GetAt(index);
				row.sh("CatalogName", info.e());
				row.sh("SchemaName", info.t());
				row.sh("ProcedureName", info.U());
				row.sh("Description", info.j());
				row.sh("ProcedureType", info.a());
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Parameter names can be narrowed twice: once by columnPattern from the pattern step and
		/// again by the plain parameter name when it is not empty.
		/// </summary>
		private Off<IEntry> GetProcedureParameterRows(string catalog, string schema, string procedure, string parameterName)
		{
			ParameterCollection procedureParameters = this.connection.GetProcedureParameterSetAlt(catalog, schema, procedure);
			bool flag = !StringHelper.gv(this.schemaPattern, null) || this.schemaPattern == null;
			if (!flag)
			{
				procedureParameters.n(5, this.schemaPattern, "SchemaName");
			}
			flag = (!StringHelper.gv(this.procedurePattern, null) || this.procedurePattern == null);
			if (!flag)
			{
				procedureParameters.n(5, this.procedurePattern, "ProcedureName");
			}
			flag = (!StringHelper.gv(this.columnPattern, null) || this.columnPattern == null);
			if (!flag)
			{
				procedureParameters.n(5, this.columnPattern, "ColumnName");
			}
			flag = StringHelper.Ev(parameterName);
			if (!flag)
			{
				procedureParameters.n(5, parameterName, "ColumnName");
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < procedureParameters.k(); index++)
			{
				IEntry row = ConfigurationFactory.CreateSession();
				ProcedureParameterInfo info = procedureParameters.GetParameter(index);
				row.sh("CatalogName", info.a());
				row.sh("SchemaName", info.p());
				row.sh("ProcedureName", info.C());
				row.sh("ColumnName", info.V());
				row.sh("Direction", string.Concat(info.q()));
				row.sh("DataType", string.Concat(info.d()));
				row.sh("DataTypeName", info.y());
				row.sh("NumericPrecision", string.Concat(info.U()));
				row.sh("Length", string.Concat(info.k()));
				// The key NumbericScale is spelled exactly like the layout column in
				// GetProcedureParametersSchema, so the two must be changed together.
				row.sh("NumbericScale", string.Concat(info.x()));
				row.sh("IsNullable", string.Concat(info.n()));
				row.sh("IsRequired", string.Concat(info.i()));
				bool isArray = StringHelper.mg(info.vh("IsArray"), false);
				row.sh("IsArray", isArray ? "true" : "false");
				row.sh("Description", info.wS());
				row.sh("Ordinal", string.Concat(info.S()));
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// One row per statement-cache entry returned by StatementCache.FindMatching for the given
		/// connection id and id.
		/// </summary>
		private Off<IEntry> GetQueryStatsRows(string connectionId, string id)
		{
			Off<IEntry> rows = new Off<IEntry>();
			CacheEntry[] entries = StatementCache.FindMatching(connectionId, id);
			CacheEntry[] items = entries;
			for (int index = 0; index < items.Length; index++)
			{
				CacheEntry entry = items[index];
				rows.Add(SystemTableMetadata.CreateQueryStatsRow(entry));
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Reads sync status rows through a cursor over SyncStatusTable. The query text is parsed
		/// only when non-empty; otherwise LoadRows gets null.
		/// </summary>
		private Off<IEntry> GetSyncStatusRows(string query)
		{
			Off<IEntry> rows = new Off<IEntry>();
			yzD parsedQuery = null;
			bool flag = StringHelper.Ev(query);
			if (!flag)
			{
				parsedQuery = ColumnCheck.n(query).rH();
			}
			SyncStatusTable status = SyncStatusTable.Create(this.connection, this.connection.CreateSchemaSettings());
			status.LoadRows(parsedQuery);
			while (status.MoveNext())
			{
				IEntry row = ConfigurationFactory.CreateSession();
				row.sh("ReplicateId", status.CurrentReplicateId());
				row.sh("Query", status.CurrentQuery());
				row.sh("Source", status.CurrentSource());
				row.sh("Destination", status.CurrentDestination());
				row.sh("Other", status.CurrentOther());
				// LastModTime, LastRunTime, Info and Status are set only when present, so absent
				// values leave the cell empty rather than holding a placeholder.
				flag = (status.CurrentLastModTime() != null);
				if (flag)
				{
					row.sh("LastModTime", status.CurrentLastModTime().NA("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				flag = (status.CurrentLastRunTime() != null);
				if (flag)
				{
					row.sh("LastRunTime", status.CurrentLastRunTime().NA("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				row.sh("AffectedRows", string.Concat(status.CurrentAffectedRows()));
				flag = (status.CurrentInfo() != null);
				if (flag)
				{
					row.sh("Info", status.CurrentInfo());
				}
				flag = (status.CurrentStatus() != null);
				if (flag)
				{
					row.sh("Status", status.CurrentStatus());
				}
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// IsRunning comes from the entry's isLocked flag and AffectedRows from its hits count;
		/// StartTime is null when the entry has no Descriptor.
		/// </summary>
		private static IEntry CreateQueryStatsRow(CacheEntry entry)
		{
			IEntry row = ConfigurationFactory.CreateSession();
			row.sh("Id", entry.Key);
			row.sh("ConnectionId", entry.Name);
			row.sh("Sql", entry.Signature);
			row.sh("IsRunning", entry.isLocked ? "true" : "false");
			row.sh("StartTime", (entry.Descriptor == null) ? null : entry.Descriptor.NA("yyyy-MM-dd HH:mm:ss"));
			row.sh("AffectedRows", string.Concat(entry.hits));
			IEntry result = row;
			return result;
		}

		/// <summary>
		/// Lazy build pattern shared by the layout methods: inside syncRoot, build the list only if
		/// it is still null, numbering columns from ordinal 0 in the order added; outside the lock,
		/// wrap it in a new ColumnSet. Here CatalogName takes ordinal 0 and each catalog mapping
		/// follows as a 255-character string column.
		/// </summary>
		private ColumnSet GetCatalogsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.catalogsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.catalogsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.catalogsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_catalogs", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					// Parsing the catalog mappings inside the lock fills customCatalogsMappings,
					// which GetCatalogRows reads later to add the same extra cells.
					SystemTableMetadata.EnsureCatalogMappings();
					flag = (SystemTableMetadata.customCatalogsMappings != null);
					if (flag)
					{
						ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customCatalogsMappings.d();
						try
						{
							while (enumerator.MoveNext())
							{
								SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
								SystemTableMetadata.catalogsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_catalogs", mapping.OutputName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
					}
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.catalogsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		private ColumnSet GetSchemasSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.schemasColumns != null;
				if (!flag)
				{
					SystemTableMetadata.schemasColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.schemasColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_schemas", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.schemasColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_schemas", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.schemasColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Builds the sys_tablesviews layout and its name index together. Six fixed columns come
		/// first, then combined table-and-view mapping columns. With no mappings ordinal ends at 6
		/// and the index maps catalogname to 0 through isupdateable to 5.
		/// </summary>
		private ColumnSet GetTablesViewsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.tablesViewsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.tablesViewsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.customTablesViewsMappings = SystemTableMetadata.GetTablesViewsMappings();
					flag = (SystemTableMetadata.customTablesViewsMappings != null);
					if (flag)
					{
						ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customTablesViewsMappings.d();
						try
						{
							while (enumerator.MoveNext())
							{
								SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
								SystemTableMetadata.tablesViewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tablesviews", mapping.OutputName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
					}
					// The index is built after all columns are added, so it covers mapping columns
					// too; its entries must match the value order in GetTablesViewsRows.
					SystemTableMetadata.tablesViewsIndex = new ConnectionParams();
					for (int index = 0; index < ordinal; index++)
					{
						SystemTableMetadata.tablesViewsIndex.S(SystemTableMetadata.tablesViewsColumns.PQ(index).H().ToLower(), index);
					}
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.tablesViewsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Five fixed columns then table mappings. EnsureTableMappings runs inside the lock so
		/// customTablesMappings, which GetTableRows reads, is set once.
		/// </summary>
		private ColumnSet GetTablesSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.tablesColumns != null;
				if (!flag)
				{
					SystemTableMetadata.tablesColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
					SystemTableMetadata.EnsureTableMappings();
					flag = (SystemTableMetadata.customTablesMappings != null);
					if (flag)
					{
						ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customTablesMappings.d();
						try
						{
							while (enumerator.MoveNext())
							{
								SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
								SystemTableMetadata.tablesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tables", mapping.OutputName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
					}
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.tablesColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Six fixed columns including IsUpdateable, then view mappings; GetViewRows fills the same
		/// names.
		/// </summary>
		private ColumnSet GetViewsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.viewsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.viewsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.EnsureViewMappings();
					flag = (SystemTableMetadata.customViewsMappings != null);
					if (flag)
					{
						ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customViewsMappings.d();
						try
						{
							while (enumerator.MoveNext())
							{
								SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
								SystemTableMetadata.viewsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_views", mapping.OutputName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
					}
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.viewsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Ten fixed columns whose names match the keys GetInformationRows sets from
		/// ProviderDefaults.
		/// </summary>
		private ColumnSet GetInformationSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.informationColumns != null;
				if (!flag)
				{
					SystemTableMetadata.informationColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "Product", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "Version", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "Datasource", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "NodeId", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "HelpURL", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "License", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "Location", "4096", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "Environment", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "DataSyncVersion", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.informationColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_information", "DataSyncCategory", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.informationColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// There is no null check, so each call replaces the list and the index inside syncRoot.
		/// </summary>
		private ColumnSet GetTableTypesSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				SystemTableMetadata.tableTypesColumns = new Off<ColumnDefinition>();
				ordinal = 0;
				SystemTableMetadata.tableTypesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tabletypes", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				SystemTableMetadata.tableTypesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_tabletypes", "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				SystemTableMetadata.tableTypesIndex = new ConnectionParams();
				for (int index = 0; index < ordinal; index++)
				{
					SystemTableMetadata.tableTypesIndex.S(SystemTableMetadata.tableTypesColumns.PQ(index).H().ToLower(), index);
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.tableTypesColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Mappings are parsed before AddColumnColumns so the mapping columns follow the fixed
		/// ones.
		/// </summary>
		private ColumnSet GetTableColumnsSchema()
		{
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.tableColumnsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.tableColumnsColumns = new Off<ColumnDefinition>();
					SystemTableMetadata.EnsureTableColumnMappings();
					SystemTableMetadata.AddColumnColumns(SystemTableMetadata.tableColumnsColumns, "EvdeFen", "Garoon", "sys_tablecolumns", SystemTableMetadata.customTableColumnsMappings);
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.tableColumnsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		private ColumnSet GetViewColumnsSchema()
		{
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.viewColumnsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.viewColumnsColumns = new Off<ColumnDefinition>();
					SystemTableMetadata.EnsureViewColumnMappings();
					SystemTableMetadata.AddColumnColumns(SystemTableMetadata.viewColumnsColumns, "EvdeFen", "Garoon", "sys_viewcolumns", SystemTableMetadata.customViewColumnsMappings);
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.viewColumnsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Appends the common column-table layout: 18 fixed columns, then IsPseudoColumn at ordinal
		/// 18, then one 255-character string column per mapping starting at ordinal 19.
		/// </summary>
		private static void AddColumnColumns(Off<ColumnDefinition> columns, string catalog, string schema, string table, Off<SystemTableMetadata.ColumnMapping> mappings)
		{
			int ordinal = 0;
			columns.Add(SchemaUtil.P(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
			// IsPseudoColumn is built through the longer SchemaUtil.P overload with the attribute
			// IsPseudoColumn set to true, the same attribute GetColumnRows reads from each
			// definition to classify columns.
			ConnectionParams pseudoAttributes = new ConnectionParams();
			pseudoAttributes.S("IsPseudoColumn", "true");
			columns.Add(SchemaUtil.P(catalog, schema, table, "IsPseudoColumn", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false, false, null, pseudoAttributes));
			bool flag = mappings != null;
			if (flag)
			{
				ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = mappings.d();
				try
				{
					while (enumerator.MoveNext())
					{
						SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
						columns.Add(SchemaUtil.P(catalog, schema, table, mapping.OutputName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					}
				}
				finally
				{
					flag = (enumerator != null);
					if (flag)
					{
						enumerator.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Four string columns matching the cells GetIdentityRows writes.
		/// </summary>
		private ColumnSet GetIdentitySchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.identityColumns != null;
				if (!flag)
				{
					SystemTableMetadata.identityColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.identityColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_identity", "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.identityColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_identity", "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.identityColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_identity", "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.identityColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_identity", "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.identityColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Ten columns; Type and Ordinal_Position are declared short though GetIndexRows writes
		/// them as text.
		/// </summary>
		private ColumnSet GetIndexesSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.indexesColumns != null;
				if (!flag)
				{
					SystemTableMetadata.indexesColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.indexesColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_indexes", "Ordinal_Position", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.indexesColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		private ColumnSet GetProceduresSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.proceduresColumns != null;
				if (!flag)
				{
					SystemTableMetadata.proceduresColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.proceduresColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedures", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.proceduresColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedures", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.proceduresColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedures", "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.proceduresColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedures", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.proceduresColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedures", "ProcedureType", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.proceduresColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Fifteen columns in the order GetProcedureParameterRows writes them.
		/// </summary>
		private ColumnSet GetProcedureParametersSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.procedureParametersColumns != null;
				if (!flag)
				{
					SystemTableMetadata.procedureParametersColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "IsRequired", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.procedureParametersColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_procedureparameters", "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.procedureParametersColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Twelve key columns, shared in name with the cells CreateKeyRows and CreateForeignKeyRows
		/// write.
		/// </summary>
		private ColumnSet GetKeyColumnsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.keyColumnsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.keyColumnsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.keyColumnsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_keycolumns", "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.keyColumnsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Same twelve columns as sys_keycolumns plus ForeignKeyType, which CreateForeignKeyRows
		/// fills with the import or export label.
		/// </summary>
		private ColumnSet GetForeignKeysSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.foreignKeysColumns != null;
				if (!flag)
				{
					SystemTableMetadata.foreignKeysColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.foreignKeysColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_foreignkeys", "ForeignKeyType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.foreignKeysColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Ten columns, in the order the session-property rows in ExecuteMetadataQuery add their
		/// values.
		/// </summary>
		private ColumnSet GetConnectionPropsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.connectionPropsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.connectionPropsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.connectionPropsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_connection_props", "IsSensitive", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.connectionPropsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Upper-case NAME and VALUE, matching the keys CreateSqlInfoRow sets.
		/// </summary>
		private ColumnSet GetSqlInfoSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.sqlInfoColumns != null;
				if (!flag)
				{
					SystemTableMetadata.sqlInfoColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.sqlInfoColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_sqlinfo", "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.sqlInfoColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_sqlinfo", "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.sqlInfoColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Five columns for statement-cache rows.
		/// </summary>
		private ColumnSet GetQueryStatsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.queryStatsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.queryStatsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.queryStatsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_querystats", "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
					SystemTableMetadata.queryStatsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_querystats", "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.queryStatsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_querystats", "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.queryStatsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_querystats", "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
					SystemTableMetadata.queryStatsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_querystats", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.queryStatsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		private ColumnSet GetSyncStatusSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.syncStatusColumns != null;
				if (!flag)
				{
					SystemTableMetadata.syncStatusColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "ReplicateId", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Source", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Destination", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Query", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "LastModTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "LastRunTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Status", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Info", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
					SystemTableMetadata.syncStatusColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_syncstatus", "Other", "4000", ordinal++, "string", true, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.syncStatusColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Two columns matching the keys CreateOptionRow sets.
		/// </summary>
		private ColumnSet GetOptionsSchema()
		{
			int ordinal;
			lock (SystemTableMetadata.syncRoot)
			{
				bool flag = SystemTableMetadata.optionsColumns != null;
				if (!flag)
				{
					SystemTableMetadata.optionsColumns = new Off<ColumnDefinition>();
					ordinal = 0;
					SystemTableMetadata.optionsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_options", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
					SystemTableMetadata.optionsColumns.Add(SchemaUtil.P("EvdeFen", "Garoon", "sys_options", "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			ColumnSet result = new ColumnSet(SystemTableMetadata.optionsColumns.a(typeof(ColumnDefinition)));
			return result;
		}

		/// <summary>
		/// Returns the name of the first column whose ce() flag holds in the table's layout. An
		/// empty string comes back when the table is null, no column qualifies, or the lookup
		/// throws, since any exception is swallowed.
		/// </summary>
		public static string FindPrimaryKeyName(IQueryClause table, IConnectionContext context)
		{
			string keyName = "";
			try
			{
				bool flag = table != null;
				if (flag)
				{
					ColumnDefinition[] columns = context.GetLayouts(table.t(), table.L(), table.a());
					ColumnDefinition[] items = columns;
					for (int index = 0; index < items.Length; index++)
					{
						ColumnDefinition column = items[index];
						flag = column.ce();
						if (flag)
						{
							keyName = column.H();
							break;
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
			string result = keyName;
			return result;
		}

		/// <summary>
		/// Reads a string-array setting into mappings; each entry gives outputName from the first
		/// parser.C() token and inputName from the token after parser.p("="), and parser.t() must
		/// hold afterwards. Entries with an empty name on either side are skipped. An absent
		/// setting gives an empty list rather than null.
		/// </summary>
		private static Off<SystemTableMetadata.ColumnMapping> ParseMappings(SettingKey key)
		{
			bool flag = ConfigurationLookup.v.G(key) == null;
			Off<SystemTableMetadata.ColumnMapping> result;
			if (!flag)
			{
				Off<SystemTableMetadata.ColumnMapping> mappings = new Off<SystemTableMetadata.ColumnMapping>();
				string[] entries = ConfigurationLookup.v.G(key);
				for (int index = 0; index < entries.Length; index++)
				{
					string entry = entries[index];
					ReferenceParser parser = new ReferenceParser(entry);
					try
					{
						string outputName = parser.C().h;
						parser.p("=");
						string inputName = parser.C().h;
						flag = !parser.t();
						if (flag)
						{
							// This exception is thrown inside the try, so the catch below wraps it
							// once more in an outer ConnectionException.
							throw new ConnectionException("ParseReference", ErrorFactory.y("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
						}
						flag = (StringHelper.Ev(outputName) || StringHelper.Ev(inputName));
						if (!flag)
						{
							mappings.Add(new SystemTableMetadata.ColumnMapping(outputName, inputName));
						}
					}
					catch (System.Exception ex)
					{
						throw new ConnectionException("", StringHelper.Cd(ex), ex);
					}
				}
				result = mappings;
			}
			else
			{
				result = new Off<SystemTableMetadata.ColumnMapping>();
			}
			return result;
		}

		/// <summary>
		/// One row per foreign key with IsKey false, IsForeignKey true and the given type label. A
		/// null referenced catalog falls back to the connection name and a null referenced schema
		/// to the database name.
		/// </summary>
		private Off<IEntry> CreateForeignKeyRows(ForeignKeyRow[] foreignKeys, string foreignKeyType)
		{
			Off<IEntry> rows = new Off<IEntry>();
			ForeignKeyRow[] items = foreignKeys;
			for (int index = 0; index < items.Length; index++)
			{
				ForeignKeyRow foreignKey = items[index];
				IEntry row = ConfigurationFactory.CreateSession();
				row.sh("CatalogName", foreignKey.i());
				row.sh("SchemaName", foreignKey.y());
				row.sh("TableName", foreignKey.U());
				row.sh("ColumnName", foreignKey.o());
				row.sh("IsKey", "false");
				row.sh("IsForeignKey", "true");
				row.sh("PrimaryKeyName", foreignKey.B());
				row.sh("ForeignKeyName", foreignKey.G());
				string referencedCatalog = foreignKey.W();
				row.sh("ReferencedCatalogName", (referencedCatalog != null) ? referencedCatalog : this.connection.GetConnectionName());
				string referencedSchema = foreignKey.e();
				row.sh("ReferencedSchemaName", (referencedSchema != null) ? referencedSchema : this.connection.GetDatabaseName());
				row.sh("ReferencedTableName", foreignKey.d());
				row.sh("ReferencedColumnName", foreignKey.S());
				row.sh("ForeignKeyType", foreignKeyType);
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// One row per key column with IsKey true and IsForeignKey false; PrimaryKeyName is set
		/// only when the column's attribute is not empty.
		/// </summary>
		private static Off<IEntry> CreateKeyRows(ColumnDefinition[] columns)
		{
			Off<IEntry> rows = new Off<IEntry>();
			ColumnDefinition[] items = columns;
			for (int index = 0; index < items.Length; index++)
			{
				ColumnDefinition column = items[index];
				IEntry row = ConfigurationFactory.CreateSession();
				row.sh("CatalogName", column.o());
				row.sh("SchemaName", column.a());
				row.sh("TableName", column.d());
				row.sh("ColumnName", column.H());
				row.sh("IsKey", "true");
				row.sh("IsForeignKey", "false");
				string primaryKeyName = column.vh("PrimaryKeyName");
				bool flag = !StringHelper.Ev(primaryKeyName);
				if (flag)
				{
					row.sh("PrimaryKeyName", primaryKeyName);
				}
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Keeps rows whose cell in the named column satisfies the comparison. LIKE uses yOy.p
		/// against StringHelper.Ei of the value, = uses TextUtil.e, and any other comparison keeps
		/// nothing. Rows with a null cell are always dropped.
		/// </summary>
		private static Off<IEntry> FilterRows(string column, string comparison, string value, Off<IEntry> rows)
		{
			Off<IEntry> filtered = new Off<IEntry>();
			ItemEnumerator<IEntry> enumerator = rows.d();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					IEntry row = enumerator.Current;
					string cellValue = row.hA(column);
					flag = (cellValue != null);
					if (flag)
					{
						bool matches = false;
						flag = TextUtil.e(comparison, "LIKE");
						if (!flag)
						{
							flag = comparison.Equals("=");
							if (flag)
							{
								matches = TextUtil.e(cellValue, value);
							}
						}
						else
						{
							matches = yOy.p(cellValue, StringHelper.Ei(value));
						}
						flag = matches;
						if (flag)
						{
							filtered.Add(row);
						}
					}
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					enumerator.Dispose();
				}
			}
			Off<IEntry> result = filtered;
			return result;
		}

		/// <summary>
		/// Builds every sys_sqlinfo row, then filters only when the criteria are a single ISpanTerm
		/// with a ColumnExpr side, a comparison and a value; any other criteria return all rows.
		/// For example a term on NAME with = and COUNT keeps just the COUNT row.
		/// </summary>
		private Off<IEntry> GetSqlInfoRows(OrderSpec criteria, ConnectionBase context)
		{
			Off<IEntry> rows = this.BuildSqlInfo(context);
			bool flag = !(criteria is ISpanTerm);
			Off<IEntry> result;
			if (!flag)
			{
				ISpanTerm term = (ISpanTerm)criteria;
				flag = (term.G() is ColumnExpr && term.i() != null && term.H() != null);
				if (!flag)
				{
					result = rows;
					return result;
				}
				try
				{
					// The term supplies the column name, comparison and value text in the order
					// FilterRows takes them; any failure is rethrown as a ConnectionException.
					Off<IEntry> filtered = SystemTableMetadata.FilterRows(term.j(), term.i(), term.H().vR().S(null), rows);
					result = filtered;
					return result;
				}
				catch (System.Exception ex)
				{
					throw new ConnectionException("", CryptoException.e(ex), ex);
				}
			}
			result = rows;
			return result;
		}

		/// <summary>
		/// Same filtering rule as GetSqlInfoRows, applied to the rows from BuildOptions.
		/// </summary>
		private static Off<IEntry> GetOptionRows(OrderSpec criteria)
		{
			Off<IEntry> rows = SystemTableMetadata.BuildOptions();
			bool flag = !(criteria is ISpanTerm);
			Off<IEntry> result;
			if (!flag)
			{
				ISpanTerm term = (ISpanTerm)criteria;
				flag = (term.G() is ColumnExpr && term.i() != null && term.H() != null);
				if (!flag)
				{
					result = rows;
					return result;
				}
				try
				{
					Off<IEntry> filtered = SystemTableMetadata.FilterRows(term.j(), term.i(), term.H().vR().S(null), rows);
					result = filtered;
					return result;
				}
				catch (System.Exception ex)
				{
					throw new ConnectionException("", CryptoException.e(ex), ex);
				}
			}
			result = rows;
			return result;
		}

		/// <summary>
		/// Always a single row, one cell per sys_information column, each read from
		/// ProviderDefaults under the same name.
		/// </summary>
		private Off<IEntry> GetInformationRows()
		{
			Off<IEntry> rows = new Off<IEntry>();
			IEntry row = ConfigurationFactory.CreateSession();
			row.sh("Product", ProviderDefaults.GetPropertyValue("Product"));
			row.sh("Version", ProviderDefaults.GetPropertyValue("Version"));
			row.sh("Datasource", ProviderDefaults.GetPropertyValue("Datasource"));
			row.sh("NodeId", ProviderDefaults.GetPropertyValue("NodeId"));
			row.sh("HelpURL", ProviderDefaults.GetPropertyValue("HelpURL"));
			row.sh("License", ProviderDefaults.GetPropertyValue("License"));
			row.sh("Location", ProviderDefaults.GetPropertyValue("Location"));
			row.sh("Environment", ProviderDefaults.GetPropertyValue("Environment"));
			row.sh("DataSyncVersion", ProviderDefaults.GetPropertyValue("DataSyncVersion"));
			row.sh("DataSyncCategory", ProviderDefaults.GetPropertyValue("DataSyncCategory"));
			rows.Add(row);
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Table type names come from the TableTypes setting when present, otherwise TABLE and
		/// VIEW. Each table name becomes a positional row typed TABLE and each view name a row
		/// typed VIEW, so the default gives two rows, TABLE/TABLE and VIEW/VIEW. tableTypesIndex
		/// must have been built by GetTableTypesSchema.
		/// </summary>
		private Off<IEntry> GetTableTypeRows()
		{
			IColumnNames tableTypes = (IColumnNames)this.connection.GetSetting(SettingKey.TableTypes);
			string[] tableNames;
			string[] viewNames;
			bool flag = tableTypes != null;
			if (flag)
			{
				tableNames = tableTypes.GetNamesA();
				viewNames = tableTypes.GetNamesB();
			}
			else
			{
				string[] defaults = new string[]
				{
					"TABLE"
				};
				tableNames = defaults;
				defaults = new string[]
				{
					"VIEW"
				};
				viewNames = defaults;
			}
			Off<IEntry> rows = new Off<IEntry>();
			for (int index = 0; index < tableNames.Length; index++)
			{
				NodeList values = new NodeList(SystemTableMetadata.tableTypesIndex.r());
				values.Add(tableNames[index]);
				values.Add("TABLE");
				IEntry row = new BagAdapter(new ResultRecord("", new CommandArgs(false, SystemTableMetadata.tableTypesIndex, values, null)), true);
				rows.Add(row);
			}
			for (int index = 0; index < viewNames.Length; index++)
			{
				NodeList values = new NodeList(SystemTableMetadata.tableTypesIndex.r());
				values.Add(viewNames[index]);
				values.Add("VIEW");
				IEntry row = new BagAdapter(new ResultRecord("", new CommandArgs(false, SystemTableMetadata.tableTypesIndex, values, null)), true);
				rows.Add(row);
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Builds the fixed list of sys_sqlinfo name/value rows from capability flags and
		/// connection settings, in a fixed order. Capability flags are read through HasCapability;
		/// settings fall back to the defaults given at each call.
		/// </summary>
		private Off<IEntry> BuildSqlInfo(ConnectionBase context)
		{
			Off<IEntry> rows = new Off<IEntry>();
			string aggregates = "";
			// AGGREGATE_FUNCTIONS is an empty string, not NO, when the aggs capability is off.
			bool supported = this.HasCapability("aggs");
			if (supported)
			{
				aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("AGGREGATE_FUNCTIONS", aggregates));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("COUNT", this.HasCapability("count") ? "YES" : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", this.connection.GetStringSetting(SettingKey.IdentifierQuoteOpenChar, "[")));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", this.connection.GetStringSetting(SettingKey.IdentifierQuoteCloseChar, "]")));
			TextBuilder operators = new TextBuilder();
			// Operators are joined with a comma and a space; the check runs before the second
			// GetSupportedOperators call, so the array is fetched twice.
			bool flag = SystemTableMetadata.GetSupportedOperators() != null;
			if (flag)
			{
				string[] items = SystemTableMetadata.GetSupportedOperators();
				for (int index = 0; index < items.Length; index++)
				{
					string item = items[index];
					flag = (operators.p() > 0);
					if (flag)
					{
						operators.Ys(", ");
					}
					operators.Ys(item);
				}
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
			// GROUP_BY trace: groupby on, groupbynorelation off and groupbycollate on give
			// EQUALS_SELECT, SQL_GB_COLLATE; groupby off gives NO.
			string groupBy = "NO";
			bool groupBySupported = this.HasCapability("groupby");
			if (groupBySupported)
			{
				groupBy = "";
				groupBySupported = this.HasCapability("groupbynorelation");
				if (groupBySupported)
				{
					groupBy = "NO_RELATION";
				}
				else
				{
					groupBy = "EQUALS_SELECT";
				}
				groupBySupported = this.HasCapability("groupbycollate");
				if (groupBySupported)
				{
					groupBy += ", SQL_GB_COLLATE";
				}
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("GROUP_BY", groupBy));
			string joinCapabilities = "";
			// The joins capability wins over joinsfull; OJ_CAPABILITIES is NO only when both are
			// off.
			supported = this.HasCapability("joins");
			if (supported)
			{
				joinCapabilities = "LEFT, RIGHT, FULL, INNER";
			}
			else
			{
				bool fullJoins = this.HasCapability("joinsfull");
				if (fullJoins)
				{
					joinCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
				}
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("OJ_CAPABILITIES", (this.HasCapability("joins") || this.HasCapability("joinsfull")) ? joinCapabilities : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("OUTER_JOINS", (this.HasCapability("joins") || this.HasCapability("joinsfull")) ? "YES" : "NO"));
			string subqueries = "";
			// Same precedence for subqueries: subqueries over subqueriesfull, and NO only when
			// both are off.
			supported = this.HasCapability("subqueries");
			if (supported)
			{
				subqueries = "COMPARISON, EXISTS, IN";
			}
			else
			{
				bool fullSubqueries = this.HasCapability("subqueriesfull");
				if (fullSubqueries)
				{
					subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
				}
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUBQUERIES", (this.HasCapability("subqueries") || this.HasCapability("subqueriesfull")) ? subqueries : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("STRING_FUNCTIONS", SystemTableMetadata.FormatStringFunctions(this.connection.q(SettingKey.StringFunctions))));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("NUMERIC_FUNCTIONS", SystemTableMetadata.FormatNumericFunctions(this.connection.q(SettingKey.NumericFunctions))));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("TIMEDATE_FUNCTIONS", SystemTableMetadata.FormatTimeDateFunctions(this.connection.q(SettingKey.TimeDateFunctions))));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("REPLICATION_SKIP_TABLES", this.connection.GetStringSetting(SettingKey.ReplicationSkipTables, null)));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("REPLICATION_TIMECHECK_COLUMNS", this.connection.GetStringSetting(SettingKey.ReplicationTimecheckColumns, null)));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("IDENTIFIER_PATTERN", this.connection.GetStringSetting(SettingKey.IdentifierPattern, null)));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORT_TRANSACTION", this.connection.GetBoolSetting(SettingKey.SupportTransaction, false) ? "YES" : "NO"));
			// DIALECT is added only for a non-null setting value that is not an IConnectionHelper,
			// and that value is cast to string.
			object dialect = this.connection.G(SettingKey.Dialect);
			flag = (dialect != null && !(dialect is IConnectionHelper));
			if (flag)
			{
				rows.Add(SystemTableMetadata.CreateSqlInfoRow("DIALECT", (string)dialect));
			}
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("KEY_PROPERTIES", this.connection.GetStringSetting(SettingKey.KeyProperties, null)));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORTS_MULTIPLE_SCHEMAS", this.connection.GetBoolSetting(SettingKey.SupportsMultipleSchemas, false) ? "YES" : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORTS_MULTIPLE_CATALOGS", this.connection.GetBoolSetting(SettingKey.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("DataSyncVersion".ToUpper(), ProviderDefaults.GetPropertyValue("DataSyncVersion")));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("DataSyncCategory".ToUpper(), ProviderDefaults.GetPropertyValue("DataSyncCategory")));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORTSENHANCEDSQL", SystemTableMetadata.SupportsEnhancedSql(context) ? "true" : "false"));
			// Batch operations count as supported when any one of bulkinsert, bulkupdate or
			// bulkdelete is enabled.
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SUPPORTS_BATCH_OPERATIONS", (this.connection.IsBulkOperationEnabled("bulkinsert") || this.connection.IsBulkOperationEnabled("bulkupdate") || this.connection.IsBulkOperationEnabled("bulkdelete")) ? "YES" : "NO"));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("SQL_CAP", SystemTableMetadata.GetSqlCapabilities()));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("PREFERRED_CACHE_OPTIONS", (string)this.connection.GetSetting(SettingKey.PreferredCacheOptions)));
			rows.Add(SystemTableMetadata.CreateSqlInfoRow("ENABLE_EF_ADVANCED_QUERY", ConfigurationLookup.v.j(SettingKey.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// One row per SettingKey value that has a configured value: string, bool and int values
		/// are written with ToString, so a true bool reads True; string arrays are joined with
		/// commas; null and other types are skipped.
		/// </summary>
		private static Off<IEntry> BuildOptions()
		{
			Off<IEntry> rows = new Off<IEntry>();
			System.Array keys = System.Enum.GetValues(typeof(SettingKey));
			bool flag = keys != null;
			if (flag)
			{
				for (int index = 0; index < keys.Length; index++)
				{
					SettingKey key = (SettingKey)keys.GetValue(index);
					object value = ConfigurationLookup.v.q(key);
					flag = (value != null);
					if (flag)
					{
						flag = (!(value is string) && !(value is bool) && !(value is int));
						if (!flag)
						{
							rows.Add(SystemTableMetadata.CreateOptionRow(System.Enum.GetName(typeof(SettingKey), key), value.ToString()));
						}
						else
						{
							flag = (value is string[]);
							if (flag)
							{
								TextBuilder joined = new TextBuilder();
								string[] items = (string[])value;
								for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
								{
									flag = (itemIndex != 0);
									if (flag)
									{
										joined.Ys(",");
									}
									joined.Ys(items[itemIndex]);
								}
								rows.Add(SystemTableMetadata.CreateOptionRow(System.Enum.GetName(typeof(SettingKey), key), joined.ToString()));
							}
						}
					}
				}
			}
			Off<IEntry> result = rows;
			return result;
		}

		/// <summary>
		/// Walks the chain that starts at BeginTransaction through each link's Begin until it
		/// reaches null, and reports true if any link is an ExecModel. The walk continues past a
		/// match to the end of the chain.
		/// </summary>
		private static bool SupportsEnhancedSql(ConnectionBase context)
		{
			bool supported = false;
			ITransaction transaction = context.BeginTransaction();
			while (transaction != null)
			{
				bool flag = transaction is ExecModel;
				if (flag)
				{
					supported = true;
				}
				try
				{
					// If Begin throws, the walk ends at the current link.
					transaction = transaction.Begin();
				}
				catch (System.Exception)
				{
					transaction = null;
				}
			}
			bool result = supported;
			return result;
		}

		/// <summary>
		/// A non-empty list is split with mZ on commas, and each piece is trimmed and upper-cased
		/// before the pieces are rejoined with commas, so pieces " left" and "Right " become
		/// LEFT,RIGHT. An empty value gives the built-in default list.
		/// </summary>
		private static string FormatStringFunctions(string functions)
		{
			bool flag = StringHelper.Ev(functions);
			string result;
			if (!flag)
			{
				TextBuilder builder = new TextBuilder();
				string[] items = StringHelper.mZ(functions, ',');
				for (int index = 0; index < items.Length; index++)
				{
					string item = items[index];
					string name = item.Trim();
					flag = (builder.p() > 0);
					if (flag)
					{
						builder.Ys(",");
					}
					builder.Ys(name.ToUpper());
				}
				result = builder.ToString();
			}
			else
			{
				result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
			return result;
		}

		/// <summary>
		/// Same normalizing as FormatStringFunctions, with a numeric default list.
		/// </summary>
		private static string FormatNumericFunctions(string functions)
		{
			bool flag = StringHelper.Ev(functions);
			string result;
			if (!flag)
			{
				TextBuilder builder = new TextBuilder();
				string[] items = StringHelper.mZ(functions, ',');
				for (int index = 0; index < items.Length; index++)
				{
					string item = items[index];
					string name = item.Trim();
					flag = (builder.p() > 0);
					if (flag)
					{
						builder.Ys(",");
					}
					builder.Ys(name.ToUpper());
				}
				result = builder.ToString();
			}
			else
			{
				result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
			return result;
		}

		/// <summary>
		/// Same normalizing again, with a date and time default list.
		/// </summary>
		private static string FormatTimeDateFunctions(string functions)
		{
			bool flag = StringHelper.Ev(functions);
			string result;
			if (!flag)
			{
				TextBuilder builder = new TextBuilder();
				string[] items = StringHelper.mZ(functions, ',');
				for (int index = 0; index < items.Length; index++)
				{
					string item = items[index];
					string name = item.Trim();
					flag = (builder.p() > 0);
					if (flag)
					{
						builder.Ys(",");
					}
					builder.Ys(name.ToUpper());
				}
				result = builder.ToString();
			}
			else
			{
				result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
			return result;
		}

		/// <summary>
		/// Keys are the upper-case NAME and VALUE used by the sys_sqlinfo layout.
		/// </summary>
		private static IEntry CreateSqlInfoRow(string name, string value)
		{
			IEntry row = ConfigurationFactory.CreateSession();
			row.sh("NAME", name);
			row.sh("VALUE", value);
			IEntry result = row;
			return result;
		}

		private static IEntry CreateOptionRow(string name, string value)
		{
			IEntry row = ConfigurationFactory.CreateSession();
			row.sh("Name", name);
			row.sh("Value", value);
			IEntry result = row;
			return result;
		}

		/// <summary>
		/// Capability names such as aggs, groupby or joins are answered by the connection's
		/// IsBulkOperationEnabled under that same name.
		/// </summary>
		private bool HasCapability(string capability)
		{
			bool result = this.connection.IsBulkOperationEnabled(capability);
			return result;
		}

		private static string GetSqlCapabilities()
		{
			string result = ProviderDefaults.GetSqlKeywords();
			return result;
		}

		/// <summary>
		/// The default comes from the type: VIEW gives false and anything else true, and a null or
		/// empty type falls back to the record's own type. The record's IsUpdateable attribute,
		/// when StringHelper.mg can read it, overrides the default.
		/// </summary>
		private static string GetIsUpdateable(MetadataRecord record, string tableType)
		{
			bool flag = !StringHelper.Ev(tableType);
			if (!flag)
			{
				tableType = record.j();
			}
			flag = !StringHelper.mK("VIEW", tableType);
			bool defaultValue;
			if (!flag)
			{
				defaultValue = false;
			}
			else
			{
				defaultValue = true;
			}
			string result = StringHelper.mg(record.vh("IsUpdateable"), defaultValue) ? "true" : "false";
			return result;
		}

		private static string[] GetSupportedOperators()
		{
			string[] result = ProviderDefaults.GetOperators();
			return result;
		}

		/// <summary>
		/// Returns a new list holding the table mappings followed by the view mappings, ensuring
		/// both are parsed first so neither enumerator starts on a null list.
		/// </summary>
		private static Off<SystemTableMetadata.ColumnMapping> GetTablesViewsMappings()
		{
			SystemTableMetadata.EnsureTableMappings();
			SystemTableMetadata.EnsureViewMappings();
			Off<SystemTableMetadata.ColumnMapping> mappings = new Off<SystemTableMetadata.ColumnMapping>();
			ItemEnumerator<SystemTableMetadata.ColumnMapping> enumerator = SystemTableMetadata.customTablesMappings.d();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
					mappings.Add(mapping);
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					enumerator.Dispose();
				}
			}
			enumerator = SystemTableMetadata.customViewsMappings.d();
			try
			{
				while (enumerator.MoveNext())
				{
					SystemTableMetadata.ColumnMapping mapping = enumerator.Current;
					mappings.Add(mapping);
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					enumerator.Dispose();
				}
			}
			Off<SystemTableMetadata.ColumnMapping> result = mappings;
			return result;
		}

		/// <summary>
		/// Parses once per process; since ParseMappings never returns null, later calls do nothing.
		/// Each Ensure... method is called from code already holding syncRoot.
		/// </summary>
		private static void EnsureCatalogMappings()
		{
			bool flag = SystemTableMetadata.customCatalogsMappings == null;
			if (flag)
			{
				SystemTableMetadata.customCatalogsMappings = SystemTableMetadata.ParseMappings(SettingKey.CustomizedSysCatalogsColumns);
			}
		}

		private static void EnsureTableMappings()
		{
			bool flag = SystemTableMetadata.customTablesMappings == null;
			if (flag)
			{
				SystemTableMetadata.customTablesMappings = SystemTableMetadata.ParseMappings(SettingKey.CustomizedSysTablesColumns);
			}
		}

		private static void EnsureViewMappings()
		{
			bool flag = SystemTableMetadata.customViewsMappings == null;
			if (flag)
			{
				SystemTableMetadata.customViewsMappings = SystemTableMetadata.ParseMappings(SettingKey.CustomizedSysViewsColumns);
			}
		}

		private static void EnsureTableColumnMappings()
		{
			bool flag = SystemTableMetadata.customTableColumnsMappings == null;
			if (flag)
			{
				SystemTableMetadata.customTableColumnsMappings = SystemTableMetadata.ParseMappings(SettingKey.CustomizedSysTableColumnsColumns);
			}
		}

		private static void EnsureViewColumnMappings()
		{
			bool flag = SystemTableMetadata.customViewColumnsMappings == null;
			if (flag)
			{
				SystemTableMetadata.customViewColumnsMappings = SystemTableMetadata.ParseMappings(SettingKey.CustomizedSysViewColumnsColumns);
			}
		}

		/// <summary>
		/// Collects every criteria term for the name. A parameter marker is resolved from the
		/// parameter list and a missing one throws with code 400; a NULL literal gives a null
		/// entry. Returns null, not an empty array, when no term exists.
		/// </summary>
		private string[] GetCriteriaValues(ColumnDef query, string name, ParameterList parameters)
		{
			ITerm[] terms = ConnectionHelper.S(query.vP(), name);
			bool flag = terms == null || terms.Length == 0;
			string[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string[] values = new string[terms.Length];
				for (int index = 0; index < terms.Length; index++)
				{
					flag = Oyv.t(terms[index]);
					if (flag)
					{
						QueryParameter2 parameter = ConnectionHelper.C(parameters, ((ParameterMarker)terms[index]).M());
						flag = (parameter == null);
						if (flag)
						{
							int code = 400;
							string message = "Parameter {0} was not found in the parameter collection.";
							object[] args = new object[]
							{
								((ParameterMarker)terms[index]).M()
							};
							throw ExceptionTranslator.M(code, ErrorFactory.y(message, args));
						}
						values[index] = parameter.o();
					}
					else
					{
						ColumnSchema literal = terms[index].vR();
						flag = (literal.j() == LiteralKind.Null);
						if (flag)
						{
							values[index] = null;
						}
						else
						{
							values[index] = literal.S(null);
						}
					}
				}
				result = values;
			}
			return result;
		}

		/// <summary>
		/// Plain equality lookup: FindCriteriaValue with pattern matching off.
		/// </summary>
		private string GetCriteriaValue(ColumnDef query, string name, ParameterList parameters)
		{
			string result = this.FindCriteriaValue(query, name, parameters, false);
			return result;
		}

		/// <summary>
		/// Looks through query.vv() for a node whose S() or C() text matches name. The value is
		/// first looked up under that node's C() name, and only when that gives null and the two
		/// names differ, under its S() name. With no matching node both names equal the given name,
		/// so one lookup is made.
		/// </summary>
		private string FindCriteriaValue(ColumnDef query, string name, ParameterList parameters, bool isPattern)
		{
			string columnName = name;
			string alias = name;
			IReferenceEnumerator<INode> enumerator = query.vv().S();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					INode node = enumerator.Current;
					flag = (TextUtil.e(name, node.S()) || TextUtil.e(name, node.C()));
					if (flag)
					{
						columnName = node.C();
						alias = node.S();
						break;
					}
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					enumerator.Dispose();
				}
			}
			string value = this.ResolveCriteriaValue(query, columnName, parameters, isPattern);
			flag = (value != null || TextUtil.e(columnName, alias));
			string result;
			if (!flag)
			{
				result = this.ResolveCriteriaValue(query, alias, parameters, isPattern);
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Finds the criteria term for name through ConnectionHelper.e, with isPattern passed on. A
		/// parameter marker is resolved from the parameter list and a missing parameter throws with
		/// code 400; a NULL literal gives null, as does a missing term.
		/// </summary>
		private string ResolveCriteriaValue(ColumnDef query, string name, ParameterList parameters, bool isPattern)
		{
			ITerm term = ConnectionHelper.e(query.vP(), name, isPattern);
			bool flag = term == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = Oyv.t(term);
				string value;
				if (flag)
				{
					QueryParameter2 parameter = ConnectionHelper.C(parameters, ((ParameterMarker)term).M());
					flag = (parameter == null);
					if (flag)
					{
						int code = 400;
						string message = "Parameter {0} was not found in the parameter collection.";
						object[] args = new object[]
						{
							((ParameterMarker)term).M()
						};
						throw ExceptionTranslator.M(code, ErrorFactory.y(message, args));
					}
					value = parameter.o();
				}
				else
				{
					ColumnSchema literal = term.vR();
					flag = (literal.j() == LiteralKind.Null);
					if (flag)
					{
						value = null;
					}
					else
					{
						value = literal.S(null);
					}
				}
				result = value;
			}
			return result;
		}
	}
}
