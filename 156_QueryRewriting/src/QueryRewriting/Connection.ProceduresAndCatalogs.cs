/*
 * Answers metadata requests for procedures, procedure and function parameters, functions, foreign
 * keys, catalogs and catalog/schema pairs by querying the session from GetSession and then pruning
 * the collected rows with a list of RestrictionValue rules. Most lookups parse each pattern into a
 * RestrictionValue and choose one of three paths. When MetadataFiltering is off, the raw patterns
 * go to the session. When the object kind is listed in ClientFilteredMetadata, everything is
 * fetched and then filtered. Otherwise literal names are resolved, and catalog/schema pairs or
 * parent objects may be enumerated first. Errors inside those enumerations are logged and skipped
 * unless the caller's flag or IsHandledError says to rethrow. The ConnectionMetadata held in
 * Lifecycles and the ScriptRepository in rsbStore are created on first use and then shared by
 * every lookup.
 */
namespace QueryRewriting
{

#region Using directives

	using System;

#endregion

	internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter
	{
		/// <summary>
		/// Uses the session's GetRestrictions result whenever it is non-null, even if empty. On
		/// null, type 2 joins the key columns of the named table against the key columns read from
		/// every table returned by GetColumns(catalog, schema, null), and any other type reads key
		/// columns of the named table alone.
		/// </summary>
		internal ConnectionOptions2[] GetProcedureColumns(string catalog, string schema, string table, int specialColumnType, bool desiredNullable)
		{
			IQuerySource connection = this.GetSession();
			ConnectionOptions2[] columns = connection.GetRestrictions(catalog, schema, table, specialColumnType);
			if (columns == null)
			{
				if (2 == specialColumnType)
				{
					// Keys come from the named table; the candidates below come from all tables of
					// the catalog/schema, so the join narrows them to the key's own columns.
					ColumnInfo2[] keyColumns = this.GetRoutineParameters(catalog, schema, table);
					TableInfo[] sysTableViews = this.GetColumns(catalog, schema, null);
					ItemList2 columnsList = new ItemList2();
					foreach (TableInfo tableView in sysTableViews)
					{
						try
						{
							// A failure on one table is swallowed so the remaining tables still
							// contribute, unless the rethrow rule below applies.
							columnsList.AddItems(this.ReadColumns(tableView.GetCatalogName(), tableView.GetSchemaName(), tableView.GetTableName(), desiredNullable));
						}
						catch (Exception e)
						{
							// && binds tighter than ||, so this rethrows when the exception is a
							// driver failure and desiredNullable is true, or when IsHandledError
							// returns true; a false from IsHandledError has already logged the
							// error.
							if (ExceptionConverter.IsDriverFailure(e) && desiredNullable == true || IsHandledError(this, e))
							{
								throw;
							}
						}
					}
					ConnectionOptions2[] indexColumns = columnsList.ToArray();
					ItemList2 joinedColumns = new ItemList2();
					// An index column is added once for every key it matches, so two keys with
					// equal table and column names add the same column twice.
					foreach (ColumnInfo2 key in keyColumns)
					{
						foreach (ConnectionOptions2 ik in indexColumns)
						{
							// The key's table name is compared with ik.GetPassword and its column
							// name with ik.GetUserName; both must match.
							if (StringUtil2.AreEqual(key.GetTableName(), ik.GetPassword()) && StringUtil2.AreEqual(key.GetColumnName(), ik.GetUserName()))
							{
								joinedColumns.AddItem(ik);
							}
						}
					}
					columns = joinedColumns.ToArray();
				}
				else
				{
					columns = this.ReadColumns(catalog, schema, table, desiredNullable);
				}
			}
			return columns;
		}
		/// <summary>
		/// Collects procedures from the session by one of three paths, adds restriction rules,
		/// removes matching entries, and sorts only when AllowUpdate is set. GetProcedureParameters
		/// calls this to enumerate procedures before fetching their parameters.
		/// </summary>
		internal ProcedureInfo[] GetProcedures(string catalogPattern, string schemaPattern, string procNamePattern, SqlFeatureFlags colOptions)
		{
			IQuerySource connection = this.GetSession();
			// AllowDelete is passed to every Parse call. Below, Kind 0 patterns are never used as
			// filters, and Kind 1 patterns supply a literal name in the resolving path.
			RestrictionValue catalogPat = RestrictionValue.Parse(catalogPattern, "CatalogName", colOptions.AllowDelete);
			RestrictionValue schemaPat = RestrictionValue.Parse(schemaPattern, "SchemaName", colOptions.AllowDelete);
			RestrictionValue procNamePat = RestrictionValue.Parse(procNamePattern, "ProcedureName", colOptions.AllowDelete);
			ProcedureList procs = new ProcedureList();
			ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
			// MetadataFiltering defaults to false when unset. In that case the session receives
			// the original pattern strings, and only the rule added when AllowInsert is false can
			// prune the result.
			if (!this.GetBoolOptionOr(OptionKey.MetadataFiltering, false))
			{
				procs.AddItems(connection.GetIndexes(catalogPattern, schemaPattern, procNamePattern));
			}
			else if (IndexOfName((string[])this.GetOption(OptionKey.ClientFilteredMetadata), "Procedures") > -1)
			{
				procs.AddItems(connection.GetIndexes(null, null, null));
				if (catalogPat.Kind != 0)
				{
					cols.Add(catalogPat);
				}
				if (schemaPat.Kind != 0)
				{
					cols.Add(schemaPat);
				}
				if (procNamePat.Kind != 0)
				{
					cols.Add(procNamePat);
				}
			}
			else
			{
				// A pattern that is not Kind 1 becomes null here. The session then returns all
				// procedures in that scope, and the pattern is left to the client-side filter.
				string catalogName = catalogPat.Kind == 1 ? catalogPat.Value : null;
				string schemaName = schemaPat.Kind == 1 ? schemaPat.Value : null;
				// procName stays null on this path, so the session always returns whole catalogs
				// or schemas; name filtering depends on procNamePat being added to cols further
				// down.
				string procName = null;
				if (colOptions.AllowSelect)
				{
					// With AllowSelect, each catalog/schema pair from GetTableSet (user-defined
					// views excluded) is queried separately. AllowMerge decides whether a driver
					// failure in GetTableSet or in the loop is rethrown.
					SessionInfo[] catalogsList = this.GetTableSet(catalogPattern, schemaPattern, false, colOptions.AllowMerge);
					foreach (SessionInfo curCatalog in catalogsList)
					{
						try
						{
							procs.AddItems(connection.GetIndexes(curCatalog.GetName(), curCatalog.GetValue(), procName));
						}
						catch (Exception e)
						{
							if (ExceptionConverter.IsDriverFailure(e) && colOptions.AllowMerge || IsHandledError(this, e))
							{
								throw;
							}
						}
					}
				}
				else
				{
					procs.AddItems(connection.GetIndexes(catalogName, schemaName, procName));
				}
				if (IsValidRestriction(catalogPat))
				{
					cols.Add(catalogPat);
				}
				if (IsValidRestriction(schemaPat))
				{
					cols.Add(schemaPat);
				}
				// The name pattern is added whatever its Kind, unlike the catalog and schema
				// patterns, which must pass IsValidRestriction.
				cols.Add(procNamePat);
			}
			if (!colOptions.AllowInsert)
			{
				// When AllowInsert is false, a kind-1001 rule on ProcedureName with null values
				// joins the other rules before removal.
				cols.Add(new RestrictionValue(1001, null, null, "ProcedureName"));
			}
			procs.RemoveMatchingRules(cols);
			if (colOptions.AllowUpdate)
			{
				procs.Sort();
			}
			ProcedureInfo[] retVal = procs.ToArray();
			return retVal;
		}
		/// <summary>
		/// Fetches procedure parameters by the same three-path scheme as GetProcedures. In the
		/// resolving path it may fill missing catalog/schema names from connection defaults and
		/// enumerate procedures first. Flag-driven Direction and ColumnName rules are added at the
		/// end, and the result is always sorted.
		/// </summary>
		internal ProcedureParameterInfo[] GetProcedureParameters(string catalogPattern, string schemaPattern, string procNamePattern, NotificationFlags colOptions)
		{
			IQuerySource connection = this.GetSession();
			RestrictionValue catalogPat = RestrictionValue.Parse(catalogPattern, "CatalogName", colOptions.Bypass);
			RestrictionValue schemaPat = RestrictionValue.Parse(schemaPattern, "SchemaName", colOptions.Bypass);
			RestrictionValue procNamePat = RestrictionValue.Parse(procNamePattern, "ProcedureName", colOptions.Bypass);
			ParameterList procColumns = new ParameterList();
			ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
			if (!this.GetBoolOptionOr(OptionKey.MetadataFiltering, false))
			{
				procColumns.AddItems(connection.GetColumns(catalogPattern, schemaPattern, procNamePattern));
			}
			else if (IndexOfName((string[])this.GetOption(OptionKey.ClientFilteredMetadata), "SPParameters") > -1)
			{
				// In client-filtered mode, a simple name is served from the RSB session only when
				// a "<name>.rsb" file resolves. When it does not, nothing is fetched and no
				// pattern rules are added.
				if (TypeMapper.IsSimpleName(procNamePattern))
				{
					ScriptRepository store = this.GetRsbStore();
					ObjectInfo rsbFile = store.ResolveFile(procNamePattern + ".rsb");
					if (rsbFile != null)
					{
						procColumns.AddItems(this.GetRsbSession().GetColumns(catalogPattern, schemaPattern, procNamePattern));
					}
				}
				else
				{
					// A name that is not simple is treated as a pattern: all parameters are
					// fetched, and the non-Kind-0 patterns filter them locally.
					procColumns.AddItems(connection.GetColumns(null, null, null));
					if (catalogPat.Kind != 0)
					{
						cols.Add(catalogPat);
					}
					if (schemaPat.Kind != 0)
					{
						cols.Add(schemaPat);
					}
					if (procNamePat.Kind != 0)
					{
						cols.Add(procNamePat);
					}
				}
			}
			else
			{

				string catalogName = catalogPat.Kind == 1 ? catalogPat.Value : null;
				string schemaName = schemaPat.Kind == 1 ? schemaPat.Value : null;
				string procName = procNamePat.Kind == 1 ? procNamePat.Value : null;
				// Passthrough turns off both default-name derivation and procedure enumeration
				// below.
				bool passthrough = this.ConnectionStringBuilder.IsPassthrough();
				bool deriveCatalogFromConn = this.GetBoolOptionOr(OptionKey.SupportsCatalogs, false);
				// The connection's default catalog fills a missing name only when SupportsCatalogs
				// is on and passthrough is off. A null or empty default leaves catalogName null.
				if (catalogName == null && deriveCatalogFromConn && !passthrough)
				{
					string cName = this.GetDefaultCatalog();
					if (!StringUtil2.IsNullOrEmpty(cName))
					{
						catalogName = cName;
					}
				}
				bool deriveSchemaFromConn = this.GetBoolOptionOr(OptionKey.SupportsSchemas, false);
				if (schemaName == null && deriveSchemaFromConn && !passthrough)
				{
					string sName = this.GetDefaultSchema();
					if (!StringUtil2.IsNullOrEmpty(sName))
					{
						schemaName = sName;
					}
				}
				// EnumerateObjects defaults to true and decides whether missing parts trigger
				// enumeration.
				bool enumerateObjects = this.GetBoolOptionOr(OptionKey.EnumerateObjects, true);
				// Example: with SupportsCatalogs on, EnumerateObjects on and catalogName still
				// null, deriveFromCatalog is true. With catalogName "sales", or with
				// EnumerateObjects off, it is false.
				bool deriveFromCatalog = (catalogName != null || !enumerateObjects) ? false : deriveCatalogFromConn;
				bool deriveFromSchema = (schemaName != null || !enumerateObjects) ? false : deriveSchemaFromConn;
				// deriveFromName is true whenever no literal procedure name exists and
				// EnumerateObjects is on.
				bool deriveFromName = (procName != null) ? false : enumerateObjects;
				// Enumeration needs Active, at least one missing part, no passthrough, and no RSB
				// entry. FindRsbEntry returns null for a null procName, so a missing name never
				// blocks enumeration through this check.
				if (((colOptions.Active && (deriveFromName || deriveFromCatalog || deriveFromSchema)) && !passthrough) && this.FindRsbEntry(catalogName, schemaName, procName, "rsb") == null)
				{
					// These options make GetProcedures enumerate catalog/schema pairs when
					// EnumerateObjects is on, apply its kind-1001 ProcedureName rule unless
					// Visible is true, skip sorting, and rethrow driver failures when Unique is
					// set.
					SqlFeatureFlags procOptions = new SqlFeatureFlags();
					procOptions.AllowSelect = this.GetBoolOptionOr(OptionKey.EnumerateObjects, true);
					procOptions.AllowInsert = colOptions.Visible;
					procOptions.AllowUpdate = false;
					procOptions.AllowMerge = colOptions.Unique;
					ProcedureInfo[] procs = this.GetProcedures(catalogName, schemaName, procName, procOptions);
					if (procs != null)
					{
						foreach (ProcedureInfo curProc in procs)
						{
							try
							{
								// Each enumerated procedure is queried with its own catalog,
								// schema and name, so parameters of different schemas are not
								// merged under one call.
								procColumns.AddItems(connection.GetColumns(curProc.GetCatalogName(), curProc.GetSchemaName(), curProc.GetName()));
							}
							catch (Exception e)
							{
								if (ExceptionConverter.IsDriverFailure(e) && colOptions.Unique || IsHandledError(this, e))
								{
									throw;
								}
							}
						}
					}
				}
				else
				{
					// Without enumeration, the derived literal names, which may be null, go
					// straight to the session.
					procColumns.AddItems(connection.GetColumns(catalogName, schemaName, procName));
				}
				if (IsValidRestriction(catalogPat))
				{
					cols.Add(catalogPat);
				}
				if (IsValidRestriction(schemaPat))
				{
					cols.Add(schemaPat);
				}
				if (IsValidRestriction(procNamePat))
				{
					cols.Add(procNamePat);
				}
			}
			if (!colOptions.Locked)
			{
				// Kind 6 is among the kinds IsValidRestriction accepts, so this Direction rule
				// with value "3" is always added when Locked is false.
				RestrictionValue direction = new RestrictionValue(6, "3", null, "Direction");
				if (IsValidRestriction(direction))
				{
					cols.Add(direction);
				}
			}
			if (!colOptions.Dirty)
			{
				// When Dirty is false, a second Direction rule with value "5" is added.
				RestrictionValue direction = new RestrictionValue(6, "5", null, "Direction");
				cols.Add(direction);
			}
			if (!colOptions.Deferred)
			{
				// When Deferred is false, a kind-6 rule on ColumnName with value "*" is added.
				RestrictionValue direction = new RestrictionValue(6, "*", null, "ColumnName");
				cols.Add(direction);
			}
			procColumns.RemoveMatchingRules(cols);
			// ParameterList.Sort returns the array itself, so parameters are sorted on every path,
			// unlike procedures and functions.
			ProcedureParameterInfo[] retVal = procColumns.Sort();
			return retVal;
		}
		/// <summary>
		/// Mirrors GetProcedures for functions, using the session's GetKeys. Disposed feeds Parse,
		/// Rebuild enables catalog/schema enumeration, Strict controls rethrowing, Refresh
		/// suppresses the kind-1001 FunctionName rule, and Suspended enables sorting.
		/// </summary>
		internal ProcedureInfo[] GetFunctions(string catalogPattern, string schemaPattern, string funcNamePattern, ConnectionFlags colOptions)
		{
			IQuerySource connection = this.GetSession();
			RestrictionValue catalogPat = RestrictionValue.Parse(catalogPattern, "CatalogName", colOptions.Disposed);
			RestrictionValue schemaPat = RestrictionValue.Parse(schemaPattern, "SchemaName", colOptions.Disposed);
			RestrictionValue funcNamePat = RestrictionValue.Parse(funcNamePattern, "FunctionName", colOptions.Disposed);
			ProcedureList funcs = new ProcedureList();
			ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
			if (!this.GetBoolOptionOr(OptionKey.MetadataFiltering, false))
			{
				funcs.AddItems(connection.GetKeys(catalogPattern, schemaPattern, funcNamePattern));
			}
			else if (IndexOfName((string[])this.GetOption(OptionKey.ClientFilteredMetadata), "Functions") > -1)
			{
				funcs.AddItems(connection.GetKeys(null, null, null));
				if (catalogPat.Kind != 0)
				{
					cols.Add(catalogPat);
				}
				if (schemaPat.Kind != 0)
				{
					cols.Add(schemaPat);
				}
				if (funcNamePat.Kind != 0)
				{
					cols.Add(funcNamePat);
				}
			}
			else
			{
				string catalogName = catalogPat.Kind == 1 ? catalogPat.Value : null;
				string schemaName = schemaPat.Kind == 1 ? schemaPat.Value : null;
				// The function name is never sent to the session on this path; funcNamePat, added
				// unconditionally below, does the name filtering.
				string fullFuncName = null;
				if (colOptions.Rebuild)
				{
					// Each pair from GetTableSet (user views excluded) is queried separately.
					// Strict decides whether driver failures in GetTableSet or in the loop are
					// rethrown.
					SessionInfo[] catalogsList = this.GetTableSet(catalogPattern, schemaPattern, false, colOptions.Strict);
					foreach (SessionInfo curCatalog in catalogsList)
					{
						try
						{
							funcs.AddItems(connection.GetKeys(curCatalog.GetName(), curCatalog.GetValue(), fullFuncName));
						}
						catch (Exception e)
						{
							if (ExceptionConverter.IsDriverFailure(e) && colOptions.Strict || IsHandledError(this, e))
							{
								throw;
							}
						}
					}
				}
				else
				{
					funcs.AddItems(connection.GetKeys(catalogName, schemaName, fullFuncName));
				}
				if (IsValidRestriction(catalogPat))
				{
					cols.Add(catalogPat);
				}
				if (IsValidRestriction(schemaPat))
				{
					cols.Add(schemaPat);
				}
				cols.Add(funcNamePat);
			}
			if (!colOptions.Refresh)
			{
				cols.Add(new RestrictionValue(1001, null, null, "FunctionName"));
			}
			funcs.RemoveMatchingRules(cols);
			if (colOptions.Suspended)
			{
				funcs.Sort();
			}
			ProcedureInfo[] retVal = funcs.ToArray();
			return retVal;
		}
		/// <summary>
		/// Mirrors GetProcedureParameters for functions via GetParameters. Enumeration through
		/// GetFunctions happens only when no literal name exists, Pinned is set and
		/// EnumerateObjects is on. There is no default-name derivation or passthrough check, and a
		/// ColumnType rule with value "3" is always applied.
		/// </summary>
		internal ProcedureParameterInfo[] GetFunctionColumns(string catalogPattern, string schemaPattern, string funcNamePattern, QueryFlags colOptions)
		{

			IQuerySource connection = this.GetSession();
			RestrictionValue catalogPat = RestrictionValue.Parse(catalogPattern, "CatalogName", colOptions.Logging);
			RestrictionValue schemaPat = RestrictionValue.Parse(schemaPattern, "SchemaName", colOptions.Logging);
			RestrictionValue funcNamePat = RestrictionValue.Parse(funcNamePattern, "FunctionName", colOptions.Logging);
			ParameterList funcColumns = new ParameterList();
			ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
			if (!this.GetBoolOptionOr(OptionKey.MetadataFiltering, false))
			{
				funcColumns.AddItems(connection.GetParameters(catalogPattern, schemaPattern, funcNamePattern));
			}
			else if (IndexOfName((string[])this.GetOption(OptionKey.ClientFilteredMetadata), "FunctionParameters") > -1)
			{
				funcColumns.AddItems(connection.GetParameters(null, null, null));
				if (catalogPat.Kind != 0)
				{
					cols.Add(catalogPat);
				}
				if (schemaPat.Kind != 0)
				{
					cols.Add(schemaPat);
				}
				if (funcNamePat.Kind != 0)
				{
					cols.Add(funcNamePat);
				}
			}
			else
			{
				string catalogName = catalogPat.Kind == 1 ? catalogPat.Value : null;
				string schemaName = schemaPat.Kind == 1 ? schemaPat.Value : null;
				string fullFuncName = funcNamePat.Kind == 1 ? funcNamePat.Value : null;
				if (fullFuncName == null && colOptions.Pinned && this.GetBoolOptionOr(OptionKey.EnumerateObjects, true))
				{
					// GetFunctions will enumerate pairs when EnumerateObjects is on, keep its
					// FunctionName rule unless Cleanable is true, skip sorting, and rethrow on
					// Truncate.
					ConnectionFlags funcOptions = new ConnectionFlags();
					funcOptions.Rebuild = this.GetBoolOptionOr(OptionKey.EnumerateObjects, true);
					funcOptions.Refresh = colOptions.Cleanable;
					funcOptions.Suspended = false;
					funcOptions.Strict = colOptions.Truncate;
					ProcedureInfo[] funcsList = this.GetFunctions(catalogName, schemaName, fullFuncName, funcOptions);
					if (funcsList != null)
					{

						foreach (ProcedureInfo curFunc in funcsList)
						{
							try
							{
								// Each function is queried with its own catalog, schema and name,
								// so one failing function is skipped without losing the rest.
								funcColumns.AddItems(connection.GetParameters(curFunc.GetCatalogName(), curFunc.GetSchemaName(), curFunc.GetName()));
							}
							catch (Exception e)
							{
								if (ExceptionConverter.IsDriverFailure(e) && colOptions.Truncate || IsHandledError(this, e))
								{
									throw;
								}
							}
						}
					}
				}
				else
				{
					funcColumns.AddItems(connection.GetParameters(catalogName, schemaName, fullFuncName));
				}
				if (IsValidRestriction(catalogPat))
				{
					cols.Add(catalogPat);
				}
				if (IsValidRestriction(schemaPat))
				{
					cols.Add(schemaPat);
				}
				if (IsValidRestriction(funcNamePat))
				{
					cols.Add(funcNamePat);
				}
			}
			// This ColumnType rule is added on every path, including the raw-pattern path where no
			// other rule exists.
			RestrictionValue colType = new RestrictionValue(6, "3", null, "ColumnType");
			cols.Add(colType);
			funcColumns.RemoveMatchingRules(cols);
			ProcedureParameterInfo[] retVal = funcColumns.Sort();
			return retVal;
		}
		/// <summary>
		/// Returns foreign-key rows for tables. When the session returns null,
		/// ColumnMapRewriter.BuildForeignKeys builds them instead. With MetadataFiltering off, the
		/// raw patterns are used. Otherwise, when no literal table name exists and Trace is set,
		/// the tables listed by GetDefaultTables and GetViews are queried one by one; if not, the
		/// literal names are used. Pattern rules then prune the result, and Compressed enables
		/// sorting.
		/// </summary>
		internal ExtendedConnectionOptions[] GetTables(string catalogPattern, string schemaPattern, string tableNamePattern, SchemaFlags tableFlags)
		{
			// Encrypted is passed to Parse for all three patterns.
			RestrictionValue catalogOwner = RestrictionValue.Parse(catalogPattern, "CatalogName", tableFlags.Encrypted);
			RestrictionValue schemaOwner = RestrictionValue.Parse(schemaPattern, "SchemaName", tableFlags.Encrypted);
			RestrictionValue tableQualifier = RestrictionValue.Parse(tableNamePattern, "TableName", tableFlags.Encrypted);
			string catalogName = catalogOwner.Kind == 1 ? catalogOwner.Value : null;
			string schemaName = schemaOwner.Kind == 1 ? schemaOwner.Value : null;
			string tableName = tableQualifier.Kind == 1 ? tableQualifier.Value : null;
			KeyColumnList l = new KeyColumnList();
			ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
			IQuerySource connection = this.GetSession();
			if (!this.GetBoolOptionOr(OptionKey.MetadataFiltering, false))
			{
				ExtendedConnectionOptions[] tables = connection.GetForeignKeys(catalogPattern, schemaPattern, tableNamePattern);
				if (tables == null)
				{
					tables = QueryRewriting.ColumnMapRewriter.BuildForeignKeys(this, catalogPattern, schemaPattern, tableNamePattern);
				}
				l.AddItems(tables);
			}
			else
			{
				// There is no ClientFilteredMetadata branch here: with filtering on, either the
				// tables are enumerated or the literal names are used.
				if (tableName == null && tableFlags.Trace)
				{
					// Both listings share these options. EnumerateObjects drives Trace, and
					// Archived also decides whether their failures are rethrown.
					CommandOptions subOpts = new CommandOptions();
					subOpts.Trace = this.GetBoolOptionOr(OptionKey.EnumerateObjects, true);
					subOpts.Retry = tableFlags.Sorted;
					subOpts.Strict = false;
					subOpts.Secure = true;
					subOpts.Async = tableFlags.Archived;
					// A swallowed failure leaves the array null, and the count below treats it as
					// zero rows.
					TableInfo[] views = null;
					try
					{
						views = this.GetDefaultTables(catalogPattern, schemaPattern, tableNamePattern, subOpts);
					}
					catch (Exception e)
					{
						if (ExceptionConverter.IsDriverFailure(e) && tableFlags.Archived || IsHandledError(this, e))
						{
							throw;
						}
					}
					TableInfo[] synonyms = null;
					try
					{
						synonyms = this.GetViews(catalogPattern, schemaPattern, tableNamePattern, subOpts);
					}
					catch (Exception e)
					{
						if (ExceptionConverter.IsDriverFailure(e) && tableFlags.Archived || IsHandledError(this, e))
						{
							throw;
						}
					}
					int viewsCount = views == null ? 0 : views.Length;
					int synonymsCount = synonyms == null ? 0 : synonyms.Length;
					int i = 0;
					int cnt = viewsCount + synonymsCount;
					// Walks both arrays as one sequence. Example: 3 views and 2 synonyms give cnt
					// 5, and i = 3 selects synonyms[0].
					for (i = 0; i < cnt; ++i)
					{
						try
						{
							TableInfo curView = i < viewsCount ? views[i] : synonyms[i - viewsCount];
							ExtendedConnectionOptions[] tables = connection.GetForeignKeys(curView.GetCatalogName(), curView.GetSchemaName(), curView.GetTableName());
							if (tables == null)
							{
								tables = QueryRewriting.ColumnMapRewriter.BuildForeignKeys(this, curView.GetCatalogName(), curView.GetSchemaName(), curView.GetTableName());
							}
							l.AddItems(tables);
						}
						catch (Exception e)
						{
							// A failure for one table skips only that table's keys unless the
							// rethrow rule applies.
							if (ExceptionConverter.IsDriverFailure(e) && tableFlags.Archived || IsHandledError(this, e))
							{
								throw;
							}
						}
					}
				}
				else
				{
					ExtendedConnectionOptions[] tables = connection.GetForeignKeys(catalogName, schemaName, tableName);
					if (tables == null)
					{
						tables = QueryRewriting.ColumnMapRewriter.BuildForeignKeys(this, catalogName, schemaName, tableName);
					}
					l.AddItems(tables);
				}
				if (IsValidRestriction(catalogOwner))
				{
					cols.Add(catalogOwner);
				}
				if (IsValidRestriction(schemaOwner))
				{
					cols.Add(schemaOwner);
				}
				if (IsValidRestriction(tableQualifier))
				{
					cols.Add(tableQualifier);
				}
			}
			// On the MetadataFiltering-off path cols is empty, so only the session's own filtering
			// applies there.
			l.RemoveMatchingRules(cols);
			if (tableFlags.Compressed)
			{
				l.Sort();
			}
			return l.ToArray();
		}

		/// <summary>
		/// Resolves the catalogs to report. A Kind 1 pattern is used as a literal name. Otherwise
		/// the name comes from settings when SupportsCatalogs is on, or from GetDefaultCatalog when
		/// it is off. With SupportsCatalogs on and still no name, every entry from GetVisibleViews
		/// is listed; otherwise one entry is built, possibly with a null name. On a swallowed
		/// error, the partly filled list is returned.
		/// </summary>
		private CatalogInfo[] GetCatalogs(string catalogPattern, bool throwExOnFilterError)
		{
			RestrictionValue catalogOwner = RestrictionValue.Parse(catalogPattern, "CatalogName", true);
			string catalogName = catalogOwner.Kind == 1 ? catalogOwner.Value : null;
			ColumnCollection catalogsList = new ColumnCollection();
			bool deriveCatalogFromConn = this.GetBoolOptionOr(OptionKey.SupportsCatalogs, false);
			if (catalogName == null)
			{
				if (deriveCatalogFromConn)
				{
					// GetStringOption yields the name of a setting whose value GetSettingString
					// reads; the "catalog" setting is the fallback when that value is null or
					// empty.
					if (StringUtil2.IsNullOrEmpty(this.GetSettingString(this.GetStringOption(OptionKey.Catalog))) == false)
					{
						catalogName = this.GetSettingString(this.GetStringOption(OptionKey.Catalog));
					}
					else if (StringUtil2.IsNullOrEmpty(this.GetSettingString("catalog")) == false)
					{
						catalogName = this.GetSettingString("catalog");
					}
				}
				else
				{
					catalogName = this.GetDefaultCatalog();
				}
			}
			try
			{
				if (deriveCatalogFromConn)
				{
					if (catalogName == null)
					{
						CatalogInfo[] catalogsList1 = this.GetVisibleViews();
						foreach (CatalogInfo catalog in catalogsList1)
						{
							catalogsList.AddItem(new CatalogInfo(catalog.GetName(), null));
						}
					}
					else
					{
						catalogsList.AddItem(new CatalogInfo(catalogName, null));
					}
				}
				else
				{
					// With SupportsCatalogs off, exactly one entry is returned, even when
					// GetDefaultCatalog gave null.
					catalogsList.AddItem(new CatalogInfo(catalogName, null));
				}
				// Pattern filtering runs only when no catalog name was resolved; a resolved name
				// is returned unfiltered.
				if (catalogName == null)
				{
					ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
					if (catalogOwner.Kind != 0)
					{
						cols.Add(catalogOwner);
					}
					if (cols.Size() > 0)
					{
						catalogsList.RemoveMatchingRules(cols);
					}
				}
			}
			catch (Exception e)
			{
				// Rethrown errors are wrapped by ConvertWithContext with ErrorCode.MetadataError,
				// unlike the plain rethrows in the public lookups.
				if (ExceptionConverter.IsDriverFailure(e) && throwExOnFilterError || IsHandledError(this, e))
				{
					throw ExceptionConverter.ConvertWithContext(e, ErrorCode.MetadataError);
				}
			}
			return catalogsList.ToArray();
		}

		/// <summary>
		/// Produces the catalog/schema pairs that procedure and function enumeration iterate.
		/// Missing names are resolved from settings or connection defaults, the same way as in
		/// GetCatalogs. Four cases are chosen by SupportsCatalogs and SupportsSchemas. User-defined
		/// view schemas may be merged in, and when no schema was resolved the remaining pairs are
		/// pruned by the non-Kind-0 patterns.
		/// </summary>
		private SessionInfo[] GetTableSet(string catalogPattern, string schemaPattern, bool includeUserViews, bool throwExOnFilterError)
		{
			RestrictionValue catalogOwner = RestrictionValue.Parse(catalogPattern, "CatalogName", true);
			RestrictionValue schemaOwner = RestrictionValue.Parse(schemaPattern, "SchemaName", true);
			string catalogName = catalogOwner.Kind == 1 ? catalogOwner.Value : null;
			string schemaName = schemaOwner.Kind == 1 ? schemaOwner.Value : null;
			CatalogInfo[] catalogsList1 = null;
			SchemaList catSchList = new SchemaList();
			bool deriveCatalogFromConn = this.GetBoolOptionOr(OptionKey.SupportsCatalogs, false);
			bool deriveSchemaFromConn = this.GetBoolOptionOr(OptionKey.SupportsSchemas, false);
			if (catalogName == null)
			{
				if (deriveCatalogFromConn)
				{
					if (StringUtil2.IsNullOrEmpty(this.GetSettingString(this.GetStringOption(OptionKey.Catalog))) == false)
					{
						catalogName = this.GetSettingString(this.GetStringOption(OptionKey.Catalog));
					}
					else if (StringUtil2.IsNullOrEmpty(this.GetSettingString("catalog")) == false)
					{
						catalogName = this.GetSettingString("catalog");
					}
				}
				else
				{
					catalogName = this.GetDefaultCatalog();
				}
			}
			if (schemaName == null)
			{
				if (deriveSchemaFromConn)
				{
					if (StringUtil2.IsNullOrEmpty(this.GetSettingString(this.GetStringOption(OptionKey.Schema))) == false)
					{
						schemaName = this.GetSettingString(this.GetStringOption(OptionKey.Schema));
					}
					else if (StringUtil2.IsNullOrEmpty(this.GetSettingString("schema")) == false)
					{
						schemaName = this.GetSettingString("schema");
					}
				}
				else
				{
					schemaName = this.GetDefaultSchema();
				}
			}
			try
			{
				// Example: both options on, catalog "c" and schema "s" resolved, gives the single
				// pair (c, s) without calling GetTablesFiltered.
				if (deriveCatalogFromConn && deriveSchemaFromConn)
				{
					SessionInfo[] schema;
					if (catalogName != null && schemaName != null)
					{
						schema = new SessionInfo[1];
						schema[0] = new SessionInfo(catalogName, schemaName, null);
					}
					else
					{
						schema = this.GetTablesFiltered(catalogName, throwExOnFilterError);
					}
					if (schema != null)
					{
						foreach (SessionInfo curCschema in schema)
						{
							// Pairs from GetTablesFiltered are kept when their schema equals the
							// resolved schema, or all of them when no schema was resolved.
							if (schemaName == null || StringUtil2.AreEqual(curCschema.GetValue(), schemaName))
							{
								catSchList.AddItem(curCschema);
							}
						}
					}
				}
				else if (deriveCatalogFromConn && !deriveSchemaFromConn)
				{
					if (catalogName == null)
					{
						catalogsList1 = this.GetVisibleViews();
						// A null catalog list adds nothing, because the loop condition checks for
						// null.
						for (int i = 0; catalogsList1 != null && i < catalogsList1.Length; i++)
						{
							catSchList.AddItem(new SessionInfo(catalogsList1[i].GetName(), schemaName, null));
						}
					}
					else
					{
						catSchList.AddItem(new SessionInfo(catalogName, schemaName, null));
					}
				}
				else if (!deriveCatalogFromConn && deriveSchemaFromConn)
				{
					if (schemaName == null)
					{
						SessionInfo[] schema = this.GetTablesFiltered(null, throwExOnFilterError);
						if (schema != null)
						{
							foreach (SessionInfo curCschema in schema)
							{
								catSchList.AddItem(curCschema);
							}
						}
					}
					else
					{
						catSchList.AddItem(new SessionInfo(catalogName, schemaName, null));
					}
				}
				else
				{
					catSchList.AddItem(new SessionInfo(catalogName, schemaName, null));
				}
				// User-defined views are merged only when requested, passthrough is off and a
				// views path is set. The stored source is added before the file source, and a pair
				// is added only if FindIndex does not already find its name and value.
				if (includeUserViews && !this.ConnectionStringBuilder.IsPassthrough() && StringUtil2.IsNullOrEmpty(this.GetUserDefinedViewsPath()) != true)
				{
					ViewSourceCollector catSch_intern = new ViewSourceCollector(this, null);
					if (this.LookupSetting("UserDefinedViewsStore") != null)
					{
						object udvStore = this.LookupSetting("UserDefinedViewsStore");
						catSch_intern.Add(new StoredViewSource(this, udvStore));
					}
					catSch_intern.Add(FileViewSource.Open(this, this.GetUserDefinedViewsPath()));
					if (catSch_intern.HasViews())
					{
						SessionInfo[] udvs = catSch_intern.GetSchemas();
						foreach (SessionInfo curCschema in udvs)
						{
							if (catSchList.FindIndex(curCschema.GetName(), curCschema.GetValue()) == -1)
							{
								catSchList.AddItem(curCschema);
							}
						}
					}
				}
				// Pruning runs only when schemaName is still null; a resolved schema leaves the
				// list as built.
				if (schemaName == null)
				{
					ResultList<RestrictionValue> cols = new ResultList<RestrictionValue>();
					if (catalogOwner.Kind != 0)
					{
						cols.Add(catalogOwner);
					}
					if (schemaOwner.Kind != 0)
					{
						cols.Add(schemaOwner);
					}
					if (cols.Size() > 0)
					{
						catSchList.RemoveMatchingRules(cols);
					}
				}
			}
			catch (Exception e)
			{
				if (ExceptionConverter.IsDriverFailure(e) && throwExOnFilterError || IsHandledError(this, e))
				{
					throw ExceptionConverter.ConvertWithContext(e, ErrorCode.MetadataError);
				}
			}
			return catSchList.ToArray();
		}

		#region "Internal directory implementation"

		/// <summary>
		/// Creates the ConnectionMetadata in Lifecycles on first use and returns that same instance
		/// on later calls.
		/// </summary>
		private ConnectionMetadata GetStateHolder()
		{
			if (Lifecycles == null)
			{
				Lifecycles = new ConnectionMetadata(this);
			}
			return Lifecycles;
		}

		private IQuerySource GetSession()
		{
			return AcquireSession(true);
		}

		/// <summary>
		/// XOR toggles the UserDefinedViewsFlag bit. With useDefaultFlags true, MetadataFlags is
		/// passed unchanged; with false, a set bit is cleared and a clear bit is set.
		/// </summary>
		private IQuerySource AcquireSession(bool useDefaultFlags)
		{
			ConnectionMetadata metadata = GetStateHolder();
			long input = metadata.MetadataFlags;
			if (useDefaultFlags == false)
			{
				input ^= ConnectionMetadata.UserDefinedViewsFlag;
			}
			return metadata.GetStore(input);
		}

		/// <summary>
		/// Creates Lifecycles the same way as GetStateHolder, but selects the store using
		/// SettingsFlags instead of MetadataFlags.
		/// </summary>
		private IQuerySource GetRsbSession()
		{
			if (Lifecycles == null)
			{
				Lifecycles = new ConnectionMetadata(this);
			}
			return Lifecycles.GetStore(Lifecycles.SettingsFlags);
		}

		#endregion

		/// <summary>
		/// Keeps only the columns whose IsKey is true from GetReferencesWithOptions(..., true),
		/// preserving their order.
		/// </summary>
		private ColumnInfo2[] GetRoutineParameters(string catalog, string schema, string table)
		{
			ColumnList2 references = GetReferencesWithOptions(catalog, schema, table, true);
			ColumnList2 keyColumns = new ColumnList2();
			foreach (ColumnInfo2 column in references.ToArray())
			{
				if (column.IsKey() == true)
				{
					keyColumns.AddItem(column);
				}
			}
			return keyColumns.ToArray();
		}

		/// <summary>
		/// Reads column info through GetColumnInfo with caching and locks on and schema use off.
		/// Each column with a non-empty key name is converted by ToKeyColumns, and all conversions
		/// share one PropertyTable. A swallowed failure, a null result or no key columns all return
		/// TypeMapper.EmptyColumns.
		/// </summary>
		private ConnectionOptions2[] ReadColumns(string catalog, string schema, string table, bool desiredNullable)
		{
			ColumnInfo2[] mviewCols = null;

			try
			{

				SchemaOptions subOpts = new SchemaOptions();
				subOpts.UseCache = true;
				subOpts.UseSchema = false;
				subOpts.UseLocks = true;
				subOpts.Verbose = desiredNullable;
				mviewCols = this.GetColumnInfo(catalog, schema, table, subOpts);
			}
			catch (Exception e)
			{
				// Same rethrow rule as the callers: a driver failure with desiredNullable set, or
				// IsHandledError returning true.
				if (ExceptionConverter.IsDriverFailure(e) && desiredNullable || IsHandledError(this, e))
				{
					throw;
				}
			}
			ConnectionOptions2[] retVals;
			if (mviewCols == null)
			{
				retVals = TypeMapper.EmptyColumns;
			}
			else
			{
				ItemList2 colsList = null;
				// colMap is shared across every ToKeyColumns call in this loop, so state one
				// conversion stores there is visible to the next.
				PropertyTable colMap = new PropertyTable();
				foreach (ColumnInfo2 mviewCol in mviewCols)
				{
					if (StringUtil2.IsNullOrEmpty(mviewCol.GetKeyName()) != true)
					{
						if (colsList == null)
						{
							colsList = new ItemList2();
						}
						colsList.AddItems(QueryRewriting.ColumnMapRewriter.ToKeyColumns(mviewCol, colMap));
					}
				}
				if (colsList == null)
				{
					retVals = TypeMapper.EmptyColumns;
				}
				else
				{
					retVals = colsList.ToArray();
				}
			}
			return retVals;
		}

		/// <summary>
		/// True when any of the profile's Option1 through Option10 flags is set.
		/// </summary>
		private static bool HasAnyFlag(ServerProfile rs)
		{
			bool retVal = rs.Option1 == true || rs.Option2 == true || rs.Option3 == true || rs.Option4 == true || rs.Option5 == true || rs.Option6 == true || rs.Option7 == true || rs.Option8 == true || rs.Option8 == true || rs.Option9 == true || rs.Option10 == true;
			return retVal;
		}

		/// <summary>
		/// The script repository is created once and then reused by both RSB lookups.
		/// </summary>
		private ScriptRepository GetRsbStore()
		{
			if (rsbStore == null)
			{
				rsbStore = new ScriptRepository(this, null);
			}
			return rsbStore;
		}
		/// <summary>
		/// Any parsing exception is absorbed and replaced by a default-constructed
		/// ProviderSettings, so callers always receive an instance.
		/// </summary>
		public ProviderSettings CreateDefaultProvider()
		{
			try
			{
				return ProviderSettings.Parse(GetRedactedConnectionString(), null, null);
			}
			catch (Exception)
			{
				return new ProviderSettings();
			}
		}
		/// <summary>
		/// Looks up "&lt;name&gt;.&lt;extension&gt;" in the script repository and accepts it only
		/// if its first result row matches. Example: name "p" and extension "rsb" resolve "p.rsb".
		/// other:catalog and other:schema must equal the requested values when both sides are
		/// non-null, and info:name must equal name. A null name, no file or no rows return null.
		/// </summary>
		private ObjectInfo FindRsbEntry(string catalog, string schema, string name, string extension)
		{
			ObjectInfo retVal;
			if (name == null)
			{
				retVal = null;
			}
			else
			{
				ScriptRepository subdirList = GetRsbStore();
				ObjectInfo subdir = subdirList.ResolveFile(name + "." + extension);
				if (subdir == null)
				{
					retVal = null;
				}
				else
				{
					ResultList<ResultRow> infoList = subdirList.FetchResults(subdir);
					if (infoList.Size() <= 0)
					{
						retVal = null;
					}
					else
					{
						ResultRow firstInfo = infoList.ItemAt(0);
						string otherCatalog = firstInfo.GetString("other:catalog");
						// A null requested catalog, or a row without other:catalog, skips this
						// check rather than failing it.
						if (catalog != null && otherCatalog != null && StringUtil2.AreEqual(catalog, otherCatalog) != true)
						{
							retVal = null;
						}
						else
						{
							string otherSchema = firstInfo.GetString("other:schema");
							if (schema != null && otherSchema != null && StringUtil2.AreEqual(schema, otherSchema) != true)
							{
								retVal = null;
							}
							else
							{
								string infoName = firstInfo.GetString("info:name");
								if (StringUtil2.AreEqual(name, infoName) != true)
								{
									retVal = null;
								}
								else
								{

									retVal = subdir;
								}
							}
						}
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Rebuilds each column through ColumnInfo2.Create. Its position i in the list is passed as
		/// the second argument, and the remaining slots take either the original column's values or
		/// the fixed constants shown. A null list yields an empty ColumnList2.
		/// </summary>
		private static ColumnList2 CopyRoutines(ColumnList2 keysList)
		{
			ResultList<ColumnInfo2> newPkList = new ResultList<ColumnInfo2>();
			if (keysList != null)
			{
				for (int i = 0; i < keysList.Count(); i++)
				{
					ColumnInfo2 curKey = ((NamedItemList<ColumnInfo2>)keysList).GetItemAt(i);

					ColumnInfo2 newCurKey =
							ColumnInfo2.Create(
									curKey,
									i,
									curKey.GetCatalogName(),
									curKey.GetSchemaName(),
									curKey.GetColumnName(),
									curKey.GetTypeName(),
									curKey.GetTableName(),
									curKey.GetDisplayName(),
									curKey.GetDataType(),
									0,
									curKey.GetPrecision(),
									curKey.GetScale(),
									curKey.GetRemarks(),
									false,
									false,
									false,
									true,
									false,
									false,
									false,
									curKey.GetDefaultValue(),
									null);

					newPkList.Add(newCurKey);
				}
			}
			return new ColumnList2(newPkList.ToArray());
		}
		/// <summary>
		/// Keys are lowercased before storing or removing, so lookups must use lowercase keys. A
		/// null pattern removes the entry, and any other value overwrites it.
		/// </summary>
		private static void SetOrRemoveCache(PropertyTable filtTable, string keyName, string filterPattern)
		{
			string lcKey = keyName.ToLower();
			if (filterPattern == null)
			{
				if (filtTable.ContainsKey(lcKey) == true)
				{
					filtTable.Remove(lcKey);
				}
			}
			else
			{
				filtTable.Set(lcKey, filterPattern);
			}
		}
		/// <summary>
		/// Produces the connection instance id.  Each connection assigned
		/// a unique value (incrementally).
		/// </summary>
		/// <returns> the string representation of the connection instance id</returns>
		internal static string NextId()
		{
			// Interlocked.Increment makes the increment and read atomic, so concurrent callers
			// never receive the same id.
			string connInstId = "" + System.Threading.Interlocked.Increment(ref Counter);
			return connInstId;
		}
		/// <summary>
		/// Returns the index of the first entry equal to qualifierName, or -1 for a null array or
		/// no match. Example: ["Functions", "Procedures"] with "Procedures" gives 1.
		/// </summary>
		private static int IndexOfName(string[] qualifierVals, string qualifierName)
		{
			int matchInd = -1;
			if (qualifierVals != null)
			{
				for (int i = 0; i < qualifierVals.Length; i++)
				{
					if (StringUtil2.AreEqual(qualifierVals[i], qualifierName))
					{
						matchInd = i;
						break;
					}
				}
			}

			return matchInd;
		}
		private static bool IsValidRestriction(RestrictionValue restriction)
		{
			// Kinds 2 through 6 pass. Kind 0, Kind 1 and any other kind, such as 1001, are
			// rejected.
			bool flag = restriction.Kind == 4 || restriction.Kind == 2 || restriction.Kind == 3 || restriction.Kind == 5 || restriction.Kind == 6;
			return flag;
		}
		/// <summary>
		/// Decides from the connection's MetadataErrorMode whether a caught metadata error should
		/// be rethrown. ReportAll always rethrows, ReportDriverErrors rethrows only driver
		/// failures, and any other mode never does. Every error that is not rethrown is logged at
		/// level 1 under SqlTranscript.
		/// </summary>
		public static bool IsHandledError(ConnectionBase qei, Exception recToThrowUp)
		{
			MetadataErrorMode meType =
					QueryRewriting.ColumnMapRewriter.GetErrorMode((IConnectionHost)qei);
			bool throwEx;
			switch (meType)
			{
				case MetadataErrorMode.ReportDriverErrors:
					throwEx = ExceptionConverter.IsDriverFailure(recToThrowUp);
					break;
				case MetadataErrorMode.ReportAll:
					throwEx = true;
					break;
				default:
					throwEx = false;
					break;
			}
			if (throwEx == false)
			{
				qei.LogMessage(1, LogCategory.SqlTranscript, ExceptionText.Describe(recToThrowUp), new object[0]);
			}
			return throwEx;
		}

		public void ValidateErrors()
		{
			// Validation runs only when at least one data source exists.
			ResultList<ConnectionDescriptor> cachedStmts = GetDataSources();
			if (cachedStmts != null && cachedStmts.Size() != 0)
			{
				PropertyValidator cacheLoad = new PropertyValidator(
												this.properties,
												cachedStmts,
												this.CreateDefaultCommand());
				// Validates ResolverCache first, then the StatementBuilders option, which is null
				// when unset. The collected error is thrown only after both validations ran.
				cacheLoad.Validate(ResolverCache);
				PropertyDictionary<string, IStatementBuilder[]> deriveTblsToClearBasedOnConn =
										(PropertyDictionary<string, IStatementBuilder[]>)this.GetObjectOptionOr(
														OptionKey.StatementBuilders,
														null);
				cacheLoad.Validate(deriveTblsToClearBasedOnConn);
				LogException clearCacheError = cacheLoad.GetError();
				if (clearCacheError != null)
				{
					throw clearCacheError;
				}
			}
		}
		/// <summary>
		/// Warns when a string-valued property appears in DriverMetadata.SearchKeys and its value
		/// differs from the entry InitialCount positions further on. The message includes the entry
		/// MaxRetries positions further on. Values that are not strings, and names that are not
		/// found, are ignored.
		/// </summary>
		private void WarnDeprecatedProperty(string connPropName, object connProp)
		{
			if (connProp is string)
			{
				int depPropInd = DriverMetadata.IndexOfSearchKey(connPropName);
				if (depPropInd >= 0)
				{
					string replacementProp = DriverMetadata.SearchKeys[depPropInd + DriverMetadata.InitialCount];
					if (StringUtil2.AreEqual(replacementProp, (string)connProp) != true)
					{
						LogCategory category = LogCategory.InfoConnect;
						string str = "Warning: The property {0} has been deprecated, and will be removed in future versions of {1}." + " To make sure this connection keeps working, please unset this property." + " Explanation: {2}";
						object[] newObjectVar = new object[]
				{
					connPropName,
					DriverMetadata.ProductName,
					DriverMetadata.SearchKeys[depPropInd + DriverMetadata.MaxRetries]
				}
						;
						LogMessage(1, category, str, newObjectVar);
					}
				}
			}
		}
		internal sealed partial class SessionProxy : DelegatingConnection2, IResolver
		{
			private Connection owner;

			#region "Public Constructors"

			/// <summary>
			/// The owning Connection is kept in owner, and base receives it and masterFactory in
			/// the reverse order of this constructor's parameters.
			/// </summary>
			public SessionProxy(IQuerySource masterFactory, Connection proxyDataSrc) : base(proxyDataSrc, masterFactory)
			{
				owner = proxyDataSrc;
			}

			#endregion
		}
	}
}
