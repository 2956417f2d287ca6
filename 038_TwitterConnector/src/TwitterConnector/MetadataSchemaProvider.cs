/*
 * Serves a fixed set of sys_ metadata tables (catalogs, schemas, tables, views, columns,
 * procedures, connection properties, SQL capabilities, query statistics, identity records and
 * options) as if they were ordinary tables. ExecuteMetadataQuery reads the queried table name and
 * filter values from the command's criteria and dispatches to one row builder. Each builder turns
 * data from the connection, the provider metadata, the entry registry or configuration into
 * IInfoRow lists, which are wrapped in a ResultDataReader. GetRowsForTable supplies the matching
 * column layouts; these layouts, the SQL-info rows and the option rows are built once into static
 * lists guarded by syncRoot and shared by every instance. SetConnection must run with a
 * ConnectionBase before queries, because most row builders go through the connection field.
 */
using System;
using System.Data;
using System.Threading;
namespace TwitterConnector
{
	/// <summary>
	/// Serves two roles: the MetadataTableBase overrides answer metadata queries, and the
	/// ICommandBuilder members hand out a data reader and the connection. Instances keep only the
	/// connection; all cached layouts and rows are static.
	/// </summary>
	internal class MetadataSchemaProvider : MetadataTableBase, ICommandBuilder
	{
		/// <summary>
		/// SQL-info rows built by GetSqlInfo on first request and then returned as the same list
		/// instance to every caller in the process.
		/// </summary>
		private static List2<IInfoRow> sqlInfoRows;

		/// <summary>
		/// Option rows built by GetOptions on first request from the ConfigKey enumeration; like
		/// sqlInfoRows, one list is shared by all callers.
		/// </summary>
		private static List2<IInfoRow> optionRows;

		/// <summary>
		/// This field and the column-list fields below each cache the column layout of one sys_
		/// table, filled on first use under syncRoot by the matching Get...Schema method and never
		/// rebuilt.
		/// </summary>
		private static List2<ColumnDefinition> catalogsColumns;

		private static List2<ColumnDefinition> schemasColumns;

		private static List2<ColumnDefinition> tablesViewsColumns;

		private static List2<ColumnDefinition> tablesColumns;

		private static List2<ColumnDefinition> viewsColumns;

		private static List2<ColumnDefinition> tableColumnsColumns;

		private static List2<ColumnDefinition> viewColumnsColumns;

		private static List2<ColumnDefinition> proceduresColumns;

		private static List2<ColumnDefinition> procedureParametersColumns;

		private static List2<ColumnDefinition> keyColumnsColumns;

		private static List2<ColumnDefinition> connectionPropsColumns;

		private static List2<ColumnDefinition> sqlInfoColumns;

		private static List2<ColumnDefinition> queryStatsColumns;

		private static List2<ColumnDefinition> identityColumns;

		private static List2<ColumnDefinition> optionsColumns;

