/*
 * Serves ADO.NET-style schema collections (tables, views, columns, procedures, keys, data types
 * and provider metadata) by turning a collection name and a restriction array into a DataTable.
 * GetSchemaTable first checks whether the collection needs a connection and how many restrictions
 * it accepts, then dispatches to one Get* method per collection. Most of these methods map
 * positional restrictions to column filters and call QueryTable, which runs a parameterised SELECT
 * against a sys_* table through a lazily created session. The rest build rows in memory and wrap
 * them with CreateStaticResult. Three static caches (collection definitions, the data-source
 * information row and the data-type rows) are built on first use and then shared by every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace QueryEngine
{
	public abstract class SchemaProviderBase : IEventSink2
	{
		public delegate void MessageEventHandler(object sender, MessageEventArgs e);
		/// <summary>
		/// Cached single row for DataSourceInformation. It is static, so it is built once from
		/// whichever instance asks first, and that connection's quote characters and capability
		/// flags are then returned to all later instances.
		/// </summary>
		private static ObjectKindList dataSourceInfoRows;
		/// <summary>
		/// Cached data-type rows, one per type from SchemaHelper2.GetSupportedTypes, filled on the
		/// first DataTypes request and reused afterwards.
		/// </summary>
		private static ObjectKindList dataTypeRows;
		/// <summary>
		/// Collections that can be served without an open connection; RequiresConnection returns
		/// false only for these four names.
		/// </summary>
		private static string[] offlineCollections;
		/// <summary>
		/// Lazily built list of NamedColumnSet entries. It alone decides which collection names are
		/// accepted and how many restrictions each allows, and it supplies the MetaDataCollections
		/// and Restrictions rows.
		/// </summary>
		private static ObjectKindList collectionDefinitions;
		/// <summary>
		/// Receives messages relayed by IEventSink2.OnMessage; while it is null, incoming messages
		/// are dropped.
		/// </summary>
		internal MessageEventHandler messageHandler
		{
			get;
			set;
		}

		/// <summary>
		/// Created on the first GetSession call from connection.CreateProvider and reused for every
		/// later command of this instance.
		/// </summary>
		private IFilterFactory session
		{
			get;
			set;
		}

		/// <summary>
		/// Used for all traces, settings lookups, commands and result wrapping. GetSchemaTable
		/// refuses connection-bound collections while IsConnected returns false.
		/// </summary>
		internal ConnectionBase connection
		{
			get;
			set;
		}

		internal abstract string GetDataSourceProductName();

		internal abstract string GetDataSourceProductVersion();

		public SchemaProviderBase()
		{
			this.connection = new DefaultCommandContext("Excel Add-In");
		}

		/// <summary>
		/// Only the offline collection list is prepared here; the other static caches are filled
		/// lazily by their getters.
		/// </summary>
		static SchemaProviderBase()
		{
			SchemaProviderBase.offlineCollections = new string[]
			{
				SchemaCollectionNames.DataSourceInformation, 
				SchemaCollectionNames.ConnectionProperties, 
				SchemaCollectionNames.Restrictions, 
				SchemaCollectionNames.MetaDataCollections
			};
		}

		/// <summary>
		/// Flattens the parameters of the last result held by the connection's lifecycle handler
		/// into name-to-text pairs. With no handler or no results, the table comes back empty. A
		/// name with one value is stored under itself, and a name with several values is stored
		/// under name#1, name#2 and so on.
		/// </summary>
		internal System.Collections.Hashtable BuildRowTable()
		{
			System.Collections.Hashtable table = new System.Collections.Hashtable();
			ResultContext resultContext = this.connection.GetLifecycleHandler();
			ResultList<IRequestParameters> results = (resultContext == null) ? null : resultContext.GetResults();
			if (results != null && results.Count != 0)
			{
				// Only the last result's parameters are read; earlier results are ignored.
				IRequestParameters parameters = results[results.Count - 1];
				ObjectKindList prefixes = ((DataRow2)parameters).l().h();
				List<string> list = new List<string>(parameters.GetNames());
				string[] array = parameters.GetNames();
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					// Splits on the first colon: "x:Id" gives prefix "x" and alias "Id". The alias
					// is kept only when the prefix is in the list taken through the DataRow2 view,
					// and a name without a colon gets no alias.
					int num = text.IndexOf(":");
					string alias = null;
					string prefix = null;
					if (num > -1)
					{
						prefix = text.Substring(0, num);
						alias = text.Substring(num + 1);
						if (!prefixes.Contains(prefix))
						{
							alias = null;
						}
					}
					// Example: "x:Id" with two values, a listed prefix and no plain "Id" parameter
					// yields Id#1, x:Id#1, Id#2 and x:Id#2. Hashtable.Add throws on a repeated
					// key, so two prefixed names with the same alias (such as a:Id and b:Id, both
					// single-valued) raise an ArgumentException.
					for (int j = 0; j < parameters.GetCount(text); j++)
					{
						if (parameters.GetCount(text) == 1)
						{
							// The alias entry is skipped when a parameter already carries the
							// alias as its own full name, so that parameter's plain entry is not
							// shadowed.
							if (alias != null && !list.Contains(alias))
							{
								table.Add(alias, parameters.GetTextAt(text, j));
							}
							table.Add(text, parameters.GetTextAt(text, j));
						}
						else
						{
							if (alias != null && !list.Contains(alias))
							{
								table.Add(alias + "#" + (j + 1), parameters.GetTextAt(text, j));
							}
							table.Add(text + "#" + (j + 1), parameters.GetTextAt(text, j));
						}
					}
				}
				return table;
			}
			return table;
		}

		/// <summary>
		/// Entry point for every schema collection. The connection check and ValidateRestrictions
		/// run before the try block, so their exceptions are not wrapped. Validation sees the
		/// caller's array before a null or empty one is replaced by a single null entry, so
		/// collections that allow zero restrictions are not rejected for that placeholder.
		/// </summary>
		internal DataTable GetSchemaTable(string collectionName, string[] restrictions)
		{
			// Example: DataSourceInformation or Restrictions work while disconnected, but Tables
			// throws error 201.
			if (SchemaProviderBase.RequiresConnection(collectionName) && !this.connection.IsConnected())
			{
				throw BingErrorMessages.CreateDbException(201, null, new object[0]);
			}
			this.ValidateRestrictions(collectionName, restrictions);
			IRowSet rows = null;
			// After this step the array always has at least one element, so the Get* methods can
			// read restrictions[0] without a length check; {null} means no filter.
			if (restrictions == null || restrictions.Length == 0)
			{
				string[] array = new string[1];
				restrictions = array;
			}
			DataTable result;
			try
			{
				// The fifteen names tested here are the fifteen defined in
				// GetCollectionDefinitions. If none matches, or the chosen getter returns null, an
				// empty DataTable is returned.
				if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Columns))
				{
					rows = this.GetColumns(restrictions);
				}
				else
				{
					if (MetadataHelper.HX(collectionName, SchemaCollectionNames.ConnectionProperties))
					{
						rows = this.GetConnectionProperties();
					}
					else
					{
						if (MetadataHelper.HX(collectionName, SchemaCollectionNames.DataSourceInformation))
						{
							rows = this.GetDataSourceInformation();
						}
						else
						{
							if (MetadataHelper.HX(collectionName, SchemaCollectionNames.DataTypes))
							{
								rows = this.GetDataTypes();
							}
							else
							{
								if (MetadataHelper.HX(collectionName, SchemaCollectionNames.ForeignKeys))
								{
									rows = this.GetForeignKeys(restrictions);
								}
								else
								{
									if (MetadataHelper.HX(collectionName, SchemaCollectionNames.IndexColumns))
									{
										rows = this.GetIndexColumns(restrictions);
									}
									else
									{
										if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Indexes))
										{
											rows = this.GetIndexes(restrictions);
										}
										else
										{
											if (MetadataHelper.HX(collectionName, SchemaCollectionNames.MetaDataCollections))
											{
												rows = this.GetMetadataCollections();
											}
											else
											{
												if (MetadataHelper.HX(collectionName, SchemaCollectionNames.ProcedureParameters))
												{
													rows = this.GetProcedureParameters(restrictions);
												}
												else
												{
													if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Procedures))
													{
														rows = this.GetProcedures(restrictions);
													}
													else
													{
														if (MetadataHelper.HX(collectionName, SchemaCollectionNames.ReservedWords))
														{
															rows = this.GetReservedWords();
														}
														else
														{
															if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Tables))
															{
																rows = this.GetTables(restrictions);
															}
															else
															{
																if (MetadataHelper.HX(collectionName, SchemaCollectionNames.ViewColumns))
																{
																	rows = this.GetViewColumns(restrictions);
																}
																else
																{
																	if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Views))
																	{
																		rows = this.GetViews(restrictions);
																	}
																	else
																	{
																		if (MetadataHelper.HX(collectionName, SchemaCollectionNames.Restrictions))
																		{
																			rows = this.GetRestrictions();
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
				if (rows == null)
				{
					result = new DataTable();
				}
				else
				{
					result = SchemaHelper2.BuildDataTableFromReader(rows, collectionName);
				}
			}
			catch (Exception ex)
			{
				// Any failure while fetching or converting rows is rethrown through
				// BingErrorMessages.Wrap.
				throw BingErrorMessages.Wrap(ex);
			}
			return result;
		}

		/// <summary>
		/// Builds a statement on the cached session for the current connection; every query in this
		/// class passes kind 1.
		/// </summary>
		internal QueryStatement CreateCommand(int kind, string sql)
		{
			QueryStatement result = this.GetSession().CreateFilter(this.connection, kind, sql);
			return result;
		}

		internal IFilterFactory GetSession()
		{
			if (this.session == null)
			{
				this.session = this.connection.CreateProvider();
			}
			IFilterFactory result = this.session;
			return result;
		}

		internal ConnectionBase GetConnection()
		{
			ConnectionBase result = this.connection;
			return result;
		}

		/// <summary>
		/// With up to three restrictions, only the first is used, as the table name. With exactly
		/// four, the first three become catalog, schema and table, and the fourth (column)
		/// restriction is not applied. ValidateRestrictions caps the count at four.
		/// </summary>
		private IRowSet GetColumns(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
			string tableName = null;
			string tableSchema = null;
			string catalog = null;
			if (restrictions.Length < 4)
			{
				tableName = restrictions[0];
			}
			else
			{
				if (restrictions.Length == 4)
				{
					catalog = restrictions[0];
					tableSchema = restrictions[1];
					tableName = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"TABLE_CATALOG",
				"TABLE_SCHEMA",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				catalog,
				tableSchema,
				tableName
			};
			IRowSet result = this.QueryTable("sys_tablecolumns", array, values, SchemaHelper2.ColumnsSchemaMapping);
			return result;
		}

		/// <summary>
		/// Delegates to GetTablesOrViews, which also reads an optional fourth restriction as the
		/// table type.
		/// </summary>
		private IRowSet GetTables(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetTables(" + this.FormatRestrictions(restrictions) + ")", 5);
			IRowSet result = this.GetTablesOrViews(restrictions, SchemaHelper2.TablesSchemaMapping);
			return result;
		}

		/// <summary>
		/// With fewer than three restrictions, the first is the view name. With three or four, the
		/// first three become catalog, schema and view, and any fourth value is ignored.
		/// </summary>
		private IRowSet GetViews(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetViews(" + this.FormatRestrictions(restrictions) + ")", 5);
			string tableName = null;
			string tableSchema = null;
			string catalog = null;
			if (restrictions.Length < 3)
			{
				tableName = restrictions[0];
			}
			else
			{
				if (restrictions.Length >= 3)
				{
					catalog = restrictions[0];
					tableSchema = restrictions[1];
					tableName = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"TABLE_CATALOG",
				"TABLE_SCHEMA",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				catalog,
				tableSchema,
				tableName
			};
			IRowSet result = this.QueryTable("sys_views", array, values, SchemaHelper2.ViewsSchemaMapping);
			return result;
		}

		/// <summary>
		/// With fewer than three restrictions, the first is the procedure name; with exactly three,
		/// they become catalog, schema and name.
		/// </summary>
		private IRowSet GetProcedures(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetProcedures(" + this.FormatRestrictions(restrictions) + ")", 5);
			string procedureName = null;
			string procedureSchema = null;
			string catalog = null;
			if (restrictions.Length < 3)
			{
				procedureName = restrictions[0];
			}
			else
			{
				if (restrictions.Length == 3)
				{
					catalog = restrictions[0];
					procedureSchema = restrictions[1];
					procedureName = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"PROCEDURE_CATALOG",
				"PROCEDURE_SCHEMA",
				"PROCEDURE_NAME"
			};
			string[] values = new string[]
			{
				catalog,
				procedureSchema,
				procedureName
			};
			IRowSet result = this.QueryTable("sys_procedures", array, values, SchemaHelper2.ProcedureSchemaMapping);
			return result;
		}

		/// <summary>
		/// Only the procedure name filters: the single restriction, or the third of three. With two
		/// restrictions, value stays null, so QueryTable applies no filter and every parameter row
		/// is read. The raw rows are then merged so each specific-name/routine-name pair appears
		/// once.
		/// </summary>
		private IRowSet GetProcedureParameters(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetProcedureParameters(" + this.FormatRestrictions(restrictions) + ")", 5);
			string value = null;
			if (restrictions.Length == 1)
			{
				value = restrictions[0];
			}
			else
			{
				if (restrictions.Length == 3)
				{
					value = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"ProcedureName"
			};
			string[] values = new string[]
			{
				value
			};
			IRowSet result;
			IRowSet rows = this.QueryTable("sys_procedureparameters", array, values, SchemaHelper2.ProcedureParametersMapping);
			if (rows == null)
			{
				result = rows;
			}
			else
			{
				ColumnInfo[] columns = rows.GetColumns();
				if (columns == null)
				{
					result = rows;
				}
				else
				{
					RowCollector collector = new RowCollector(rows.GetColumns());
					if (rows != null)
					{
						System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
						// Reads rows for as long as IsAtEnd returns true, taking values from the
						// current row through GetValueAt and GetValue.
						while (rows.IsAtEnd())
						{
							string routineName = ((string)rows.GetValueAt(SchemaHelper2.RoutineNameIndex, 16)).ToUpperInvariant();
							string specificName = ((string)rows.GetValueAt(SchemaHelper2.SpecificNameIndex, 16)).ToUpperInvariant();
							// The key is built from uppercased names, so names that differ only in
							// case collapse into one entry. Example: SP1/PROC with IN, then
							// sp1/proc with OUT, gives one row whose two entries are set to INOUT.
							string key = specificName + "," + routineName;
							if (hashtable.ContainsKey(key))
							{
								ObjectKindList row = (ObjectKindList)hashtable[key];
								string mode = (string)rows.GetValueAt(SchemaHelper2.RoutineSchemaIndex, 16);
								string existingMode = (string)row.I(SchemaHelper2.RoutineSchemaIndex);
								// The value at RoutineSchemaIndex is compared as the direction.
								// Only an IN/OUT pair, in either order, triggers the INOUT
								// rewrite; other repeats of a key are dropped.
								if ((MetadataHelper.HX(mode, "IN") && MetadataHelper.HX(existingMode, "OUT")) || (MetadataHelper.HX(mode, "OUT") && MetadataHelper.HX(existingMode, "IN")))
								{
									row.n(SchemaHelper2.RoutineSchemaIndex, "INOUT");
									row.n(SchemaHelper2.ModeIndex, "INOUT");
								}
							}
							else
							{
								// On the first occurrence, every column is copied into a new row,
								// which is remembered by key and added to the collector, so the
								// output keeps first-seen order.
								ObjectKindList row = new ObjectKindList();
								for (int i = 0; i < columns.Length; i++)
								{
									row.Add(rows.GetValue(i));
								}
								hashtable.Add(key, row);
								collector.G(row);
							}
						}
					}
					result = collector;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs SELECT * FROM tableName with one equality filter per non-empty value and wraps the
		/// rows in a DataReaderAdapter whose column metadata comes from fields. sqlComment is not
		/// executed here; it only seeds the CacheQuery that describes the result as Label-as-Name
		/// columns. Null keys or null values mean no WHERE clause.
		/// </summary>
		private IRowSet QueryTable(string tableName, string[] keys, string[] values, FieldSpec[] fields)
		{
			ResultList<QueryParameter> parameters = new ResultList<QueryParameter>();
			string sql = "SELECT * FROM " + tableName + " ";
			string sqlComment = "SELECT " + this.BuildSelectList(fields) + " FROM " + tableName + " ";
			if (keys != null && values != null)
			{
				// A length mismatch raises error 500 before any SQL is built or run.
				if (values.Length != keys.Length)
				{
					throw BingErrorMessages.CreateDbException(500, BingErrorMessages.Format("Invalid parameters.", new object[0]), new object[0]);
				}
				bool flag = true;
				int[] array = this.MapColumnIndexes(fields, keys);
				// Parameters are numbered by position rather than by count, so skipped values
				// leave gaps. Example: keys TABLE_CATALOG, TABLE_SCHEMA and TABLE_NAME with values
				// null, "dbo" and "T" give WHERE TABLE_SCHEMA=@p1 AND TABLE_NAME=@p2, binding p1
				// and p2 only.
				for (int i = 0; i < keys.Length; i++)
				{
					if (!string.IsNullOrEmpty(values[i]))
					{
						string text = keys[i];
						// A key that MapColumnIndexes matched to a field is replaced by that
						// field's Label; otherwise the key text is used as the column name.
						if (array[i] != -1)
						{
							text = fields[array[i]].Label;
						}
						if (flag)
						{
							sql = sql + " WHERE " + text + "=@p" + i;
							flag = false;
						}
						else
						{
							sql = sql + " AND " + text + "=@p" + i;
						}
						parameters.Add(new QueryParameter("p" + i, values[i]));
					}
				}
			}
			QueryStatement statement = this.CreateCommand(1, sql);
			statement.SetParameters(parameters);
			IRowSet rows = statement.ExecuteWithParameters(statement.GetParameters());
			CacheQuery query = CacheQuery.h(sqlComment);
			query.T().Qb(new ParameterDescriptorBuilder(this.connection, fields));
			DataReaderAdapter result = new DataReaderAdapter(rows, query.T(), this.connection);
			return result;
		}

		/// <summary>
		/// Returns, as text, the first column of the row read when IsAtEnd returns true. A null
		/// value or no such row yields an empty string, so callers can use Contains without null
		/// checks.
		/// </summary>
		private string ExecuteScalar(string sql)
		{
			QueryStatement statement = this.CreateCommand(1, sql);
			IRowSet rows = statement.ExecuteWithParameters(statement.GetParameters());
			string result;
			if (rows.IsAtEnd())
			{
				object obj = rows.GetValue(0);
				if (obj == null)
				{
					result = "";
				}
				else
				{
					result = obj.ToString();
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Looks up collectionName among the definitions. The loop does not stop at a match, so the
		/// last matching definition sets the limit. Throws error 500 when the name is unknown or
		/// when more restrictions are given than the definition lists, such as four for Procedures,
		/// which allows three. A null array, or one at or below the limit, passes.
		/// </summary>
		private void ValidateRestrictions(string collectionName, string[] restrictions)
		{
			// Called for its side effect: it makes sure the static definitions exist before they
			// are enumerated.
			this.GetCollectionDefinitions();
			bool flag = false;
			int num = -1;
			System.Collections.IEnumerator enumerator = SchemaProviderBase.collectionDefinitions.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					NamedColumnSet definition = (NamedColumnSet)enumerator.Current;
					if (MetadataHelper.HX(definition.p, collectionName))
					{
						flag = true;
						num = definition.X.Length;
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			if (!flag)
			{
				throw BingErrorMessages.CreateDbException(500, string.Format("The requested collection ({0}) is not defined.", collectionName), new object[0]);
			}
			if (restrictions != null && restrictions.Length > num)
			{
				throw BingErrorMessages.CreateDbException(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName), new object[0]);
			}
		}

		/// <summary>
		/// With fewer than three restrictions, the first is the table name; with three or more, the
		/// first three become catalog, schema and table. A fourth restriction chooses the source
		/// table. Callers must pass a non-null array, as GetSchemaTable does, because
		/// restrictions.Length is read outside the null check.
		/// </summary>
		private IRowSet GetTablesOrViews(string[] restrictions, FieldSpec[] fields)
		{
			string catalog = null;
			string tableSchema = null;
			string tableName = null;
			if (restrictions != null && restrictions.Length > 0)
			{
				string[] array = new string[4];
				restrictions.CopyTo(array, 0);
				if (restrictions.Length < 3)
				{
					tableName = array[0];
				}
				else
				{
					catalog = restrictions[0];
					tableSchema = restrictions[1];
					tableName = restrictions[2];
				}
			}
			int index = 0;
			if (restrictions.Length > 3)
			{
				if (restrictions[3] == null)
				{
					index = 0;
				}
				else
				{
					// TABLE or BASE TABLE (in any case) selects sys_tables, VIEW selects
					// sys_views, and null keeps the combined sys_tablesviews. Any other type text
					// returns all of sys_tables with no filter at all.
					if (string.Compare("TABLE", restrictions[3], true) == 0 || string.Compare("BASE TABLE", restrictions[3], true) == 0)
					{
						index = 1;
					}
					else
					{
						if (string.Compare("VIEW", restrictions[3], true) == 0)
						{
							index = 2;
						}
						else
						{
							return this.QueryTable("sys_tables", null, null, fields);
						}
					}
				}
			}
			string[] array2 = new string[]
			{
				"TABLE_CATALOG",
				"TABLE_SCHEMA",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				catalog,
				tableSchema,
				tableName
			};
			int num = index;
			IRowSet result;
			switch (num)
			{
			// With no type given, the filtered rows are passed to a TableCollection through G, and
			// that collection is returned.
			case 0:
			{
				TableCollection tablesAndViews = new TableCollection();
				tablesAndViews.G(this.QueryTable("sys_tablesviews", array2, values, fields));
				result = tablesAndViews;
				break;
			}
			case 1:
				result = this.QueryTable("sys_tables", array2, values, fields);
				break;
			case 2:
				result = this.QueryTable("sys_views", array2, values, fields);
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		/// <summary>
		/// Same restriction handling as GetColumns: up to three restrictions supply only the table
		/// name, and four supply catalog, schema and table, with the column restriction not
		/// applied.
		/// </summary>
		private IRowSet GetViewColumns(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetViewColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
			string tableName = null;
			string tableSchema = null;
			string catalog = null;
			if (restrictions.Length < 4)
			{
				tableName = restrictions[0];
			}
			else
			{
				if (restrictions.Length == 4)
				{
					catalog = restrictions[0];
					tableSchema = restrictions[1];
					tableName = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"TABLE_CATALOG",
				"TABLE_SCHEMA",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				catalog,
				tableSchema,
				tableName
			};
			IRowSet result = this.QueryTable("sys_viewcolumns", array, values, SchemaHelper2.ViewColumnsSchemaMapping);
			return result;
		}

		/// <summary>
		/// Builds the 22-value row on the first call only. Building it runs four sys_sqlinfo
		/// lookups through ExecuteScalar and reads settings from this instance's connection. Values
		/// follow the column order of ExtendedColumnsDefinition.
		/// </summary>
		private IRowSet GetDataSourceInformation()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetDataSourceInformation()", 5);
			if (SchemaProviderBase.dataSourceInfoRows == null)
			{
				ObjectKindList row = new ObjectKindList();
				row.Add("false");
				row.Add("true");
				row.Add(this.GetQuoteOpenChar());
				row.Add(this.GetQuoteCloseChar());
				row.Add("@");
				row.Add("true");
				row.Add("false");
				row.Add("false");
				row.Add("false");
				row.Add("false");
				row.Add("false");
				row.Add("false");
				row.Add("false");
				row.Add(this.GetSupportedJoinOperators());
				// Identifier pattern: the first character is a letter, underscore, @ or #,
				// followed by letters, digits, the fullwidth low line, _, @, # or $, and the match
				// ends at whitespace or end of text.
				row.Add("^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)");
				string text = null;
				if (this.connection != null)
				{
					text = this.connection.GetStringSetting("DSIParameterNamePattern");
				}
				// An empty or missing DSIParameterNamePattern setting falls back to "{0}".
				row.Add(string.IsNullOrEmpty(text) ? "{0}" : text);
				row.Add("180");
				row.Add(this.GetDataSourceProductName());
				row.Add(this.GetDataSourceProductVersion());
				row.Add("1");
				row.Add(this.GetGroupByBehavior());
				row.Add(ConnectorRegistry.Settings.s(SettingKey.SqlDialect, "Sqlite"));
				// Wrapped in a one-row list because CreateStaticResult expects a list of rows.
				ObjectKindList rows = new ObjectKindList();
				rows.Add(row);
				SchemaProviderBase.dataSourceInfoRows = rows;
			}
			IRowSet result = this.CreateStaticResult(SchemaHelper2.ExtendedColumnsDefinition, SchemaProviderBase.dataSourceInfoRows);
			return result;
		}

		/// <summary>
		/// One row per collection definition, rebuilt on each call from the cached definitions.
		/// </summary>
		private IRowSet GetMetadataCollections()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetMetadataCollection()", 5);
			IRowSet result = this.CreateStaticResult(SchemaHelper2.DataSourceInfoDefinition, this.GetMetadataCollectionRows());
			return result;
		}

		/// <summary>
		/// One row per restriction column of every definition, rebuilt on each call.
		/// </summary>
		private IRowSet GetRestrictions()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetRestrictions()", 5);
			IRowSet result = this.CreateStaticResult(SchemaHelper2.RestrictionsDefinition, this.GetRestrictionRows());
			return result;
		}

		/// <summary>
		/// Uses the table/view path with the indexes field mapping, so a fourth restriction is read
		/// as a table type, as in GetTables.
		/// </summary>
		private IRowSet GetIndexes(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetIndexes(" + this.FormatRestrictions(restrictions) + ")", 5);
			IRowSet result = this.GetTablesOrViews(restrictions, SchemaHelper2.IndexesSchemaMapping);
			return result;
		}

		/// <summary>
		/// Reads key columns from sys_tablecolumns: the IS_KEY filter is always "TRUE", followed by
		/// catalog, schema and table. With fewer than three restrictions, only the table name
		/// filters; with three to five, only the first three are used.
		/// </summary>
		private IRowSet GetIndexColumns(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetIndexColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
			string tableName = null;
			string tableSchema = null;
			string text = null;
			if (restrictions != null && restrictions.Length > 0)
			{
				string[] array = new string[restrictions.Length];
				restrictions.CopyTo(array, 0);
				if (restrictions.Length < 3)
				{
					tableName = array[0];
				}
				else
				{
					text = restrictions[0];
					tableSchema = restrictions[1];
					tableName = restrictions[2];
				}
			}
			string[] array2 = new string[]
			{
				"IS_KEY",
				"TABLE_CAT",
				"TABLE_SCHEM",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				"TRUE",
				text,
				tableSchema,
				tableName
			};
			IRowSet result = this.QueryTable("sys_tablecolumns", array2, values, SchemaHelper2.PrimaryKeysSchemaMapping);
			return result;
		}

		/// <summary>
		/// Reads rows of sys_keycolumns whose IS_FOREIGNKEY is "TRUE". Fewer than three
		/// restrictions supply only the table name; exactly three supply catalog, schema and table.
		/// </summary>
		private IRowSet GetForeignKeys(string[] restrictions)
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetForeignKeys(" + this.FormatRestrictions(restrictions) + ")", 5);
			string pkTableName = null;
			string tableSchema = null;
			string kCatalogName = null;
			if (restrictions.Length < 3)
			{
				pkTableName = restrictions[0];
			}
			else
			{
				if (restrictions.Length == 3)
				{
					kCatalogName = restrictions[0];
					tableSchema = restrictions[1];
					pkTableName = restrictions[2];
				}
			}
			string[] array = new string[]
			{
				"IS_FOREIGNKEY",
				"TABLE_CAT",
				"TABLE_SCHEM",
				"TABLE_NAME"
			};
			string[] values = new string[]
			{
				"TRUE",
				kCatalogName,
				tableSchema,
				pkTableName
			};
			IRowSet result = this.QueryTable("sys_keycolumns", array, values, SchemaHelper2.ForeignKeysSchemaMapping);
			return result;
		}

		private IRowSet GetDataTypes()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetDataTypes()", 5);
			// Built once per process from the supported type list; later calls reuse the same
			// rows.
			if (SchemaProviderBase.dataTypeRows == null)
			{
				ObjectKindList rows = new ObjectKindList();
				Type[] array = SchemaHelper2.GetSupportedTypes();
				for (int i = 0; i < array.Length; i++)
				{
					Type type = array[i];
					rows.Add(this.CreateDataTypeRow(type));
				}
				SchemaProviderBase.dataTypeRows = rows;
			}
			IRowSet result = this.CreateStaticResult(SchemaHelper2.DataTypesSchemaDefinition, SchemaProviderBase.dataTypeRows);
			return result;
		}

		/// <summary>
		/// No words are listed, so the result has the ReservedWords columns and zero rows.
		/// </summary>
		private IRowSet GetReservedWords()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetReservedWords()", 5);
			IRowSet result = this.CreateStaticResult(SchemaHelper2.ReservedWordsDefinition, new ObjectKindList());
			return result;
		}

		/// <summary>
		/// Returns every row of sys_connection_props, unfiltered.
		/// </summary>
		private IRowSet GetConnectionProperties()
		{
			this.connection.WriteTrace("ADOConnectionImpl.GetConnectionProperties()", 5);
			IRowSet result = this.QueryTable("sys_connection_props", null, null, SchemaHelper2.ProviderOptionsDefinition);
			return result;
		}

		/// <summary>
		/// Starts from Supported and adds a flag for each marker found by a case-sensitive
		/// substring search in the GROUP_BY value. Example: "NO_RELATION" gives
		/// Supported|Unrelated, and an empty answer leaves only Supported.
		/// </summary>
		private int GetGroupByBehavior()
		{
			IdentifierCapabilities behavior = IdentifierCapabilities.Supported;
			string text = this.ExecuteScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'GROUP_BY'");
			if (text.Contains("NO_RELATION"))
			{
				behavior |= IdentifierCapabilities.Unrelated;
			}
			if (text.Contains("EQUALS_SELECT"))
			{
				behavior |= IdentifierCapabilities.ExactMatch;
			}
			return (int)behavior;
		}

		/// <summary>
		/// Example: "LEFT,FULL" gives LeftOuter|FullOuter, and an empty answer gives None (0).
		/// Because matching is by substring, any value containing LEFT sets that flag.
		/// </summary>
		private int GetSupportedJoinOperators()
		{
			OuterJoinCapabilities joins = OuterJoinCapabilities.None;
			string text = this.ExecuteScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'OJ_CAPABILITIES'");
			if (text.Contains("LEFT"))
			{
				joins |= OuterJoinCapabilities.LeftOuter;
			}
			if (text.Contains("RIGHT"))
			{
				joins |= OuterJoinCapabilities.RightOuter;
			}
			if (text.Contains("FULL"))
			{
				joins |= OuterJoinCapabilities.FullOuter;
			}
			if (text.Contains("INNER"))
			{
				joins |= OuterJoinCapabilities.Inner;
			}
			return (int)joins;
		}

		/// <summary>
		/// Empty when sys_sqlinfo has no value for the opening quote character.
		/// </summary>
		private string GetQuoteOpenChar()
		{
			string result = this.ExecuteScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
			return result;
		}

		/// <summary>
		/// Empty when sys_sqlinfo has no value for the closing quote character.
		/// </summary>
		private string GetQuoteCloseChar()
		{
			string result = this.ExecuteScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
			return result;
		}

		/// <summary>
		/// Wraps in-memory rows as a reader. It builds one ColumnInfo per field, named by the
		/// field's Name, with a type name derived from its Scale through
		/// SchemaHelper2.GetSqlTypeName. It also builds a CacheQuery from a SELECT over
		/// TABLE_EMPTY, which this method does not execute. Each element of rows must be an
		/// ObjectKindList whose values line up with fields.
		/// </summary>
		private DataReaderAdapter CreateStaticResult(FieldSpec[] fields, ObjectKindList rows)
		{
			DataReaderAdapter result;
			try
			{
				ColumnInfo[] columns = new ColumnInfo[fields.Length];
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append("SELECT ");
				for (int i = 0; i < fields.Length; i++)
				{
					if (i > 0)
					{
						stringBuilder.Append(", ");
					}
					stringBuilder.Append(fields[i].Name);
					columns[i] = new ColumnInfo(-1, "", "", "", "", "", fields[i].Name, fields[i].Name, fields[i].Scale, 2000, 0, 0, SchemaHelper2.GetSqlTypeName(fields[i].Scale, ""), false, false, false, true, true, false, false, null, null, null);
				}
				stringBuilder.Append(" FROM TABLE_EMPTY");
				CacheQuery query = CacheQuery.h(stringBuilder.ToString());
				query.B().Qb(new ParameterDescriptorBuilder(this.connection, fields));
				RowCollector collector = new RowCollector(columns);
				System.Collections.IEnumerator enumerator = rows.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object row = enumerator.Current;
						collector.G((ObjectKindList)row);
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				result = new DataReaderAdapter(collector, query.T(), this.connection);
			}
			catch (Exception ex)
			{
				throw BingErrorMessages.Wrap(ex);
			}
			return result;
		}

		/// <summary>
		/// Copies the strings, in order, into a new row; used for the MetaDataCollections and
		/// Restrictions rows.
		/// </summary>
		private ObjectKindList CreateRow(string[] values)
		{
			ObjectKindList row = new ObjectKindList();
			for (int i = 0; i < values.Length; i++)
			{
				row.Add(values[i]);
			}
			ObjectKindList result = row;
			return result;
		}

		/// <summary>
		/// Example: a field with Label TBL_NAME and Name TABLE_NAME gives "TBL_NAME as TABLE_NAME",
		/// and entries are joined by commas without spaces.
		/// </summary>
		private string BuildSelectList(FieldSpec[] fields)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			FieldSpec[] array = fields;
			for (int i = 0; i < array.Length; i++)
			{
				FieldSpec field = array[i];
				if (stringBuilder.Length != 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(field.Label + " as " + field.Name);
			}
			string result = stringBuilder.ToString();
			return result;
		}

		/// <summary>
		/// For each key, returns the index of the field whose Name matches through
		/// MetadataHelper.HX, or -1 if none does. When several fields match, the last one wins.
		/// </summary>
		private int[] MapColumnIndexes(FieldSpec[] fields, string[] keys)
		{
			int[] array = new int[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				array[i] = -1;
				for (int j = 0; j < fields.Length; j++)
				{
					if (MetadataHelper.HX(keys[i], fields[j].Name))
					{
						array[i] = j;
					}
				}
			}
			int[] result = array;
			return result;
		}

		/// <summary>
		/// Example: {null, "dbo"} becomes null,'dbo'. The result appears only in trace text at
		/// level 5.
		/// </summary>
		private string FormatRestrictions(string[] restrictions)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			string[] array = restrictions;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				if (stringBuilder.Length != 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append((text == null) ? "null" : ("'" + text + "'"));
			}
			string result = stringBuilder.ToString();
			return result;
		}

		/// <summary>
		/// Builds a 22-value row for one CLR type; the flags are bool.ToString text
		/// ("True"/"False") alongside literal "TRUE" entries. Example: int gives Int32, its
		/// IntParser.G code and System.Int32, then True (non-string), True (primitive or string),
		/// True (non-object) and False (unsigned), with no quote characters. String gives False,
		/// True, True, False and a single quote as both prefix and suffix.
		/// </summary>
		private ObjectKindList CreateDataTypeRow(Type type)
		{
			return new ObjectKindList
			{
				type.Name,
				(int)IntParser.G(type),
				null,
				null,
				null,
				type.ToString(),
				null,
				"TRUE",
				null,
				null,
				(type != typeof(string)).ToString(),
				null,
				(type.IsPrimitive || type == typeof(string)).ToString(),
				null,
				"TRUE",
				string.Concat(new object[]
				{
					(type != typeof(object))
				}),
				null,
				(type == typeof(byte) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)).ToString(),
				(type == typeof(string)) ? "'" : null,
				(type == typeof(string)) ? "'" : null,
				null,
				null
			};
		}

		/// <summary>
		/// Fifteen definitions, each pairing a collection name with its ordered restriction
		/// columns. The array length is the maximum restriction count ValidateRestrictions allows:
		/// Tables 4, Procedures 3, IndexColumns 5, and zero for the metadata-only collections. A
		/// collection added here without a branch in GetSchemaTable would pass validation and
		/// return an empty DataTable.
		/// </summary>
		private ObjectKindList GetCollectionDefinitions()
		{
			if (SchemaProviderBase.collectionDefinitions == null)
			{
				ObjectKindList definitions = new ObjectKindList();
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.DataSourceInformation, new ColumnInfo2[0]));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Tables, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("TableType", 3)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.DataTypes, new ColumnInfo2[0]));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.ReservedWords, new ColumnInfo2[0]));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.ConnectionProperties, new ColumnInfo2[0]));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Columns, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("Column", 3)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Views, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("TableType", 3)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.ViewColumns, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("Column", 3)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Procedures, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Name", 2)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.ProcedureParameters, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Name", 2)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Indexes, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("Name", 3)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.IndexColumns, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2),
					new ColumnInfo2("TableUniqueKey", 3),
					new ColumnInfo2("Name", 4)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.ForeignKeys, new ColumnInfo2[]
				{
					new ColumnInfo2("Catalog", 0),
					new ColumnInfo2("Schema", 1),
					new ColumnInfo2("Table", 2)
				}));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.MetaDataCollections, new ColumnInfo2[0]));
				definitions.Add(new NamedColumnSet(SchemaCollectionNames.Restrictions, new ColumnInfo2[0]));
				SchemaProviderBase.collectionDefinitions = definitions;
			}
			ObjectKindList result = SchemaProviderBase.collectionDefinitions;
			return result;
		}

		/// <summary>
		/// Each row holds the collection name followed by its restriction count, written twice.
		/// </summary>
		private ObjectKindList GetMetadataCollectionRows()
		{
			this.GetCollectionDefinitions();
			ObjectKindList rows = new ObjectKindList();
			System.Collections.IEnumerator enumerator = SchemaProviderBase.collectionDefinitions.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					NamedColumnSet definition = (NamedColumnSet)enumerator.Current;
					rows.Add(this.CreateRow(new string[]
					{
						definition.p,
						definition.X.Length.ToString(),
						definition.X.Length.ToString()
					}));
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			ObjectKindList result = rows;
			return result;
		}

		/// <summary>
		/// One row per restriction column: collection name, restriction Name, TypeName and Size.
		/// Collections with no restrictions add nothing, and IndexColumns adds five rows.
		/// </summary>
		private ObjectKindList GetRestrictionRows()
		{
			this.GetCollectionDefinitions();
			ObjectKindList rows = new ObjectKindList();
			System.Collections.IEnumerator enumerator = SchemaProviderBase.collectionDefinitions.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					NamedColumnSet definition = (NamedColumnSet)enumerator.Current;
					ColumnInfo2[] restrictionColumns = definition.X;
					int i = 0;
					while (i < restrictionColumns.Length)
					{
						ColumnInfo2 restriction = restrictionColumns[i];
						rows.Add(this.CreateRow(new string[]
						{
							definition.p,
							restriction.Name,
							restriction.TypeName,
							restriction.Size.ToString()
						}));
						i++;
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			ObjectKindList result = rows;
			return result;
		}

		/// <summary>
		/// Compares against offlineCollections with the invariant culture, ignoring case. Any name
		/// not listed, including unknown ones, requires a connection.
		/// </summary>
		private static bool RequiresConnection(string collectionName)
		{
			string[] array = SchemaProviderBase.offlineCollections;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				if (text.Equals(collectionName, System.StringComparison.InvariantCultureIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Relays a message to messageHandler, passing the code and text into MessageEventArgs in
		/// that order; nothing happens when no handler is attached.
		/// </summary>
		void IEventSink2.OnMessage(string message, int code)
		{
			if (this.messageHandler != null)
			{
				this.messageHandler(this, new MessageEventArgs(code, message));
			}
		}
	}
}
