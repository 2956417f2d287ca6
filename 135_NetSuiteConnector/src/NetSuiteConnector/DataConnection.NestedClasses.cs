/*
 * Wraps the connection's schema driver so that metadata queries are logged, timed and reshaped by
 * connection settings, and builds the chain of wrappers that serves those queries.
 * LoggingSchemaReader forwards each schema call to its inner handler. It logs the start, then the
 * result count with elapsed milliseconds or the error, and rewrites rows according to
 * ConnectionSettings. ConnectionSetup stacks LoggingSchemaReader, a metadata cache, a result-set
 * decorator and user-defined views around the base driver, chosen by a flag mask, and caches one
 * chain per mask. CompositeLogger fans schema notifications out to several sinks.
 * ConnectionSettings reads those settings from the connection once and keeps them until Reset.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
	internal partial class DataConnection
	{
		internal sealed partial class LoggingSchemaReader : DelegatingConnectionWrapper, ILookupHandler
		{
			/// <summary>
			/// Logs the request at level 2, forwards it to the inner handler, rewrites catalog,
			/// schema, names and parameter kind per settings, then logs the count and elapsed time
			/// at level 1; on failure it logs the message at level 1 and rethrows the same
			/// exception.
			/// </summary>
			public override ParameterInfo2[] GetProcedureColumns(string catalog, string schema, string procedureName)
			{
				// A null procedure name is shown as "<NULL>" in the log lines and is still passed
				// on unchanged to the inner handler.
				string target = procedureName == null ? "<NULL>" : procedureName;
				this.connection.Log(2, LogCategory.Info, MessageFormatter2.Format("Executing procedure parameters schema query: [{0}]", new object[] { target }), new object[0]);
				// The elapsed time in the success line spans the inner call and the row rewriting,
				// in milliseconds from this reading.
				long started = Clock.CurrentMillis();
				ParameterInfo2[] columns;
				try
				{
					// Rows are replaced in the array returned by the inner handler, not in a copy,
					// so anyone else holding that same array sees the rewritten entries.
					columns = this.GetInnerHandler().GetProcedureColumns(catalog, schema, procedureName);
					// A null result skips rewriting and is logged as 0 results.
					if (columns != null)
					{
						DataConnection.ConnectionSettings settings = this.connection.GetSettings2();
						// When every setting is at its pass-through value (no upper-casing,
						// catalog and schema returned, no out-parameter mapping), no row can
						// change, so the loop is skipped.
						bool unchanged = !settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema && !settings.mapResultColumnsAsOutParameters;
						if (!unchanged)
						{
							for (int i = 0; i < columns.Length; i++)
							{
								ParameterInfo2 column = columns[i];
								string columnCatalog = column.GetCatalog();
								string columnSchema = column.GetSchema();
								string procedure = column.GetProcedureName();
								string columnName = column.GetColumnName();
								int parameterKind = column.GetParameterKind();
								bool changed = false;
								// Catalog and schema are only cleared when present, so a row whose
								// catalog and schema are already null is not marked changed by
								// these two checks.
								if (!settings.returnCatalog && columnCatalog != null)
								{
									columnCatalog = null;
									changed = true;
								}
								if (!settings.returnSchema && columnSchema != null)
								{
									columnSchema = null;
									changed = true;
								}
								// Only parameter kind 6 is touched; any other kind keeps its
								// value.
								if (settings.mapResultColumnsAsOutParameters && parameterKind == 6)
								{
									parameterKind = 4;
									changed = true;
								}
								// Upper-casing marks the row changed even when every value is
								// already upper case, so each row is rebuilt whenever this setting
								// is on.
								if (settings.upperCaseIdentifiers)
								{
									columnCatalog = StringUtil.ToUpper(columnCatalog);
									columnSchema = StringUtil.ToUpper(columnSchema);
									procedure = StringUtil.ToUpper(procedure);
									columnName = StringUtil.ToUpper(columnName);
									changed = true;
								}
								if (changed)
								{
									// The row is rebuilt from the original plus the rewritten
									// values; the original catalog and schema are carried over
									// unmodified, so the untouched names stay available beside the
									// rewritten ones.
									columns[i] = ParameterInfo2.Create(column, column.GetOriginalCatalog(), column.GetOriginalSchema(), columnCatalog, columnSchema, procedure, columnName, parameterKind, column.GetTypeName(), column.GetPrecision(), column.GetLength(), column.GetScale(), column.GetRadix(), column.GetNullable(), column.GetRemarks(), column.GetDefaultValue());
								}
							}
						}
					}
					long finished = Clock.CurrentMillis();
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure parameters schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Success: {0} results ({1} ms)", new object[] { columns == null ? 0 : columns.Length, finished - started })
					}), new object[0]);
				}
				catch (Exception ex)
				{
					// The failure line reuses the "Executed" prefix with an "Error:" suffix, so
					// success and failure of one query share the same leading text in the log.
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure parameters schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Error: {0}", new object[] { StringUtil.GetMessage(ex) })
					}), new object[0]);
					// A bare throw keeps the original exception and stack trace for the caller.
					throw;
				}
				return columns;
			}

			/// <summary>
			/// Same log, forward and rewrite pattern as the other schema methods, applied to
			/// procedure rows; there is no parameter kind here, so only catalog, schema and name
			/// can change.
			/// </summary>
			public override ProcedureInfo2[] GetTypeInfo(string catalog, string schema, string pattern)
			{
				string target = pattern == null ? "<NULL>" : pattern;
				this.connection.Log(2, LogCategory.Info, MessageFormatter2.Format("Executing procedure schema query: [{0}]", new object[] { target }), new object[0]);
				long started = Clock.CurrentMillis();
				ProcedureInfo2[] procedures;
				try
				{
					procedures = this.GetInnerHandler().GetTypeInfo(catalog, schema, pattern);
					if (procedures != null)
					{
						DataConnection.ConnectionSettings settings = this.connection.GetSettings2();
						// Unlike the parameters query, out-parameter mapping plays no part here,
						// so it is left out of the pass-through test.
						bool unchanged = !settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema;
						if (!unchanged)
						{
							int count = procedures.Length;
							for (int i = 0; i < count; i++)
							{
								ProcedureInfo2 procedure = procedures[i];
								string procedureCatalog = procedure.GetCatalog();
								string procedureSchema = procedure.GetSchema();
								string procedureName = procedure.GetName();
								bool changed = false;
								if (!settings.returnCatalog && procedureCatalog != null)
								{
									procedureCatalog = null;
									changed = true;
								}
								if (!settings.returnSchema && procedureSchema != null)
								{
									procedureSchema = null;
									changed = true;
								}
								if (settings.upperCaseIdentifiers)
								{
									procedureCatalog = StringUtil.ToUpper(procedureCatalog);
									procedureSchema = StringUtil.ToUpper(procedureSchema);
									procedureName = StringUtil.ToUpper(procedureName);
									changed = true;
								}
								if (changed)
								{
									// Remarks, result count, procedure type and specific name are
									// copied from the original row unchanged.
									procedures[i] = ProcedureInfo2.Create(procedure, procedureCatalog, procedureSchema, procedureName, procedure.GetRemarks(), procedure.GetResultCount(), procedure.GetProcedureType(), procedure.GetSpecificName());
								}
							}
						}
					}
					long finished = Clock.CurrentMillis();
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Success: {0} results ({1} ms)", new object[] { procedures == null ? 0 : procedures.Length, finished - started })
					}), new object[0]);
				}
				catch (Exception ex)
				{
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Error: {0}", new object[] { StringUtil.GetMessage(ex) })
					}), new object[0]);
					throw;
				}
				return procedures;
			}

			/// <summary>
			/// Mirrors GetProcedureColumns for function columns, but the parameter kind is always
			/// copied as is; mapResultColumnsAsOutParameters has no effect on these rows.
			/// </summary>
			public override ParameterInfo2[] GetFunctions(string catalog, string schema, string procedureName)
			{
				string target = procedureName == null ? "<NULL>" : procedureName;
				this.connection.Log(2, LogCategory.Info, MessageFormatter2.Format("Executing procedure parameters schema query: [{0}]", new object[] { target }), new object[0]);
				long started = Clock.CurrentMillis();
				ParameterInfo2[] columns;
				try
				{
					columns = this.GetInnerHandler().GetFunctions(catalog, schema, procedureName);
					if (columns != null)
					{
						DataConnection.ConnectionSettings settings = this.connection.GetSettings2();
						// The pass-through test matches the rewrites this loop can make: catalog,
						// schema and upper-casing only.
						bool unchanged = !settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema;
						if (!unchanged)
						{
							for (int i = 0; i < columns.Length; i++)
							{
								ParameterInfo2 column = columns[i];
								string columnCatalog = column.GetCatalog();
								string columnSchema = column.GetSchema();
								string procedure = column.GetProcedureName();
								string columnName = column.GetColumnName();
								bool changed = false;
								if (!settings.returnCatalog && columnCatalog != null)
								{
									columnCatalog = null;
									changed = true;
								}
								if (!settings.returnSchema && columnSchema != null)
								{
									columnSchema = null;
									changed = true;
								}
								if (settings.upperCaseIdentifiers)
								{
									columnCatalog = StringUtil.ToUpper(columnCatalog);
									columnSchema = StringUtil.ToUpper(columnSchema);
									procedure = StringUtil.ToUpper(procedure);
									columnName = StringUtil.ToUpper(columnName);
									changed = true;
								}
								if (changed)
								{
									// CreateFunctionColumn carries the data type across in
									// addition to the fields that Create takes for procedure
									// columns.
									columns[i] = ParameterInfo2.CreateFunctionColumn(column, column.GetOriginalCatalog(), column.GetOriginalSchema(), columnCatalog, columnSchema, procedure, column.GetDataType(), columnName, column.GetParameterKind(), column.GetTypeName(), column.GetPrecision(), column.GetLength(), column.GetScale(), column.GetRadix(), column.GetNullable(), column.GetRemarks(), column.GetDefaultValue());
								}
							}
						}
					}
					long finished = Clock.CurrentMillis();
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure parameters schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Success: {0} results ({1} ms)", new object[] { columns == null ? 0 : columns.Length, finished - started })
					}), new object[0]);
				}
				catch (Exception ex)
				{
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed procedure parameters schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Error: {0}", new object[] { StringUtil.GetMessage(ex) })
					}), new object[0]);
					throw;
				}
				return columns;
			}

			/// <summary>
			/// Primary-key rows get the catalog and schema rule and upper-casing on catalog,
			/// schema, table, column and index names; the uniqueness, type, position, sort order
			/// and cardinality values are copied as is.
			/// </summary>
			public override IndexInfo2[] GetPrimaryKeys(string catalog, string schema, string pattern)
			{
				string target = pattern == null ? "<NULL>" : pattern;
				this.connection.Log(2, LogCategory.Info, MessageFormatter2.Format("Executing indexes schema query: [{0}]", new object[] { target }), new object[0]);
				long started = Clock.CurrentMillis();
				IndexInfo2[] indexes;
				try
				{
					indexes = this.GetInnerHandler().GetPrimaryKeys(catalog, schema, pattern);
					if (indexes != null)
					{
						DataConnection.ConnectionSettings settings = this.connection.GetSettings2();
						bool unchanged = !settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema;
						if (!unchanged)
						{
							for (int i = 0; i < indexes.Length; i++)
							{
								IndexInfo2 index = indexes[i];
								string indexCatalog = index.GetCatalog();
								string indexSchema = index.GetSchema();
								string tableName = index.GetTableName();
								string columnName = index.GetColumnName();
								string indexName = index.GetIndexName();
								bool changed = false;
								if (!settings.returnCatalog && indexCatalog != null)
								{
									indexCatalog = null;
									changed = true;
								}
								if (!settings.returnSchema && indexSchema != null)
								{
									indexSchema = null;
									changed = true;
								}
								if (settings.upperCaseIdentifiers)
								{
									indexCatalog = StringUtil.ToUpper(indexCatalog);
									indexSchema = StringUtil.ToUpper(indexSchema);
									tableName = StringUtil.ToUpper(tableName);
									columnName = StringUtil.ToUpper(columnName);
									indexName = StringUtil.ToUpper(indexName);
									changed = true;
								}
								if (changed)
								{
									// Note the argument order: index name comes before column name
									// in this call.
									indexes[i] = IndexInfo2.Create(index, indexCatalog, indexSchema, tableName, indexName, columnName, index.IsNonUnique(), index.GetIndexType(), index.GetOrdinalPosition(), index.GetSortOrder(), index.GetCardinality());
								}
							}
						}
					}
					long finished = Clock.CurrentMillis();
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed  indexes schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Success: {0} results ({1} ms)", new object[] { indexes == null ? 0 : indexes.Length, finished - started })
					}), new object[0]);
				}
				catch (SchemaWarningException warning)
				{
					// A SchemaWarningException is caught before the general handler, so it is
					// logged at level 2 as a warning rather than at level 1 as an error; both
					// paths rethrow.
					this.connection.Log(2, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed  indexes schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Warning: {0}", new object[] { StringUtil.GetMessage(warning) })
					}), new object[0]);
					throw;
				}
				catch (Exception ex)
				{
					this.connection.Log(1, LogCategory.Info, StringUtil.Format("{0}{1}{2}", new string[] {
						MessageFormatter2.Format("Executed  indexes schema query: [{0}]", new object[] { target }),
						" ",
						MessageFormatter2.Format("Error: {0}", new object[] { StringUtil.GetMessage(ex) })
					}), new object[0]);
					throw;
				}
				return indexes;
			}

			/// <summary>
			/// Resolves a named handle through the inner handler when it supports lookups;
			/// otherwise returns null, the same value a failed lookup would give the caller.
			/// </summary>
			public RawResultSet LookupNamedHandle(string name)
			{
				RawResultSet result;
				if (this.innerHandler is ILookupHandler)
				{
					result = ((ILookupHandler)this.innerHandler).LookupNamedHandle(name);
				}
				else
				{
					result = null;
				}
				return result;
			}

			/// <summary>
			/// Same forwarding rule as LookupNamedHandle: null when the inner handler has no lookup
			/// support.
			/// </summary>
			public RawResultSet LookupHandle(string handle)
			{
				RawResultSet result;
				if (this.innerHandler is ILookupHandler)
				{
					result = ((ILookupHandler)this.innerHandler).LookupHandle(handle);
				}
				else
				{
					result = null;
				}
				return result;
			}

			/// <summary>
			/// Does nothing when the inner handler has no lookup support, so releasing is always
			/// safe to call on this wrapper regardless of what it wraps.
			/// </summary>
			public void ReleaseHandle(string handle)
			{
				if (this.innerHandler is ILookupHandler)
				{
					((ILookupHandler)this.innerHandler).ReleaseHandle(handle);
				}
			}

			/// <summary>
			/// Passes straight through: no logging, timing or settings rewrite for this query.
			/// </summary>
			public override ProcedureInfo[] GetProcedures(string catalog, string schema, string pattern, int flags)
			{
				ProcedureInfo[] procedures = this.GetInnerHandler().GetProcedures(catalog, schema, pattern, flags);
				return procedures;
			}

			/// <summary>
			/// Builds the table and view list. Without Tables or Views settings it asks the driver
			/// directly with the requested types. Otherwise it merges the driver's tables and views
			/// with the names listed in those settings. Then it rewrites catalog, schema, names and
			/// types per settings. It may also append views relabelled as tables.
			/// </summary>
			private RecordMetadata[] GetTablesAndViews(string catalog, string schema, string table, string[] tableTypes)
			{
				// Options must be loaded before use; Load does the read only once, so repeated
				// calls here are cheap.
				this.connection.Options.Load(this.connection);
				DataConnection.ConnectionSettings settings = this.connection.Options;
				// A null lookup means no type filter, so both the Tables and Views settings apply;
				// with a filter, each list applies only if "TABLE" or "VIEW" respectively was
				// requested.
				IDictionary<string, string> requestedTypes = StringUtil.ToLookup(tableTypes);
				string tableList = null;
				string viewList = null;
				if (requestedTypes == null)
				{
					tableList = settings.tables;
					viewList = settings.views;
				}
				else
				{
					if (requestedTypes.ContainsKey("TABLE"))
					{
						tableList = settings.tables;
					}
					if (requestedTypes.ContainsKey("VIEW"))
					{
						viewList = settings.views;
					}
				}
				ResultList results = new ResultList();
				WarningNode driver = this.GetInnerHandler();
				// With neither list in effect the driver answers with the caller's own type filter
				// and the name-list logic below is skipped.
				if (StringUtil.IsEmpty(tableList) && StringUtil.IsEmpty(viewList))
				{
					results.AddRange(driver.GetTables(catalog, schema, table, tableTypes));
				}
				else
				{
					StringEnumerator<RecordMetadata> enumerator;
					if (!StringUtil.IsEmpty(tableList))
					{
						// The driver is asked with the reader's table types, not the caller's
						// filter, so every table matching the name pattern is available for
						// matching against the Tables list.
						ResultList availableTables = new ResultList(driver.GetTables(catalog, schema, table, this.connection.GetReader().GetTableTypes()));
						ResultList matchedTables = new ResultList();
						// A true return means the list held "*": every available table is added
						// first, and listed names then only add entries the driver did not return.
						bool includeAllTables = this.CollectMatchingTables(tableList, matchedTables, true, catalog, schema);
						if (includeAllTables)
						{
							results.AddAll(availableTables);
						}
						enumerator = matchedTables.Items().GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								RecordMetadata match = enumerator.Current;
								// Lookup is by catalog, schema and name as the match holds them,
								// i.e. after CollectMatchingTables filled missing parts and
								// applied upper-casing.
								int index = availableTables.IndexOf(match.GetCatalog(), match.GetSchema(), match.GetName());
								if (index > -1)
								{
									if (!includeAllTables)
									{
										results.Add(availableTables.Get(index));
									}
								}
								else
								{
									// A listed name the driver did not return is still added, as
									// the synthesized record, without being checked against the
									// table name pattern. Example: Tables "Account,Extra" where
									// only Account exists gives Account's driver row plus a bare
									// TABLE row for Extra.
									results.Add(match);
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					if (!StringUtil.IsEmpty(viewList))
					{
						// The views branch repeats the tables logic with the reader's view types
						// and records marked "VIEW".
						ResultList availableViews = new ResultList(driver.GetTables(catalog, schema, table, this.connection.GetReader().GetViewTypes()));
						ResultList matchedViews = new ResultList();
						bool includeAllViews = this.CollectMatchingTables(viewList, matchedViews, false, catalog, schema);
						if (includeAllViews)
						{
							results.AddAll(availableViews);
						}
						enumerator = matchedViews.Items().GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								RecordMetadata match = enumerator.Current;
								int index = availableViews.IndexOf(match.GetCatalog(), match.GetSchema(), match.GetName());
								if (index > -1)
								{
									if (!includeAllViews)
									{
										results.Add(availableViews.Get(index));
									}
								}
								else
								{
									results.Add(match);
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
				}
				// Rows need rewriting only if upper-casing is on, catalog or schema are
				// suppressed, or views must be relabelled as tables.
				bool unchanged = !settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema && !settings.returnViewsAsTables;
				if (!unchanged)
				{
					int count = ((ReadOnlyList<RecordMetadata>)results).Size();
					for (int i = 0; i < count; i++)
					{
						RecordMetadata item = results.Get(i);
						string itemCatalog = item.GetCatalog();
						string itemSchema = item.GetSchema();
						string itemName = item.GetName();
						string itemType = item.GetTableType();
						bool changed = false;
						if (!settings.returnCatalog && itemCatalog != null)
						{
							itemCatalog = null;
							changed = true;
						}
						if (!settings.returnSchema && itemSchema != null)
						{
							itemSchema = null;
							changed = true;
						}
						if (settings.upperCaseIdentifiers)
						{
							itemCatalog = StringUtil.ToUpper(itemCatalog);
							itemSchema = StringUtil.ToUpper(itemSchema);
							itemName = StringUtil.ToUpper(itemName);
							changed = true;
						}
						// Relabelling applies to any row whose type is one of the reader's view
						// types, compared without regard to case, including rows synthesized from
						// the Views list.
						if (settings.returnViewsAsTables && StringUtil.ContainsIgnoreCase(this.connection.GetReader().GetViewTypes(), itemType))
						{
							itemType = "TABLE";
							changed = true;
						}
						if (changed)
						{
							RecordMetadata replacement = RecordMetadata.Create(item, itemCatalog, itemSchema, itemName, itemType, item.GetRemarks(), item.GetOwner(), item.GetDescription());
							results.Set(i, replacement);
						}
					}
				}
				// Decides whether views still have to be fetched as tables: only when the setting
				// is on, tables were requested (or no filter given), and views are not already in
				// the results.
				bool addViewsAsTables = false;
				if (settings.returnViewsAsTables)
				{
					if (requestedTypes != null)
					{
						addViewsAsTables = requestedTypes.ContainsKey("TABLE");
					}
					else
					{
						addViewsAsTables = true;
					}
					// Views are already present if a Views list was used, or if the driver was
					// asked directly with no filter or with "VIEW" requested. Example: filter
					// {"TABLE"}, no lists: viewsRead is false, so views are appended.
					bool viewsRead = !StringUtil.IsEmpty(viewList) || StringUtil.IsEmpty(tableList) && (requestedTypes == null || requestedTypes.ContainsKey("VIEW"));
					addViewsAsTables = addViewsAsTables && !viewsRead;
				}
				if (addViewsAsTables)
				{
					// Views not already read are appended, through a nested call whose requested
					// types are the reader's view types. In that call the type rewrite above
					// already relabels them as "TABLE". The nesting stops unless those view types
					// themselves include "TABLE", because only then is addViewsAsTables true
					// again.
					results.AddRange(this.GetTablesAndViews(catalog, schema, table, this.connection.GetReader().GetViewTypes()));
				}
				return results.ToArray();
			}

			/// <summary>
			/// Turns a comma-separated name list into synthesized records for the given type and
			/// returns whether "*" appeared; an empty list gives no records and false.
			/// </summary>
			private bool CollectMatchingTables(string tableNames, ResultList matches, bool isTable, string catalog, string schema)
			{
				if (StringUtil.IsEmpty(tableNames))
				{
					return false;
				}
				// These features decide how a parsed qualifier is read and whether the caller's
				// catalog or schema argument overrides the connection default.
				bool twoPartNames = this.connection.GetBoolSettingOrDefault(ConnectionFeature.TwoPartNames, false);
				bool catalogFilter = this.connection.GetBoolSettingOrDefault(ConnectionFeature.CatalogFilter, false);
				bool schemaFilter = this.connection.GetBoolSettingOrDefault(ConnectionFeature.SchemaFilter, false);
				string defaultCatalog = this.connection.GetCatalogName();
				string defaultSchema = this.connection.GetSchemaName();
				// The caller's catalog or schema is used as the target only when the matching
				// filter feature is on and the argument is non-empty; otherwise the connection's
				// current catalog or schema is.
				string targetCatalog = catalogFilter && !StringUtil.IsEmpty(catalog) ? catalog : defaultCatalog;
				string targetSchema = schemaFilter && !StringUtil.IsEmpty(schema) ? schema : defaultSchema;
				bool includeAll = false;
				// The flags passed to Split are taken as they stand; names are checked only
				// against "*" afterwards.
				string[] names = StringUtil.Split(tableNames, true, ',', true, true);
				for (int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					// "*" adds no record of its own; it only makes the caller include every
					// available table or view.
					if (name.Equals("*"))
					{
						includeAll = true;
						continue;
					}
					TableSource source = NameParser.Parse(new QualifiedName2(name));
					string sourceCatalog = source.GetCatalog();
					string sourceSchema = source.GetSchema();
					// With two-part names and a catalog filter, the qualifier that parses as
					// schema is treated as the catalog and the schema is left to default; with a
					// schema filter the catalog part is dropped.
					if (twoPartNames && catalogFilter)
					{
						sourceCatalog = sourceSchema;
						sourceSchema = null;
					}
					else if (twoPartNames && schemaFilter)
					{
						sourceCatalog = null;
					}
					// A name is skipped only when it carries an explicit catalog or schema that
					// differs from a non-empty target; unqualified names always pass.
					bool excluded = sourceCatalog != null && !StringUtil.IsEmpty(targetCatalog) && !StringUtil.NamesEqual(sourceCatalog, targetCatalog)
						|| sourceSchema != null && !StringUtil.IsEmpty(targetSchema) && !StringUtil.NamesEqual(sourceSchema, targetSchema);
					if (!excluded)
					{
						// Missing qualifiers are filled from the target, so the record can be
						// matched by catalog, schema and name against the driver's rows.
						sourceCatalog = sourceCatalog == null ? targetCatalog : sourceCatalog;
						sourceSchema = sourceSchema == null ? targetSchema : sourceSchema;
						// Reads Options directly, so it relies on the caller having loaded them;
						// the caller's own Load call covers that.
						string tableName = this.connection.Options.upperCaseIdentifiers ? StringUtil.ToUpper(source.GetName()) : source.GetName();
						matches.Add(new RecordMetadata(sourceCatalog, sourceSchema, tableName, isTable ? "TABLE" : "VIEW", null, null, false, null));
					}
				}
				return includeAll;
			}
		}

		/// <summary>
		/// Forwards each schema notification to every sink in list order; a null list makes every
		/// call a no-op, and an exception from one sink stops delivery to the sinks after it.
		/// </summary>
		internal sealed class CompositeLogger : ISchemaSink
		{
			private readonly ItemList<ISchemaSink> sinks;

			public CompositeLogger(ItemList<ISchemaSink> sinks)
			{
				this.sinks = sinks;
			}

			public void NotifyTable(RecordMetadata table)
			{
				if (this.sinks != null)
				{
					// The enumerator is disposed in finally so an exception from a sink still
					// releases it before propagating.
					StringEnumerator<ISchemaSink> enumerator = this.sinks.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ISchemaSink sink = enumerator.Current;
							sink.NotifyTable(table);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			public void NotifyColumns(TableSource table, ColumnDescriptor[] columns)
			{
				if (this.sinks != null)
				{
					StringEnumerator<ISchemaSink> enumerator = this.sinks.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ISchemaSink sink = enumerator.Current;
							sink.NotifyColumns(table, columns);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			public void NotifyBegin()
			{
				if (this.sinks != null)
				{
					StringEnumerator<ISchemaSink> enumerator = this.sinks.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ISchemaSink sink = enumerator.Current;
							sink.NotifyBegin();
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			public void NotifyEnd()
			{
				if (this.sinks != null)
				{
					StringEnumerator<ISchemaSink> enumerator = this.sinks.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ISchemaSink sink = enumerator.Current;
							sink.NotifyEnd();
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			public void NotifyView(TableSource view)
			{
				if (this.sinks != null)
				{
					StringEnumerator<ISchemaSink> enumerator = this.sinks.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ISchemaSink sink = enumerator.Current;
							sink.NotifyView(view);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Holds two flag masks computed once from the connection and builds, caches and clears
		/// driver chains keyed by mask.
		/// </summary>
		internal sealed class ConnectionSetup
		{
			/// <summary>
			/// Mask with the logging, adapter and user-views bits as configured but never the
			/// metadata cache bit.
			/// </summary>
			public readonly long DefaultFlags;
			/// <summary>
			/// Same as DefaultFlags plus the metadata cache bit when the cache is usable and has
			/// options.
			/// </summary>
			public readonly long MetadataFlags;
			private DataConnection connection;
			/// <summary>
			/// One driver chain per distinct mask value; entries live until Clear.
			/// </summary>
			private LookupTable<long, WarningNode> drivers = new LookupTable<long, WarningNode>();

			public ConnectionSetup(DataConnection connection)
			{
				this.connection = connection;
				this.DefaultFlags = this.ComputeDefaultFlags();
				this.MetadataFlags = this.ComputeFlags();
			}

			/// <summary>
			/// Returns the cached chain for the mask, building it on first use.
			/// </summary>
			public WarningNode GetDriver(long flags)
			{
				WarningNode driver = this.drivers.Get(flags);
				if (driver == null)
				{
					// The lookup is repeated under the lock so that two callers missing at once do
					// not both build and store a chain.
					lock (this.drivers)
					{
						driver = this.drivers.Get(flags);
						if (driver == null)
						{
							driver = this.CreateDriver(flags);
							this.drivers.Put(flags, driver);
						}
					}
				}
				return driver;
			}

			/// <summary>
			/// Refreshes each cached chain whose outer layer is an IMethodForwarder and empties the
			/// cache, so the next GetDriver builds new chains.
			/// </summary>
			public void Clear()
			{
				lock (this.drivers)
				{
					ConnectionStringCursor keys = this.drivers.Keys();
					while (keys.MoveNext())
					{
						long key = (long)keys.GetCurrent();
						WarningNode driver = this.drivers.Get(key);
						if (driver is IMethodForwarder)
						{
							((IMethodForwarder)driver).Refresh();
						}
						this.drivers.Remove(key);
					}
				}
			}

			/// <summary>
			/// Layers wrappers in a fixed order around the base driver: logging reader innermost,
			/// then metadata cache, result-set decorator, and user-defined views outermost, so each
			/// outer layer works on what the inner ones return.
			/// </summary>
			private WarningNode CreateDriver(long flags)
			{
				WarningNode driver = this.connection.GetDriver();
				// Bits are tested with a positive AND result. Example: mask 14 (2|4|8) gives
				// logging, cache and adapter but no views layer.
				if ((flags & BaseFlag) > 0L)
				{
					driver = new DataConnection.LoggingSchemaReader(driver, this.connection);
				}
				if ((flags & MetadataCacheFlag) > 0L)
				{
					driver = new MetadataCacheReader(this.connection, driver);
					try
					{
						// If Savepoint fails the message is logged at level 1 and rethrown wrapped
						// with the same text; GetDriver then stores nothing for this mask, so a
						// later call tries again.
						driver.Savepoint();
					}
					catch (Exception ex)
					{
						string message = StringUtil.GetMessage(ex);
						this.connection.Log(1, LogCategory.Info, message, new object[0]);
						throw new Exception(message, ex);
					}
				}
				if ((flags & AdapterFlag) > 0L)
				{
					driver = new ResultSetDecorator(this.connection, driver, this.CreateResultSetAdapter());
				}
				if ((flags & UserViewsFlag) > 0L)
				{
					driver = new ViewCollection(this.connection, driver);
					// A views store property, when present, is added as a source before the source
					// built from the views path.
					if (this.connection.GetPropertyValue("UserDefinedViewsStore") != null)
					{
						object viewsStore = this.connection.GetPropertyValue("UserDefinedViewsStore");
						((ViewCollection)driver).AddSource(new UserViewsSource(this.connection, viewsStore));
					}
					((ViewCollection)driver).AddSource(ViewSourceFactory.Create(this.connection, this.connection.GetUserDefinedViewsPath()));
				}
				return driver;
			}

			/// <summary>
			/// Starts from the base bit and adds the adapter and user-views bits when configured;
			/// the cache bit is never included.
			/// </summary>
			private long ComputeDefaultFlags()
			{
				long flags = BaseFlag;
				Type adapterType = (Type)this.connection.GetSettingValue(ConnectionFeature.ResultSetAdapterType);
				if (adapterType != null)
				{
					flags |= AdapterFlag;
				}
				if (!StringUtil.IsEmpty(this.connection.GetUserDefinedViewsPath()))
				{
					flags |= UserViewsFlag;
				}
				return flags;
			}

			/// <summary>
			/// Same as ComputeDefaultFlags plus the cache bit when allowed. Example: cache enabled
			/// with options, an adapter type, no views path: 2|4|8 = 14.
			/// </summary>
			private long ComputeFlags()
			{
				long flags = BaseFlag;
				// A disabled cache is still used when ForceMetadataCache is true.
				bool skipCache = this.connection.Cache.IsDisabled() && !this.connection.GetBoolSetting("ForceMetadataCache", false);
				if (!skipCache)
				{
					CacheStatus status = MetadataCacheReader.GetStatus(this.connection);
					if (DataConnection.HasAnyOption(status))
					{
						flags |= MetadataCacheFlag;
					}
				}
				Type adapterType = (Type)this.connection.GetSettingValue(ConnectionFeature.ResultSetAdapterType);
				if (adapterType != null)
				{
					flags |= AdapterFlag;
				}
				if (!StringUtil.IsEmpty(this.connection.GetUserDefinedViewsPath()))
				{
					flags |= UserViewsFlag;
				}
				return flags;
			}

			/// <summary>
			/// No configured type gives a null adapter; otherwise the type is created with its
			/// parameterless constructor and initialized with the connection before use.
			/// </summary>
			private ResultSetAdapter CreateResultSetAdapter()
			{
				Type adapterType = (Type)this.connection.GetSettingValue(ConnectionFeature.ResultSetAdapterType);
				ResultSetAdapter adapter = adapterType == null ? null : (ResultSetAdapter)Activator.CreateInstance(adapterType);
				if (adapterType != null)
				{
					adapter.Initialize(this.connection);
				}
				return adapter;
			}

			/// <summary>
			/// Distinct single-bit values so masks can be combined with | and tested with &amp;.
			/// </summary>
			private static long BaseFlag = 2L;
			private static long MetadataCacheFlag = 4L;
			private static long AdapterFlag = 8L;
			public static long UserViewsFlag = 16L;
		}

		protected internal sealed partial class ConnectionSettings
		{
			/// <summary>
			/// The int? and bool? fields can stay null when a setting yields no value, unlike the
			/// plain bool fields, which take the default passed to GetBoolSetting.
			/// </summary>
			public int? defaultColumnSize;
			public int? defaultDecimalPrecision;
			public int? defaultDecimalScale;
			public int? defaultTimestampScale;
			public int? booleanColumnSize;
			public int? dateTimeColumnSize;
			public int? timeColumnSize;
			public int? dateColumnSize;
			public string logFile;
			public string logModules;
			internal int? extraColumnSize;
			public int? maxPrecision;
			public int? maxKeyColumnSize;
			public bool? offline;
			public bool? queryPassthrough;
			public bool? disableTelemetry;
			/// <summary>
			/// Defaults to true; when false, catalog is cleared in every schema row the logging
			/// reader rewrites.
			/// </summary>
			public bool returnCatalog;
			public bool returnSchema;
			/// <summary>
			/// Defaults to false; when true, view rows are relabelled "TABLE" and views may be
			/// fetched again for a "TABLE" request.
			/// </summary>
			public bool returnViewsAsTables;
			public bool mapResultColumnsAsOutParameters;
			public string browsableSchemas;
			/// <summary>
			/// Comma-separated names, possibly qualified, with "*" meaning all tables; read by
			/// GetTablesAndViews and CollectMatchingTables.
			/// </summary>
			public string tables;
			/// <summary>
			/// Same format as tables, applied to views.
			/// </summary>
			public string views;
			public bool upperCaseIdentifiers;
			public bool convertDateTimeToGmt;
			/// <summary>
			/// Set only after every field is read, so a failure part way through leaves it false
			/// and the next Load rereads everything.
			/// </summary>
			private bool isLoaded;

			public ConnectionSettings()
			{
				isLoaded = false;
			}

			/// <summary>
			/// Reads all settings from the connection on the first call, or the first after Reset;
			/// later calls return without work.
			/// </summary>
			public void Load(DataConnection connection)
			{
				if (!isLoaded)
				{
					// The flag is checked again under the lock so concurrent first calls read the
					// settings only once.
					lock (this)
					{
						if (isLoaded)
						{
							return;
						}
						defaultColumnSize = ReadIntSetting(connection, "defaultcolumnsize");
						defaultDecimalPrecision = ReadIntSetting(connection, "defaultdecimalprecision");
						defaultDecimalScale = ReadIntSetting(connection, "defaultdecimalscale");
						defaultTimestampScale = ReadIntSetting(connection, "defaulttimestampscale");
						booleanColumnSize = ReadIntSetting(connection, "booleancolumnsize");
						dateTimeColumnSize = ReadIntSetting(connection, "datetimecolumnsize");
						dateColumnSize = ReadIntSetting(connection, "datecolumnsize");
						timeColumnSize = ReadIntSetting(connection, "timecolumnsize");
						logFile = ResolveLogFile(connection);
						logModules = ReadLogModules(connection);
						maxPrecision = ReadIntSetting(connection, "maxprecision");
						maxKeyColumnSize = ReadIntSetting(connection, "MaxKeyColumnSize");
						offline = ReadBoolSetting(connection, "offline");
						queryPassthrough = ReadBoolSetting(connection, ProviderBootstrap.Properties.GetPropertyName(ConnectionFeature.QueryPassthroughName, "QueryPassthrough"));
						disableTelemetry = ReadBoolSetting(connection, "DisableTelemetry");
						// An unset DisableTelemetry property falls back to the environment value.
						if (!disableTelemetry.HasValue)
						{
							disableTelemetry = ReadEnvironmentBool("DisableTelemetry");
						}
						returnCatalog = connection.GetBoolSetting("ReturnCatalog", true);
						returnSchema = connection.GetBoolSetting("ReturnSchema", true);
						returnViewsAsTables = connection.GetBoolSetting("ReturnViewsAsTables", false);
						mapResultColumnsAsOutParameters = connection.GetBoolSetting("MapResultColumnsAsOutParameters", false);
						browsableSchemas = connection.GetStringProperty("BrowsAbleSchemas");
						tables = connection.GetStringProperty("Tables");
						views = connection.GetStringProperty("Views");
						upperCaseIdentifiers = connection.GetBoolSetting("UpperCaseIdentifiers", false);
						convertDateTimeToGmt = connection.GetBoolSetting("convertdatetimetogmt", false);
						isLoaded = true;
					}
				}
			}

			/// <summary>
			/// Only clears the flag; fields keep their old values until the next Load replaces
			/// them.
			/// </summary>
			public void Reset()
			{
				isLoaded = false;
			}

			/// <summary>
			/// Returns the Logmodules property exactly as read, including null.
			/// </summary>
			private string ReadLogModules(DataConnection connection)
			{
				string modules = connection.GetStringProperty("Logmodules");
				return modules;
			}
		}
	}
}