		/// <summary>
		/// Set only by SetConnection when the settings object is a ConnectionBase; nearly every row
		/// builder calls through it, so it must be set before a query runs.
		/// </summary>
		private ConnectionBase connection;
		/// <summary>
		/// Hands null to the base constructor; the connection arrives later through SetConnection.
		/// </summary>
		public MetadataSchemaProvider() : base(null)
		{
		}
		/// <summary>
		/// Keeps a typed ConnectionBase reference only when the settings really are one; otherwise
		/// the field keeps its previous value (null on a fresh instance). The base class receives
		/// the settings in every case.
		/// </summary>
		public override void SetConnection(ConnectionSettings settings)
		{
			bool notConnection = !(settings is ConnectionBase);
			if (!notConnection)
			{
				this.connection = (ConnectionBase)settings;
			}
			base.SetConnection(settings);
		}
		/// <summary>
		/// The command argument is not read; every call returns a new MetadataDataReader of the
		/// Metadata kind.
		/// </summary>
		public DataReaderBase CreateDataReader(MetadataCommand command)
		{
			DataReaderBase reader = new MetadataDataReader(MetadataReaderKind.Metadata);
			return reader;
		}
		/// <summary>
		/// Returns the ConnectionBase saved by SetConnection, or null if none was saved.
		/// </summary>
		public ConnectionSettings GetConnection()
		{
			ConnectionSettings settings = this.connection;
			return settings;
		}
		/// <summary>
		/// Chooses the column layout for a sys_ table name: the name is tried against each fixed
		/// table name in turn with PathUtils.j and the first hit selects the layout builder. Every
		/// builder except the catalogs and schemas ones gets the lower-cased table name.
		/// ExecuteMetadataQuery uses the result to bind column definitions for filtering.
		/// </summary>
		public override ColumnDefinition[] GetRowsForTable(string catalog, string schema, string table)
		{
			string tableName = table;
			ColumnCollection columns;
			bool notMatched = !PathUtils.j(tableName, "sys_catalogs");
			if (!notMatched)
			{
				columns = this.GetCatalogsSchema();
			}
			else
			{
				notMatched = !PathUtils.j(tableName, "sys_schemas");
				if (!notMatched)
				{
					columns = this.GetSchemasSchema(catalog);
				}
				else
				{
					notMatched = !PathUtils.j(tableName, "sys_tables");
					if (!notMatched)
					{
						columns = this.GetTablesSchema(catalog, schema, tableName.ToLower());
					}
					else
					{
						notMatched = !PathUtils.j(tableName, "sys_views");
						if (!notMatched)
						{
							columns = this.GetViewsSchema(catalog, schema, tableName.ToLower());
						}
						else
						{
							notMatched = !PathUtils.j(tableName, "sys_tablesviews");
							if (!notMatched)
							{
								columns = this.GetTablesViewsSchema(catalog, schema, tableName.ToLower());
							}
							else
							{
								notMatched = !PathUtils.j(tableName, "sys_tablecolumns");
								if (!notMatched)
								{
									columns = this.GetTableColumnsSchema(catalog, schema, tableName.ToLower());
								}
								else
								{
									notMatched = !PathUtils.j(tableName, "sys_viewcolumns");
									if (!notMatched)
									{
										columns = this.GetViewColumnsSchema(catalog, schema, tableName.ToLower());
									}
									else
									{
										notMatched = !PathUtils.j(tableName, "sys_procedures");
										if (!notMatched)
										{
											columns = this.GetProceduresSchema(catalog, schema, tableName.ToLower());
										}
										else
										{
											notMatched = !PathUtils.j(tableName, "sys_procedureparameters");
											if (!notMatched)
											{
												columns = this.GetProcedureParametersSchema(catalog, schema, tableName.ToLower());
											}
											else
											{
												notMatched = !PathUtils.j(tableName, "sys_keycolumns");
												if (!notMatched)
												{
													columns = this.GetKeyColumnsSchema(catalog, schema, tableName.ToLower());
												}
												else
												{
													notMatched = !PathUtils.j(tableName, "sys_connection_props");
													if (!notMatched)
													{
														columns = this.GetConnectionPropsSchema(catalog, schema, tableName.ToLower());
													}
													else
													{
														notMatched = !PathUtils.j(tableName, "sys_sqlinfo");
														if (!notMatched)
														{
															columns = this.GetSqlInfoSchema(catalog, schema, tableName.ToLower());
														}
														else
														{
															notMatched = !PathUtils.j(tableName, "sys_querystats");
															if (!notMatched)
															{
																columns = this.GetQueryStatsSchema(catalog, schema, tableName.ToLower());
															}
															else
															{
																notMatched = !PathUtils.j(tableName, "sys_identity");
																if (!notMatched)
																{
																	columns = this.GetIdentitySchema(catalog, schema, tableName.ToLower());
																}
																else
																{
																	notMatched = !PathUtils.j(tableName, "sys_options");
																	if (!notMatched)
																	{
																		columns = this.GetOptionsSchema(catalog, schema, tableName.ToLower());
																	}
																	else
																	{
																		// A name that matches none of the sys_ tables gets
																		// an empty collection instead of an error, so
																		// callers receive zero column definitions.
																		columns = new ColumnCollection(new ColumnDefinition[0]);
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
			// All branches end here with the selected collection, whose O() result is the return
			// value.
			ColumnDefinition[] definitions = columns.O();
			return definitions;
		}
		/// <summary>
		/// Runs a query against one sys_ table. It rejects non-SELECT commands, pulls catalog,
		/// schema and table filters out of the criteria, builds the rows for the named table, binds
		/// column definitions and a row filter to the criteria, and returns everything as a
		/// ResultDataReader. When the WHERE value is null or false, or the table name is unknown,
		/// the reader gets an empty row list.
		/// </summary>
		public override DataReaderResult ExecuteMetadataQuery(MetadataCommand command, ParameterList parameters, int flags)
		{
			CommandTextInfo commandText = command.E();
			// commandText.i() supplies the criteria used by every later step; when it is null the
			// command is refused with a 400 error whose message says only SELECT can run here.
			bool flag = commandText.i() == null;
			if (flag)
			{
				throw ErrorWrapper.p(400, ExceptionFactory.f("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			CommandParameters criteria = commandText.i();
			// These three filters serve the table-like sys_ tables; the procedure branches replace
			// catalog and schema with their PROCEDURE_ criteria further down.
			string catalog = this.GetCriteriaValue(criteria, "TABLE_CAT", parameters);
			string schema = this.GetCriteriaValue(criteria, "TABLE_SCHEM", parameters);
			string tableName = this.GetCriteriaValue(criteria, "TABLE_NAME", parameters);
			// When no TABLE_NAME criterion is found, a TableName criterion is tried as a second
			// spelling of the same filter.
			bool matched = tableName == null;
			if (matched)
			{
				tableName = this.GetCriteriaValue(criteria, "TableName", parameters);
			}
			// whereValue is criteria.HI().HA() when HI() exists and null otherwise.
			object whereValue = (criteria.HI() == null) ? null : criteria.HI().HA();
			List2<IInfoRow> rows = null;
			// alwaysFalse is true only when HI() exists and its value is null or equals false;
			// then no branch runs, rows stays null and an empty list reaches the reader.
			bool alwaysFalse = criteria.HI() != null && (whereValue == null || whereValue.Equals(false));
			if (!alwaysFalse)
			{
				// The table named by criteria.a() picks exactly one branch through StringUtil.TP;
				// if none matches, rows stays null.
				matched = StringUtil.TP("sys_catalogs", criteria.a());
				if (matched)
				{
					rows = this.GetCatalogRows();
				}
				else
				{
					matched = StringUtil.TP("sys_schemas", criteria.a());
					if (matched)
					{
						rows = this.GetSchemaRows(catalog);
					}
					else
					{
						matched = StringUtil.TP("sys_tables", criteria.a());
						if (matched)
						{
							rows = this.GetTableRows(catalog, schema, tableName);
						}
						else
						{
							matched = StringUtil.TP("sys_views", criteria.a());
							if (matched)
							{
								rows = this.GetViewRows(catalog, schema, tableName);
							}
							else
							{
								matched = StringUtil.TP("sys_tablesviews", criteria.a());
								if (matched)
								{
									rows = this.GetTablesViewsRows(catalog, schema, tableName);
								}
								else
								{
									matched = StringUtil.TP("sys_tablecolumns", criteria.a());
									if (matched)
									{
										// The IS_KEY criterion switches between mode 1 (all
										// columns) and mode 3 (only columns passing the NN flag
										// test in GetColumnRows). Example: when StringUtil.TF
										// returns true for the IS_KEY value, mode 3 is passed.
										string isKey = this.GetCriteriaValue(criteria, "IS_KEY", parameters);
										bool keysOnly = StringUtil.TF(isKey, false);
										rows = this.GetColumnRows(catalog, schema, tableName, keysOnly ? 3 : 1);
									}
									else
									{
										matched = StringUtil.TP("sys_viewcolumns", criteria.a());
										if (matched)
										{
											// Handled the same way as sys_tablecolumns, with the
											// same modes and the same catalog, schema and table
											// filters.
											string isViewKey = this.GetCriteriaValue(criteria, "IS_KEY", parameters);
											bool viewKeysOnly = StringUtil.TF(isViewKey, false);
											rows = this.GetColumnRows(catalog, schema, tableName, viewKeysOnly ? 3 : 1);
										}
										else
										{
											matched = StringUtil.TP("sys_procedures", criteria.a());
											if (matched)
											{
												// Procedure tables use PROCEDURE_CAT,
												// PROCEDURE_SCHEM and PROCEDURE_NAME in place of the
												// TABLE_ filters read above.
												catalog = this.GetCriteriaValue(criteria, "PROCEDURE_CAT", parameters);
												schema = this.GetCriteriaValue(criteria, "PROCEDURE_SCHEM", parameters);
												string procedureName = this.GetCriteriaValue(criteria, "PROCEDURE_NAME", parameters);
												rows = this.GetProcedureRows(catalog, schema, procedureName);
											}
											else
											{
												matched = StringUtil.TP("sys_procedureparameters", criteria.a());
												if (matched)
												{
													catalog = this.GetCriteriaValue(criteria, "PROCEDURE_CAT", parameters);
													schema = this.GetCriteriaValue(criteria, "PROCEDURE_SCHEM", parameters);
													string parameterProcedureName = this.GetCriteriaValue(criteria, "PROCEDURE_NAME", parameters);
													rows = this.GetProcedureParameterRows(catalog, schema, parameterProcedureName);
												}
												else
												{
													matched = StringUtil.TP("sys_keycolumns", criteria.a());
													if (matched)
													{
														// Key columns use mode 2 (all column references) or
														// mode 4 (only columns passing the l flag test)
														// depending on the IS_FOREIGNKEY criterion.
														string isForeignKey = this.GetCriteriaValue(criteria, "IS_FOREIGNKEY", parameters);
														bool foreignKeysOnly = StringUtil.TF(isForeignKey, false);
														rows = this.GetColumnRows(catalog, schema, tableName, foreignKeysOnly ? 4 : 2);
													}
													else
													{
														matched = StringUtil.TP("sys_connection_props", criteria.a());
														if (matched)
														{
															// Starts from the provider's property rows and fills
															// each row's Value from the connection. Properties
															// named RTK, OAuthClientId or OAuthClientSecret are
															// never given a value.
															ConnectionPropertyList properties = ProviderMetadata.GetConnectionProperties();
															List2<string> propertyNames = this.connection.GetPropertyNames();
															for (int i = 0; i < properties.h(); i++)
															{
																IInfoRow property = properties.Q(i);
																// The Name field of each property row goes through
																// StringUtil.PA and then StringUtil.b with the
																// pattern "\\s+" and an empty replacement before it
																// is compared.
																string name = StringUtil.PA(property.BH("Name"));
																name = StringUtil.b(name, "\\s+", "");
																matched = (PathUtils.j(name, "RTK") || PathUtils.j(name, "OAuthClientId") || PathUtils.j(name, "OAuthClientSecret"));
																if (!matched)
																{
																	// Only names the connection reports through
																	// GetPropertyNames get a Value; other rows keep
																	// whatever value they already carry.
																	matched = propertyNames.Contains(name);
																	if (matched)
																	{
																		properties.Q(i).Az("Value", this.connection.GetStringProperty(name));
																	}
																}
															}
															// A second pass adds connection properties whose
															// lower-cased names start with "_persist_" as extra
															// session rows, since these are not in the
															// provider's property list.
															for (int i = 0; i < propertyNames.g(); i++)
															{
																string propertyName = propertyNames.yA(i).ToLower();
																matched = propertyName.StartsWith("_persist_");
																if (matched)
																{
																	// Persisted names containing rtk, oauthclientid or
																	// oauthclientsecret anywhere are left out, so such
																	// values never show up as session rows.
																	matched = (propertyName.Contains("rtk") || propertyName.Contains("oauthclientid") || propertyName.Contains("oauthclientsecret"));
																	if (!matched)
																	{
																		// The nine values line up in order with the nine
																		// columns of GetConnectionPropsSchema: Name,
																		// ShortDescription, Type, Values, Default, Category,
																		// Required, Value and IsSessionProperty. The name
																		// added is the lower-cased one, and the same
																		// lower-cased name is used to read the value.
																		List2<string> values = new List2<string>();
																		values.Add(propertyName);
																		values.Add("This is a session property, used to save information about this connection.");
																		values.Add("string");
																		values.Add("");
																		values.Add("");
																		values.Add("Session");
																		values.Add("false");
																		values.Add(this.connection.GetStringProperty(propertyName));
																		values.Add("True");
																		properties.p(values.O(), ConnectionPropertyList.w);
																	}
																}
															}
															// properties.T() runs after both passes, so the
															// added session rows are included when the final row
															// list is taken from properties.p().
															properties.T();
															rows = properties.p();
														}
														else
														{
															matched = StringUtil.TP("sys_sqlinfo", criteria.a());
															if (matched)
															{
																// SQL-info rows are static and can be filtered by
																// the query's own condition; see GetSqlInfoRows.
																rows = MetadataSchemaProvider.GetSqlInfoRows(criteria.HI());
															}
															else
															{
																matched = StringUtil.TP("sys_querystats", criteria.a());
																if (matched)
																{
																	// Both criteria are passed on as they are, null when
																	// absent, and EntryRegistry.FindEntries is left to
																	// decide what a null filter means.
																	string id = this.GetCriteriaValue(criteria, "ID", parameters);
																	string connectionId = this.GetCriteriaValue(criteria, "CONNECTION_ID", parameters);
																	rows = this.GetQueryStatsRows(connectionId, id);
																}
																else
																{
																	matched = StringUtil.TP("sys_identity", criteria.a());
																	if (matched)
																	{
																		rows = this.GetIdentityRows();
																	}
																	else
																	{
																		matched = StringUtil.TP("sys_options", criteria.a());
																		if (matched)
																		{
																			rows = MetadataSchemaProvider.GetOptionRows(criteria.HI());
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
			// Maps the lower-cased queried table name to its column definitions so that
			// MetadataRowFilter and MetadataSourceBinding can resolve column references in the
			// command.
			Dictionary2<string, ColumnCollection> tableColumns = new Dictionary2<string, ColumnCollection>();
			ITableNameRef tableRef = criteria.Hk();
			// Binding happens only when the criteria carry a table reference and StringUtil.Pl
			// returns false for its m() value; otherwise no binding is attached and the rows go
			// out unfiltered by this step.
			matched = (tableRef != null && !StringUtil.Pl(tableRef.m()));
			if (matched)
			{
				// The reference's c(), h() and m() values are passed as catalog, schema and table;
				// only the table part selects the layout.
				ColumnDefinition[] definitions = this.GetRowsForTable(tableRef.c(), tableRef.h(), tableRef.m());
				matched = !StringUtil.Pl(criteria.a());
				if (matched)
				{
					// Skipped when StringUtil.Pl returns true for criteria.a(), in which case the
					// dictionary stays empty but the filter and binding are still created.
					tableColumns.j(criteria.a().ToLower(), new ColumnCollection(definitions));
				}
				// The filter is prepared with the command text and the definitions map before the
				// binding that receives it is created.
				MetadataRowFilter rowFilter = new MetadataRowFilter(this.connection);
				rowFilter.p(commandText, tableColumns);
				MetadataSourceBinding binding = new MetadataSourceBinding(this.connection, rowFilter, tableRef.c(), tableRef.h(), tableRef.m(), tableColumns);
				criteria.xo(binding);
			}
			// A null rows value, from an always-false condition or an unknown table name, becomes
			// an empty list so the reader always gets a list. The enclosing QueryStatement, if
			// any, comes from FindStatement.
			DataReaderResult result = new ResultDataReader(((rows == null) ? new List2<IInfoRow>() : rows), criteria, this.connection, this.FindStatement());
			return result;
		}
		/// <summary>
		/// Builds one row per catalog name from the connection, each with only TABLE_CAT. Any
		/// exception from the connection is rethrown as a ConnectionException carrying
		/// StringUtil.bS of the original.
		/// </summary>
		private List2<IInfoRow> GetCatalogRows()
		{
			string[] catalogs = null;
			List2<IInfoRow> result;
			try
			{
				catalogs = this.connection.GetCatalogs();
			}
			catch (Exception ex)
			{
				throw new ConnectionException("GetSchemas", StringUtil.bS(ex));
			}
			List2<IInfoRow> rows = new List2<IInfoRow>();
			// A null catalog array is treated like an empty one and yields zero rows.
			if (catalogs != null)
			{
				for (int i = 0; i < catalogs.Length; i++)
				{
					string catalog = catalogs[i];
					IInfoRow row = MetadataRowFactory.h();
					row.Az("TABLE_CAT", catalog);
					rows.Add(row);
				}
			}
			result = rows;
			return result;
		}
		/// <summary>
		/// Builds one row per CatalogInfo returned by connection.GetTables for the given catalog,
		/// with TABLE_CAT from O() and TABLE_SCHEM from a(). Failures are rethrown as a
		/// ConnectionException, and a null result gives zero rows.
		/// </summary>
		private List2<IInfoRow> GetSchemaRows(string catalog)
		{
			CatalogInfo[] schemas = null;
			List2<IInfoRow> result;
			try
			{
				schemas = this.connection.GetTables(catalog);
			}
			catch (Exception ex)
			{
				throw new ConnectionException("GetCatalogs", StringUtil.bS(ex));
			}
			List2<IInfoRow> rows = new List2<IInfoRow>();
			if (schemas != null)
			{
				for (int i = 0; i < schemas.Length; i++)
				{
					CatalogInfo schemaInfo = schemas[i];
					IInfoRow row = MetadataRowFactory.h();
					row.Az("TABLE_CAT", schemaInfo.O());
					row.Az("TABLE_SCHEM", schemaInfo.a());
					rows.Add(row);
				}
			}
			result = rows;
			return result;
		}
		/// <summary>
		/// Copies the five fields that match the sys_tables layout from each entry of the
		/// connection's table list, which is built with the catalog, schema and table filters.
		/// </summary>
		private List2<IInfoRow> GetTableRows(string catalog, string schema, string table)
		{
			TableInfoList tables = this.connection.BuildTableFilter(catalog, schema, table);
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < tables.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				ITableSchemaRow tableInfo = tables.j(i);
				row.Az("TABLE_CAT", tableInfo.Q());
				row.Az("TABLE_SCHEM", tableInfo.m());
				row.Az("TABLE_NAME", tableInfo.S());
				row.Az("TABLE_TYPE", tableInfo.Y());
				row.Az("REMARKS", tableInfo.R());
				rows.Add(row);
			}
			return rows;
		}
		/// <summary>
		/// Turns the records held by the connection's sink handler into ID, BATCH, OPERATION and
		/// MESSAGE rows. With no sink handler, or a null record list, the result is empty.
		/// </summary>
		private List2<IInfoRow> GetIdentityRows()
		{
			ISinkHandler sinkHandler = this.connection.GetSinkHandler();
			List2<IInfoRow> rows = new List2<IInfoRow>();
			// The key column name is looked up once before the loop, from the table reference
			// sinkHandler.d(); with no handler it stays the empty string.
			string keyColumn = (sinkHandler == null) ? "" : this.GetKeyColumnName(sinkHandler.d());
			bool flag = sinkHandler != null;
			if (flag)
			{
				List2<IInfoRow> records = sinkHandler.T();
				bool hasRecords = records != null;
				if (hasRecords)
				{
					IEnumeratorGeneric<IInfoRow> enumerator = records.S();
					try
					{
						while (enumerator.MoveNext())
						{
							IInfoRow current = enumerator.get_Current();
							IInfoRow row = MetadataRowFactory.h();
							// The ID value is read from the looked-up key column, or from a column
							// literally named ID when StringUtil.Pl returns true for keyColumn,
							// for example when no key column was found.
							row.Az("ID", current.BH(StringUtil.Pl(keyColumn) ? "ID" : keyColumn));
							row.Az("BATCH", current.BH("BATCH"));
							row.Az("OPERATION", current.BH("OPERATION"));
							row.Az("MESSAGE", current.BH("MESSAGE"));
							rows.Add(row);
						}
					}
					finally
					{
						// The enumerator is disposed in finally even if building a row throws,
						// matching what a foreach loop does.
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			return rows;
		}
		/// <summary>
		/// Returns the W() name of the first column whose fO() test is true, in the order the
		/// connection's column schema lists them. A null reference or any exception during the
		/// lookup yields the empty string.
		/// </summary>
		private string GetKeyColumnName(ITableNameRef tableRef)
		{
			string result = "";
			try
			{
				bool flag = tableRef != null;
				if (flag)
				{
					ColumnDefinition[] columns = this.connection.GetColumnSchema(tableRef.c(), tableRef.h(), tableRef.m());
					for (int i = 0; i < columns.Length; i++)
					{
						ColumnDefinition column = columns[i];
						bool isKey = column.fO();
						if (isKey)
						{
							result = column.W();
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Reached with the empty string when there is no reference, no column passes the test,
			// or the lookup threw.
			return result;
		}
		/// <summary>
		/// Same row shape as GetTableRows, but the list comes from the connection's view filter.
		/// </summary>
		private List2<IInfoRow> GetViewRows(string catalog, string schema, string table)
		{
			TableInfoList views = this.connection.BuildViewFilter(catalog, schema, table);
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < views.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				ITableSchemaRow viewInfo = views.j(i);
				row.Az("TABLE_CAT", viewInfo.Q());
				row.Az("TABLE_SCHEM", viewInfo.m());
				row.Az("TABLE_NAME", viewInfo.S());
				row.Az("TABLE_TYPE", viewInfo.Y());
				row.Az("REMARKS", viewInfo.R());
				rows.Add(row);
			}
			return rows;
		}
		/// <summary>
		/// Merges tables and views into one list; rows are created in the combined order after
		/// optional sorting, and an entry already seen is not emitted again.
		/// </summary>
		private List2<IInfoRow> GetTablesViewsRows(string catalog, string schema, string table)
		{
			TableInfoList tables = this.connection.BuildTableFilter(catalog, schema, table);
			TableInfoList views = this.connection.BuildViewFilter(catalog, schema, table);
			TableInfoList combined = new TableInfoList();
			// Tables are added before views, so without sorting all tables precede all views.
			combined.Y(tables);
			combined.Y(views);
			// Sorting through combined.T() happens only when ConfigProperties.j for
			// SortTablesAndViews, called with true as its second argument, returns true.
			bool flag = TwitterOperationRegistry.ConfigProperties.j(ConfigKey.SortTablesAndViews, true);
			if (flag)
			{
				combined.T();
			}
			List2<ITableSchemaRow> seen = new List2<ITableSchemaRow>();
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < combined.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				ITableSchemaRow tableInfo = combined.j(i);
				// An entry that seen.Contains reports as already present is skipped; the fresh row
				// built for it above is discarded and never added.
				bool isNew = !seen.Contains(tableInfo);
				if (isNew)
				{
					row.Az("TABLE_CAT", tableInfo.Q());
					row.Az("TABLE_SCHEM", tableInfo.m());
					row.Az("TABLE_NAME", tableInfo.S());
					row.Az("TABLE_TYPE", tableInfo.Y());
					row.Az("REMARKS", tableInfo.R());
					rows.Add(row);
					seen.Add(tableInfo);
				}
			}
			return rows;
		}
		/// <summary>
		/// Builds column metadata rows for one table. Mode 1 lists the connection's columns; modes
		/// 2 to 4 list its column references, with mode 3 keeping only entries passing the NN flag
		/// test and mode 4 only those passing the l flag test. Pseudo columns are dropped unless
		/// the PseudoColumns property names them, and foreign-key columns get their referenced
		/// names split out of the key text.
		/// </summary>
		private List2<IInfoRow> GetColumnRows(string catalog, string schema, string table, int mode)
		{
			bool omitDefaultSchema = TwitterOperationRegistry.ConfigProperties.p(ConfigKey.OmitDefaultReferencedSchema);
			bool omitDefaultCatalog = TwitterOperationRegistry.ConfigProperties.p(ConfigKey.OmitDefaultReferencedCatalog);
			ColumnCollection columns;
			// Mode 3 also takes this branch because 3 >= 2, so sys_tablecolumns with IS_KEY reads
			// column references, not plain columns.
			bool flag = mode >= 2;
			if (flag)
			{
				columns = this.connection.GetColumnReference(catalog, schema, table);
			}
			else
			{
				columns = this.connection.GetColumns(catalog, schema, table);
			}
			// The PseudoColumns connection property and the table name go to
			// ColumnDefinitionFactory.K, which yields the pseudo columns to keep.
			string pseudoColumnsSetting = this.connection.GetStringProperty("PseudoColumns");
			List2<PseudoColumnInfo> pseudoColumns = ColumnDefinitionFactory.K(pseudoColumnsSetting, table);
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < columns.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				ColumnDefinition column = columns.N(i);
				// A column is skipped only when its IsPseudoColumn attribute tests true through
				// StringUtil.TF and ColumnDefinitionFactory.h does not find its name in the kept
				// list.
				bool skip = StringUtil.TF(column.U("IsPseudoColumn"), false) && !ColumnDefinitionFactory.h(pseudoColumns, column.W());
				if (!skip)
				{
					// The flag filters cast the collection to ColumnFlagsProvider and test it by
					// index i, so they rely on the reference collection returned for modes 3 and 4
					// being of that type.
					flag = (mode == 3);
					if (flag)
					{
						flag = !((ColumnFlagsProvider)columns).NN(i);
						if (flag)
						{
							continue;
						}
					}
					else
					{
						// Mode 4 keeps only entries whose l(i) test is true; modes 1 and 2 reach
						// the row-filling code without any flag test.
						flag = (mode == 4);
						if (flag)
						{
							flag = !((ColumnFlagsProvider)columns).l(i);
							if (flag)
							{
								continue;
							}
						}
					}
					row.Az("TABLE_CAT", column.a());
					row.Az("TABLE_SCHEM", column.g());
					row.Az("TABLE_NAME", column.v());
					row.Az("COLUMN_NAME", column.W());
					row.Az("DATA_TYPE", string.Concat(column.S()));
					row.Az("TYPE_NAME", column.fN());
					// m() and b() use -1 or less to mean unknown: COLUMN_SIZE and DECIMAL_DIGITS
					// are then not written at all, while the layout still lists them.
					flag = (column.m() > -1);
					if (flag)
					{
						row.Az("COLUMN_SIZE", string.Concat(column.m()));
					}
					// BUFFER_LENGTH is always "65535" and NUM_PREC_RADIX always "10", whatever the
					// column.
					row.Az("BUFFER_LENGTH", "65535");
					flag = (column.b() > -1);
					if (flag)
					{
						row.Az("DECIMAL_DIGITS", string.Concat(column.b()));
					}
					row.Az("NUM_PREC_RADIX", "10");
					row.Az("NULLABLE", column.fg() ? "1" : "0");
					row.Az("REMARKS", column.fu());
					row.Az("COLUMN_DEF", null);
					row.Az("SQL_DATA_TYPE", null);
					row.Az("SQL_DATETIME_SUB", null);
					string octetLength = null;
					// Only columns whose S() data type is 1 or 16 can get a CHAR_OCTET_LENGTH, and
					// then only with a known size; every other column writes null here.
					if (column.S() == 1 || column.S() == 16)
					{
						flag = (column.m() > -1);
						if (flag)
						{
							octetLength = string.Concat(column.m());
						}
					}
					row.Az("CHAR_OCTET_LENGTH", octetLength);
					row.Az("ORDINAL_POSITION", string.Concat(column.N()));
					row.Az("IS_NULLABLE", column.fg() ? "YES" : "NO");
					row.Az("SCOPE_CATALOG", null);
					row.Az("SCOPE_SCHEMA", null);
					row.Az("SCOPE_TABLE", null);
					row.Az("SOURCE_DATA_TYPE", null);
					row.Az("IS_AUTOINCREMENT", column.fW() ? "YES" : "NO");
					row.Az("IS_GENERATEDCOLUMN", column.ff() ? "YES" : "NO");
					row.Az("IS_READONLY", string.Concat(column.fv()));
					row.Az("IS_KEY", string.Concat(column.fO()));
					flag = (column.d() > -1);
					if (flag)
					{
						row.Az("NUMERICPRECISION", string.Concat(column.d()));
					}
					flag = (column.b() > -1);
					if (flag)
					{
						row.Az("NUMERICSCALE", string.Concat(column.b()));
					}
					row.Az("IS_HIDDEN", string.Concat(column.fL()));
					// A foreign key is present when StringUtil.Pl returns false for fp(). Its text
					// is parsed into parts, taken from the end: last part is the referenced
					// column, then table, schema and catalog. A parse failure is rethrown as a
					// ConnectionException.
					string foreignKey = column.fp();
					flag = !StringUtil.Pl(foreignKey);
					if (flag)
					{
						row.Az("IS_FOREIGNKEY", "true");
						string[] parts = new string[0];
						try
						{
							parts = ForeignKeyParser.Q(new ForeignKeyText(foreignKey));
						}
						catch (Exception ex)
						{
							throw new ConnectionException("", DataException.h(ex));
						}
						// num is decremented after each test, so parts[num + 1] is always the
						// element just tested. Example with two parts [table, column]: column goes
						// to REFERENCED_COLUMN_NAME, table to REFERENCED_TABLE_NAME, num reaches
						// -1 and no schema part is read.
						int num = parts.Length - 1;
						flag = (num-- > -1);
						if (flag)
						{
							row.Az("REFERENCED_COLUMN_NAME", parts[num + 1]);
						}
						flag = (num-- > -1);
						if (flag)
						{
							row.Az("REFERENCED_TABLE_NAME", parts[num + 1]);
						}
						flag = (num-- > -1);
						if (flag)
						{
							row.Az("REFERENCED_SCHEMA_NAME", parts[num + 1]);
						}
						// present checks num + 1 > -1 before indexing, so a short parts array
						// never reads index -1. Continuing the two-part example, num + 1 is -1,
						// present is false, and the connection's schema name is written unless
						// OmitDefaultReferencedSchema is set.
						bool present = num + 1 > -1 && parts[num + 1] != null;
						flag = (present || omitDefaultSchema);
						if (!flag)
						{
							row.Az("REFERENCED_SCHEMA_NAME", this.connection.GetSchemaName());
						}
						flag = (num-- > -1);
						if (flag)
						{
							row.Az("REFERENCED_CATALOG_NAME", parts[num + 1]);
						}
						// Same rule for the catalog. With four parts [catalog, schema, table,
						// column] both present checks are true and nothing is defaulted; with
						// three parts the schema comes from parts[0] and only the catalog falls
						// back to the connection's catalog name.
						present = (num + 1 > -1 && parts[num + 1] != null);
						flag = (present || omitDefaultCatalog);
						if (!flag)
						{
							row.Az("REFERENCED_CATALOG_NAME", this.connection.GetCatalogName());
						}
					}
					rows.Add(row);
				}
			}
			return rows;
		}
		/// <summary>
		/// Copies five fields per procedure from the connection's filtered procedure list; the
		/// reserved1 to reserved3 columns of the layout are never written.
		/// </summary>
		private List2<IInfoRow> GetProcedureRows(string catalog, string schema, string procedure)
		{
			ProcedureInfoList procedures = this.connection.BuildProcedureFilter(catalog, schema, procedure);
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < procedures.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				IProcedureSchemaRow procedureInfo = procedures.j(i);
				row.Az("PROCEDURE_CAT", procedureInfo.p());
				row.Az("PROCEDURE_SCHEM", procedureInfo.R());
				row.Az("PROCEDURE_NAME", procedureInfo.N());
				row.Az("REMARKS", procedureInfo.X());
				row.Az("PROCEDURE_TYPE", procedureInfo.l());
				rows.Add(row);
			}
			return rows;
		}
		/// <summary>
		/// Writes all twenty columns of the procedure-parameter layout for each parameter; RADIX is
		/// always "10", and COLUMN_DEF, SQL_DATA_TYPE, CHAR_OCTET_LENGTH and SPECIFIC_NAME are
		/// always null.
		/// </summary>
		private List2<IInfoRow> GetProcedureParameterRows(string catalog, string schema, string procedure)
		{
			ProcedureParameterCollection procedureParameters = this.connection.GetProcedureParameters(catalog, schema, procedure);
			List2<IInfoRow> rows = new List2<IInfoRow>();
			for (int i = 0; i < procedureParameters.h(); i++)
			{
				IInfoRow row = MetadataRowFactory.h();
				IProcedureParameterRow parameter = procedureParameters.R(i);
				row.Az("PROCEDURE_CAT", parameter.l());
				row.Az("PROCEDURE_SCHEM", parameter.Y());
				row.Az("PROCEDURE_NAME", parameter.b());
				row.Az("COLUMN_NAME", parameter.j());
				row.Az("COLUMN_TYPE", string.Concat(parameter.R()));
				row.Az("DATA_TYPE", string.Concat(parameter.O()));
				row.Az("TYPE_NAME", parameter.Qf());
				row.Az("PRECISION", string.Concat(parameter.c()));
				row.Az("LENGTH", string.Concat(parameter.U()));
				row.Az("SCALE", string.Concat(parameter.Qx()));
				row.Az("RADIX", "10");
				row.Az("NULLABLE", parameter.QQ() ? "1" : "0");
				row.Az("REMARKS", parameter.QA());
				row.Az("COLUMN_DEF", null);
				row.Az("SQL_DATA_TYPE", null);
				row.Az("CHAR_OCTET_LENGTH", null);
				row.Az("ORDINAL_POSITION", string.Concat(parameter.Q()));
				row.Az("IS_NULLABLE", parameter.QQ() ? "YES" : "NO");
				row.Az("SPECIFIC_NAME", null);
				rows.Add(row);
			}
			return rows;
		}
		/// <summary>
		/// One row per CacheEntry that EntryRegistry.FindEntries returns for the given connection
		/// id and id, in the order returned.
		/// </summary>
		private List2<IInfoRow> GetQueryStatsRows(string connectionId, string id)
		{
			List2<IInfoRow> rows = new List2<IInfoRow>();
			CacheEntry[] entries = EntryRegistry.FindEntries(connectionId, id);
			for (int i = 0; i < entries.Length; i++)
			{
				CacheEntry entry = entries[i];
				rows.Add(MetadataSchemaProvider.CreateQueryStatsRow(entry));
			}
			return rows;
		}
		/// <summary>
		/// IS_RUNNING is "true" or "false" from Flagged and AFFECTED_ROWS is the Counter as decimal
		/// text.
		/// </summary>
		private static IInfoRow CreateQueryStatsRow(CacheEntry entry)
		{
			IInfoRow row = MetadataRowFactory.h();
			row.Az("ID", entry.Key);
			row.Az("CONNECTION_ID", entry.ConnectionName);
			row.Az("SQL", entry.Fingerprint);
			row.Az("IS_RUNNING", entry.Flagged ? "true" : "false");
			// START_TIME stays null when the entry has no Source; otherwise Source.Y is called
			// with the "yyyy-MM-dd HH:mm:ss" pattern.
			row.Az("START_TIME", (entry.Source == null) ? null : entry.Source.Y("yyyy-MM-dd HH:mm:ss"));
			row.Az("AFFECTED_ROWS", string.Concat(entry.Counter));
			IInfoRow result = row;
			return result;
		}
		/// <summary>
		/// Builds the single-column catalogs layout once; like every layout builder here, it locks
		/// syncRoot, fills the static list only if it is still null, and wraps the list's b()
		/// result in a new ColumnCollection on every call.
		/// </summary>
		private ColumnCollection GetCatalogsSchema()
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				// Monitor.Enter with a ref flag sets lockTaken only after the lock is held, so the
				// finally block exits the monitor only when it was entered; the null check inside
				// the lock keeps two threads from both building the list.
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.catalogsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.catalogsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.catalogsColumns.Add(ColumnDefinitionFactory.j(null, null, null, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			// Read after the lock is released; this is fine because the list is only assigned and
			// filled while locked, and a non-null list is not changed again.
			result = new ColumnCollection(MetadataSchemaProvider.catalogsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Two string columns, TABLE_CAT and TABLE_SCHEM, at ordinals 0 and 1; only the catalog
		/// argument is passed down, with schema and table null.
		/// </summary>
		private ColumnCollection GetSchemasSchema(string catalog)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.schemasColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.schemasColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.schemasColumns.Add(ColumnDefinitionFactory.j(catalog, null, null, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.schemasColumns.Add(ColumnDefinitionFactory.j(catalog, null, null, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.schemasColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Same five columns as the tables and views layouts, used for the combined sys_tablesviews
		/// table.
		/// </summary>
		private ColumnCollection GetTablesViewsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.tablesViewsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.tablesViewsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.tablesViewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesViewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesViewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesViewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_TYPE", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesViewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "512", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.tablesViewsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Same five columns as GetViewsSchema except that REMARKS passes "true" in the tenth
		/// argument, where the views layout passes null.
		/// </summary>
		private ColumnCollection GetTablesSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.tablesColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.tablesColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.tablesColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.tablesColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_TYPE", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					// The tenth argument here is "true", which sets REMARKS apart from the other
					// four columns of this layout.
					MetadataSchemaProvider.tablesColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "512", num++, "string", false, true, "true", "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.tablesColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Five string columns at ordinals 0 to 4; sizes are 255 for catalog, schema and type, 512
		/// for name and remarks.
		/// </summary>
		private ColumnCollection GetViewsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.viewsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.viewsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.viewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.viewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.viewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.viewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_TYPE", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.viewsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "512", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.viewsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Table columns and view columns share one layout built by AddColumnDefinitions but are
		/// cached in separate static lists.
		/// </summary>
		private ColumnCollection GetTableColumnsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.tableColumnsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.tableColumnsColumns = new List2<ColumnDefinition>();
					// AddColumnDefinitions runs while the lock is still held, so no reader sees a
					// partly filled list.
					MetadataSchemaProvider.AddColumnDefinitions(MetadataSchemaProvider.tableColumnsColumns, catalog, schema, table);
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.tableColumnsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		private ColumnCollection GetViewColumnsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.viewColumnsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.viewColumnsColumns = new List2<ColumnDefinition>();
					MetadataSchemaProvider.AddColumnDefinitions(MetadataSchemaProvider.viewColumnsColumns, catalog, schema, table);
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.viewColumnsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Appends the 29 column definitions used by sys_tablecolumns and sys_viewcolumns at
		/// ordinals 0 to 28, in the order the rows of GetColumnRows name them. Changing the order
		/// changes the ordinal positions callers see.
		/// </summary>
		private static void AddColumnDefinitions(List2<ColumnDefinition> columns, string catalog, string schema, string table)
		{
			int num = 0;
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "DATA_TYPE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TYPE_NAME", "32", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_SIZE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "BUFFER_LENGTH", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "DECIMAL_DIGITS", "5", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NUM_PREC_RADIX", "5", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NULLABLE", "5", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "1024", num++, "string", false, true, null, "", "", "", false, null, false));
			// COLUMN_DEF, SQL_DATA_TYPE, SQL_DATETIME_SUB, CHAR_OCTET_LENGTH, the three SCOPE_
			// columns and SOURCE_DATA_TYPE pass "true" in the tenth argument; these are the
			// columns GetColumnRows writes as null always or, for CHAR_OCTET_LENGTH, most of the
			// time.
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_DEF", "512", num++, "string", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SQL_DATA_TYPE", "12", num++, "int", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SQL_DATETIME_SUB", "12", num++, "int", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "CHAR_OCTET_LENGTH", "12", num++, "int", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "ORDINAL_POSITION", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_NULLABLE", "12", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SCOPE_CATALOG", "255", num++, "string", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SCOPE_SCHEMA", "255", num++, "string", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SCOPE_TABLE", "255", num++, "string", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SOURCE_DATA_TYPE", "5", num++, "int", false, true, "true", "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_AUTOINCREMENT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_GENERATEDCOLUMN", "255", num++, "string", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_READONLY", "3", num++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_KEY", "3", num++, "boolean", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NUMERICPRECISION", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NUMERICSCALE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
			columns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_HIDDEN", "3", num++, "boolean", false, true, null, "", "", "", false, null, false));
		}
		/// <summary>
		/// Four string columns matching the ID, BATCH, OPERATION and MESSAGE fields written by
		/// GetIdentityRows.
		/// </summary>
		private ColumnCollection GetIdentitySchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.identityColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.identityColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.identityColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "ID", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.identityColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "BATCH", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.identityColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "OPERATION", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.identityColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "MESSAGE", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.identityColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Eight columns; positions 3 to 5 are reserved1 to reserved3 with size "0", placed between
		/// PROCEDURE_NAME and REMARKS so later ordinals stay fixed.
		/// </summary>
		private ColumnCollection GetProceduresSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.proceduresColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.proceduresColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_NAME", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					// The reserved columns are part of the layout only; GetProcedureRows never
					// writes them.
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "reserved1", "0", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "reserved2", "0", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "reserved3", "0", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.proceduresColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_TYPE", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.proceduresColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Twenty columns in the same order as the fields written by GetProcedureParameterRows,
		/// ordinals 0 to 19.
		/// </summary>
		private ColumnCollection GetProcedureParametersSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.procedureParametersColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.procedureParametersColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PROCEDURE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_TYPE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "DATA_TYPE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TYPE_NAME", "32", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "PRECISION", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "LENGTH", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SCALE", "5", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "RADIX", "5", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NULLABLE", "5", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REMARKS", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_DEF", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SQL_DATA_TYPE", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SQL_DATETIME_SUB", "32", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "CHAR_OCTET_LENGTH", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "ORDINAL_POSITION", "12", num++, "int", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_NULLABLE", "5", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.procedureParametersColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SPECIFIC_NAME", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.procedureParametersColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Ten columns: table identity, IS_KEY and IS_FOREIGNKEY flags, then the four REFERENCED_
		/// names filled from the parsed foreign key in GetColumnRows.
		/// </summary>
		private ColumnCollection GetKeyColumnsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.keyColumnsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.keyColumnsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_CAT", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_SCHEM", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "COLUMN_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_KEY", "3", num++, "boolean", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_FOREIGNKEY", "3", num++, "boolean", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REFERENCED_CATALOG_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REFERENCED_SCHEMA_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REFERENCED_TABLE_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.keyColumnsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "REFERENCED_COLUMN_NAME", "512", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.keyColumnsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Nine string columns in the same order as the values list built for "_persist_" session
		/// rows in ExecuteMetadataQuery; both must change together.
		/// </summary>
		private ColumnCollection GetConnectionPropsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.connectionPropsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.connectionPropsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Name", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "ShortDescription", "2000", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Type", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Values", "2000", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Default", "2000", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Category", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Required", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Value", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.connectionPropsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IsSessionProperty", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.connectionPropsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// NAME and VALUE columns, matching the upper-case keys CreateNameValueRow writes.
		/// </summary>
		private ColumnCollection GetSqlInfoSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.sqlInfoColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.sqlInfoColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.sqlInfoColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "NAME", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.sqlInfoColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "VALUE", "2000", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.sqlInfoColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Six columns for query statistics; the layout order differs from the order
		/// CreateQueryStatsRow writes fields in, with CONNECTION_ID last here.
		/// </summary>
		private ColumnCollection GetQueryStatsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.queryStatsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.queryStatsColumns = new List2<ColumnDefinition>();
					int num = 0;
					// ID is the only column in this layout passing true in that position.
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "ID", "255", num++, "string", true, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "SQL", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "START_TIME", "255", num++, "timestamp", false, true, null, "", "", "", false, null, false));
					// IS_RUNNING and AFFECTED_ROWS pass false in the ninth argument, where every
					// other column of this layout passes true.
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "IS_RUNNING", "3", num++, "boolean", false, false, null, "", "", "", false, null, false));
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "AFFECTED_ROWS", "255", num++, "long", false, false, null, "", "", "", false, null, false));
					MetadataSchemaProvider.queryStatsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table,
						"CONNECTION_ID", "255", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.queryStatsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Name and Value columns in mixed case, matching the keys CreateOptionRow writes rather
		/// than the upper-case SQL-info ones.
		/// </summary>
		private ColumnCollection GetOptionsSchema(string catalog, string schema, string table)
		{
			ColumnCollection result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag = MetadataSchemaProvider.optionsColumns == null;
				if (flag)
				{
					MetadataSchemaProvider.optionsColumns = new List2<ColumnDefinition>();
					int num = 0;
					MetadataSchemaProvider.optionsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Name", "255", num++, "string", false, true, null, "", "", "", false, null, false));
					MetadataSchemaProvider.optionsColumns.Add(ColumnDefinitionFactory.j(catalog, schema, table, "Value", "2000", num++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = new ColumnCollection(MetadataSchemaProvider.optionsColumns.b(typeof(ColumnDefinition)));
			return result;
		}
		/// <summary>
		/// Keeps the rows whose value in columnName matches value under a LIKE or "=" comparison;
		/// rows with a null value in that column are always dropped.
		/// </summary>
		private static List2<IInfoRow> FilterRows(string columnName, string comparison, string value, List2<IInfoRow> source)
		{
			List2<IInfoRow> rows = new List2<IInfoRow>();
			IEnumeratorGeneric<IInfoRow> enumerator = source.S();
			try
			{
				while (enumerator.MoveNext())
				{
					IInfoRow current = enumerator.get_Current();
					string text = current.BH(columnName);
					bool flag = text != null;
					if (flag)
					{
						bool isMatch = false;
						// The LIKE test passes the row's text and StringUtil.Pv of the value to
						// LikePatternMatcher.W.
						bool isLike = PathUtils.j(comparison, "LIKE");
						if (isLike)
						{
							isMatch = LikePatternMatcher.W(text, StringUtil.Pv(value));
						}
						else
						{
							// "=" is compared exactly with string.Equals, while LIKE is tested
							// through PathUtils.j; any other operator, such as "<>", leaves
							// isMatch false and so returns an empty list.
							bool isEquals = comparison.Equals("=");
							if (isEquals)
							{
								isMatch = PathUtils.j(text, value);
							}
						}
						// Matching rows are added by reference, so the result shares row objects
						// with the source list.
						if (isMatch)
						{
							rows.Add(current);
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return rows;
		}
		/// <summary>
		/// Returns the cached SQL-info rows, narrowed by the query's own condition when it is a
		/// simple column comparison on a table source. Example: a condition with column a() = NAME,
		/// operator "=" and value "COUNT" leaves only the COUNT row.
		/// </summary>
		private static List2<IInfoRow> GetSqlInfoRows(MetadataQueryContext filter)
		{
			List2<IInfoRow> rows = MetadataSchemaProvider.GetSqlInfo();
			bool flag = filter is SqlQueryContext;
			List2<IInfoRow> result;
			if (flag)
			{
				SqlQueryContext context = (SqlQueryContext)filter;
				// Filtering needs all three: a SqlTableSource as O(), an operator from T() and a
				// value node from W(); otherwise the whole cached list is returned as is.
				flag = (context.O() is SqlTableSource && context.T() != null && context.W() != null);
				if (flag)
				{
					try
					{
						// Any failure while reading the value or filtering is rethrown as a
						// ConnectionException wrapping DataException.h of the original.
						result = MetadataSchemaProvider.FilterRows(context.a(), context.T(), context.W().HA().c(null), rows);
						return result;
					}
					catch (Exception ex)
					{
						throw new ConnectionException("", DataException.h(ex));
					}
				}
			}
			result = rows;
			return result;
		}
		/// <summary>
		/// Same filtering rules as GetSqlInfoRows, applied to the cached option rows.
		/// </summary>
		private static List2<IInfoRow> GetOptionRows(MetadataQueryContext filter)
		{
			List2<IInfoRow> rows = MetadataSchemaProvider.GetOptions();
			bool flag = filter is SqlQueryContext;
			List2<IInfoRow> result;
			if (flag)
			{
				SqlQueryContext context = (SqlQueryContext)filter;
				flag = (context.O() is SqlTableSource && context.T() != null && context.W() != null);
				if (flag)
				{
					try
					{
						result = MetadataSchemaProvider.FilterRows(context.a(), context.T(), context.W().HA().c(null), rows);
						return result;
					}
					catch (Exception ex)
					{
						throw new ConnectionException("", DataException.h(ex));
					}
				}
			}
			result = rows;
			return result;
		}
		/// <summary>
		/// Builds the SQL capability rows once under syncRoot and then returns the same list every
		/// time. Each value comes from provider capabilities, configuration or the function-list
		/// helpers, read at first build only.
		/// </summary>
		private static List2<IInfoRow> GetSqlInfo()
		{
			List2<IInfoRow> result;
			object obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool notBuilt = MetadataSchemaProvider.sqlInfoRows == null;
				if (notBuilt)
				{
					MetadataSchemaProvider.sqlInfoRows = new List2<IInfoRow>();
					string aggregates = "";
					// The aggregate list is empty text when "aggs" is not supported, not "NO" as
					// some other rows use.
					bool flag = MetadataSchemaProvider.IsCapabilitySupported("aggs");
					if (flag)
					{
						aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
					}
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("AGGREGATE_FUNCTIONS", aggregates));
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("COUNT", MetadataSchemaProvider.IsCapabilitySupported("count") ? "YES" : "NO"));
					// The quote characters come from ConfigProperties.Y with "[" and "]" passed as
					// its second argument.
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("IDENTIFIER_QUOTE_OPEN_CHAR", TwitterOperationRegistry.ConfigProperties.Y(ConfigKey.IdentifierQuoteOpenChar, "[")));
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("IDENTIFIER_QUOTE_CLOSE_CHAR", TwitterOperationRegistry.ConfigProperties.Y(ConfigKey.IdentifierQuoteCloseChar, "]")));
					StringBuilderList operators = new StringBuilderList();
					// GetSupportedOperators is called once for the null test and again for the
					// loop; a null array leaves SUPPORTED_OPERATORS as the empty builder text.
					// Example: operators "=" and "<" give "=, <".
					notBuilt = (MetadataSchemaProvider.GetSupportedOperators() != null);
					if (notBuilt)
					{
						string[] array = MetadataSchemaProvider.GetSupportedOperators();
						for (int i = 0; i < array.Length; i++)
						{
							string str = array[i];
							notBuilt = (operators.O() > 0);
							if (notBuilt)
							{
								operators.Cn(", ");
							}
							operators.Cn(str);
						}
					}
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("SUPPORTED_OPERATORS", operators.ToString()));
					// GROUP_BY is "NO" without groupby; with it, NO_RELATION or EQUALS_SELECT,
					// plus ", SQL_GB_COLLATE" when groupbycollate is supported. Example: groupby
					// and groupbycollate only give "EQUALS_SELECT, SQL_GB_COLLATE".
					string groupBy = "NO";
					flag = MetadataSchemaProvider.IsCapabilitySupported("groupby");
					if (flag)
					{
						groupBy = "";
						flag = MetadataSchemaProvider.IsCapabilitySupported("groupbynorelation");
						if (flag)
						{
							groupBy = "NO_RELATION";
						}
						else
						{
							groupBy = "EQUALS_SELECT";
						}
						flag = MetadataSchemaProvider.IsCapabilitySupported("groupbycollate");
						if (flag)
						{
							groupBy += ", SQL_GB_COLLATE";
						}
					}
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("GROUP_BY", groupBy));
					// When both "joins" and "joinsfull" are supported, the "joins" list wins
					// because joinsfull is only checked in the else branch.
					string joins = "";
					flag = MetadataSchemaProvider.IsCapabilitySupported("joins");
					if (flag)
					{
						joins = "LEFT, RIGHT, FULL, INNER";
					}
					else
					{
						flag = MetadataSchemaProvider.IsCapabilitySupported("joinsfull");
						if (flag)
						{
							joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
						}
					}
					// The capability checks are repeated here so that neither join capability
					// gives "NO" instead of the empty joins text.
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("OJ_CAPABILITIES", (MetadataSchemaProvider.IsCapabilitySupported("joins") || MetadataSchemaProvider.IsCapabilitySupported("joinsfull")) ? joins : "NO"));
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("OUTER_JOINS", (MetadataSchemaProvider.IsCapabilitySupported("joins") || MetadataSchemaProvider.IsCapabilitySupported("joinsfull")) ? "YES" : "NO"));
					// Subquery text follows the same pattern as joins: "subqueries" wins over
					// "subqueriesfull", and neither gives "NO".
					string subqueries = "";
					flag = MetadataSchemaProvider.IsCapabilitySupported("subqueries");
					if (flag)
					{
						subqueries = "COMPARISON, EXISTS, IN";
					}
					else
					{
						flag = MetadataSchemaProvider.IsCapabilitySupported("subqueriesfull");
						if (flag)
						{
							subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
						}
					}
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("SUBQUERIES", (MetadataSchemaProvider.IsCapabilitySupported("subqueries") || MetadataSchemaProvider.IsCapabilitySupported("subqueriesfull")) ? subqueries : "NO"));
					// The three function lists are built from configuration or fixed defaults; see
					// GetStringFunctions and the two helpers that follow it.
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("STRING_FUNCTIONS", MetadataSchemaProvider.GetStringFunctions()));
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("NUMERIC_FUNCTIONS", MetadataSchemaProvider.GetNumericFunctions()));
					MetadataSchemaProvider.sqlInfoRows.Add(MetadataSchemaProvider.CreateNameValueRow("TIMEDATE_FUNCTIONS", MetadataSchemaProvider.GetTimeDateFunctions()));
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			// The static list itself is returned, not a copy, so every caller and reader shares
			// the same row objects.
			result = MetadataSchemaProvider.sqlInfoRows;
			return result;
		}
		/// <summary>
		/// Lists each ConfigKey that has a value as a Name and Value row, built once under
		/// syncRoot. string, bool and int values use ToString, string arrays are joined with
		/// commas, and keys with null or other value types are left out.
		/// </summary>
		private static List2<IInfoRow> GetOptions()
		{
			object obj = null;
			bool lockTaken = false;
			List2<IInfoRow> result;
			try
			{
				Monitor.Enter(obj = MetadataSchemaProvider.syncRoot, ref lockTaken);
				bool flag2 = MetadataSchemaProvider.optionRows == null;
				if (flag2)
				{
					MetadataSchemaProvider.optionRows = new List2<IInfoRow>();
					// Enum.GetValues returns the keys in the enum's value order, which becomes the
					// row order.
					Array values = Enum.GetValues(typeof(ConfigKey));
					flag2 = (values != null);
					if (flag2)
					{
						for (int i = 0; i < values.Length; i++)
						{
							ConfigKey key = (ConfigKey)values.GetValue(i);
							// ConfigProperties.l is called for each key; a null result skips the
							// key entirely.
							object value = TwitterOperationRegistry.ConfigProperties.l(key);
							bool flag3 = value != null;
							if (flag3)
							{
								// This test is true for anything that is not a string, bool or
								// int; only string arrays among those produce a row, other types
								// are dropped silently.
								flag3 = (!(value is string) && !(value is bool) && !(value is int));
								if (flag3)
								{
									// Elements are joined with "," and no spaces; for example, an
									// array of "a" and "b" becomes "a,b".
									bool isArray = value is string[];
									if (isArray)
									{
										StringBuilderList builder = new StringBuilderList();
										string[] array = (string[])value;
										for (int j = 0; j < array.Length; j++)
										{
											bool flag4 = j != 0;
											if (flag4)
											{
												builder.Cn(",");
											}
											builder.Cn(array[j]);
										}
										MetadataSchemaProvider.optionRows.Add(MetadataSchemaProvider.CreateOptionRow(Enum.GetName(typeof(ConfigKey), key), builder.ToString()));
									}
								}
								else
								{
									// A bool value becomes "True" or "False" through ToString, and
									// an int becomes its decimal text.
									MetadataSchemaProvider.optionRows.Add(MetadataSchemaProvider.CreateOptionRow(Enum.GetName(typeof(ConfigKey), key), value.ToString()));
								}
							}
						}
					}
				}
			}
			finally
			{
				bool flag = lockTaken;
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			result = MetadataSchemaProvider.optionRows;
			return result;
		}
		/// <summary>
		/// Returns a fixed list of string functions when StringUtil.Pl is true for the
		/// StringFunctions setting; otherwise each piece from StringUtil.TR of the setting, split
		/// on commas, is trimmed, upper-cased and rejoined with commas. Example: pieces " left "
		/// and "rtrim" give "LEFT,RTRIM".
		/// </summary>
		private static string GetStringFunctions()
		{
			string setting = TwitterOperationRegistry.ConfigProperties.U(ConfigKey.StringFunctions);
			bool flag = StringUtil.Pl(setting);
			string result;
			if (flag)
			{
				result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
			else
			{
				StringBuilderList builder = new StringBuilderList();
				// A comma is added before a piece only once builder.O() is positive, so the result
				// has no leading comma.
				string[] array = StringUtil.TR(setting, ',');
				for (int i = 0; i < array.Length; i++)
				{
					string item = array[i];
					string text = item.Trim();
					flag = (builder.O() > 0);
					if (flag)
					{
						builder.Cn(",");
					}
					builder.Cn(text.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Same rules as GetStringFunctions, using the NumericFunctions setting and its own fixed
		/// default list.
		/// </summary>
		private static string GetNumericFunctions()
		{
			string setting = TwitterOperationRegistry.ConfigProperties.U(ConfigKey.NumericFunctions);
			bool flag = StringUtil.Pl(setting);
			string result;
			if (flag)
			{
				result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
			else
			{
				StringBuilderList builder = new StringBuilderList();
				string[] array = StringUtil.TR(setting, ',');
				for (int i = 0; i < array.Length; i++)
				{
					string item = array[i];
					string text = item.Trim();
					flag = (builder.O() > 0);
					if (flag)
					{
						builder.Cn(",");
					}
					builder.Cn(text.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Same rules as GetStringFunctions, using the TimeDateFunctions setting and a four-name
		/// default list.
		/// </summary>
		private static string GetTimeDateFunctions()
		{
			string setting = TwitterOperationRegistry.ConfigProperties.U(ConfigKey.TimeDateFunctions);
			bool flag = StringUtil.Pl(setting);
			string result;
			if (flag)
			{
				result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
			else
			{
				StringBuilderList builder = new StringBuilderList();
				string[] array = StringUtil.TR(setting, ',');
				for (int i = 0; i < array.Length; i++)
				{
					string item = array[i];
					string text = item.Trim();
					flag = (builder.O() > 0);
					if (flag)
					{
						builder.Cn(",");
					}
					builder.Cn(text.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Keys are the upper-case NAME and VALUE used by the SQL-info layout.
		/// </summary>
		private static IInfoRow CreateNameValueRow(string name, string value)
		{
			IInfoRow row = MetadataRowFactory.h();
			row.Az("NAME", name);
			row.Az("VALUE", value);
			IInfoRow result = row;
			return result;
		}
		/// <summary>
		/// Keys are the mixed-case Name and Value used by the options layout.
		/// </summary>
		private static IInfoRow CreateOptionRow(string name, string value)
		{
			IInfoRow row = MetadataRowFactory.h();
			row.Az("Name", name);
			row.Az("Value", value);
			IInfoRow result = row;
			return result;
		}
		/// <summary>
		/// Capabilities are asked of ProviderMetadata.IsReservedKeyword with the capability text,
		/// for example "groupby" or "joinsfull".
		/// </summary>
		private static bool IsCapabilitySupported(string capability)
		{
			bool supported = ProviderMetadata.IsReservedKeyword(capability);
			return supported;
		}
		/// <summary>
		/// May return null, which GetSqlInfo checks before iterating.
		/// </summary>
		private static string[] GetSupportedOperators()
		{
			string[] operators = ProviderMetadata.GetOperators();
			return operators;
		}
		/// <summary>
		/// Finds the value the criteria give for a column name. A matching node found by walking
		/// criteria.Hn().d() supplies two names to try, Y() first and S() second; with no match,
		/// the given name is used for both tries.
		/// </summary>
		private string GetCriteriaValue(CommandParameters criteria, string name, ParameterList parameters)
		{
			string primaryName = name;
			string secondaryName = name;
			// The loop stops at the first node where PathUtils.j matches the requested name
			// against either S() or Y().
			IEnumeratorOfNodes<INodeItem> enumerator = criteria.Hn().d();
			try
			{
				while (enumerator.MoveNext())
				{
					INodeItem node = enumerator.get_Current();
					bool flag = PathUtils.j(name, node.S()) || PathUtils.j(name, node.Y());
					if (flag)
					{
						primaryName = node.Y();
						secondaryName = node.S();
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				bool flag2 = disposable != null;
				if (flag2)
				{
					disposable.Dispose();
				}
			}
			// The second lookup runs only when the first found nothing and PathUtils.j reports the
			// two names as different, so the same name is never looked up twice.
			string value = this.GetCriteriaValueFor(criteria, primaryName, parameters);
			bool flag3 = value == null && !PathUtils.j(primaryName, secondaryName);
			string result;
			if (flag3)
			{
				result = this.GetCriteriaValueFor(criteria, secondaryName, parameters);
			}
			else
			{
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Returns the text of the criterion for one name: null when the node is missing or its
		/// value kind is Null. A node that ForeignKeyParser.Y accepts is resolved through the
		/// command's parameter list instead of its own value.
		/// </summary>
		private string GetCriteriaValueFor(CommandParameters criteria, string name, ParameterList parameters)
		{
			// ConnectionHelper2.E looks in the criteria's HI() expression for this name; a null
			// result means no filter on it.
			ParameterValueInfo node = ConnectionHelper2.E(criteria.HI(), name);
			bool flag = node == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// For these nodes g() names a parameter, and ConnectionHelper2.Q fetches it from
				// the parameters passed to the query.
				bool flag2 = ForeignKeyParser.Y(node);
				if (flag2)
				{
					Parameter parameter = ConnectionHelper2.Q(parameters, ((IParameterValue)node).g());
					bool flag3 = parameter == null;
					if (flag3)
					{
						object[] args = new object[1];
						args[0] = ((IParameterValue)node).g();
						// A referenced parameter missing from the collection is a client error:
						// 400 with the parameter's g() value in the message.
						throw ErrorWrapper.p(400, ExceptionFactory.f("Parameter {0} was not found in the parameter collection.", args));
					}
					result = parameter.d();
				}
				else
				{
					// Non-parameter values are converted with c(null) unless their kind is
					// ParameterKind.Null, which gives null instead.
					ParameterResult value = node.HA();
					bool flag4 = value.f() == ParameterKind.Null;
					if (flag4)
					{
						result = null;
					}
					else
					{
						result = value.c(null);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Follows ex() links from this provider until a QueryStatement is found or the chain ends;
		/// the result is null when none is found.
		/// </summary>
		private QueryStatement FindStatement()
		{
			IConnectionLink link = this;
			QueryStatement result;
			bool flag;
			do
			{
				// The first step moves off this object before testing, so the provider itself is
				// never returned.
				link = link.ex();
				flag = (link != null && !(link is QueryStatement));
			}
			while (flag);
			// The cast is safe for both loop exits: link is either a QueryStatement or null.
			result = (QueryStatement)link;
			return result;
		}
		/// <summary>
		/// The single lock object shared by every lazy builder in this class; all static caches are
		/// created and filled only while holding it.
		/// </summary>
		private static object syncRoot = new object();
	}
}
