/*
 * Wraps schema metadata lookups so that each call is logged with its timing and its rows are
 * rewritten according to connection settings, fans tracker callbacks out to several listeners, and
 * builds and caches chains of metadata stores keyed by a flag value. LoggedSchemaReader forwards
 * each query to its inner builder. It then clears catalog or schema fields, passes identifiers
 * through StringUtil.vM or remaps values as the owner's settings ask, and rebuilds an entry only
 * when something changed. Its table listing merges rows from the inner builder with names
 * configured in the Tables and Views settings. ComponentFactory turns a flag value into a
 * decorator chain around the connection's header info, with LoggedSchemaReader directly around it
 * when FlagReadOnly is set, and keeps one chain per flag value until DisposeStores clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using System.Web;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Linq;

namespace DataProvider
{
  internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter
  {
    internal sealed partial class LoggedSchemaReader : DelegatingConnection, IDictionaryStore
    {
      /// <summary>
      /// Logs the request at level 2, times the inner GetSequences call and rewrites entries from
      /// the settings cache. It then logs a level-1 summary with the row count and the difference
      /// of the two Clock.r readings as milliseconds. A null result is returned as is and logged as
      /// 0 results. On any exception the error is logged at level 1 and rethrown, so callers still
      /// see the inner failure.
      /// </summary>
      public override SchemaEntry[] GetSequences(string catalog, string schema, string name)
      {
        owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}));
        long start = Clock.r();
        try
        {
          SchemaEntry[] result = this.GetInner().GetSequences(catalog, schema, name);
          if (result != null)
          {
            ConnectionContext.SchemaLoader2 settings = owner.GetSettingsCache();
            // The loop is skipped when no setting asks for a change, leaving the inner builder's
            // array untouched.
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
            {
              int index = 0, count = result.Length;
              while (index < count)
              {
                SchemaEntry entry = result[index];
                // The three fields are read through GetKeyName, GetTableName and GetSchemaName.
                // They are passed back in that order as the catalog, schema and object arguments
                // of WithTable.
                string catalogName = entry.GetKeyName(), schemaName = entry.GetTableName(), objectName = entry.GetSchemaName();
                bool changed = false;
                // Clearing counts as a change only when the field held a value, so an entry whose
                // value here is already null is not rebuilt for this reason.
                if (!settings.ReturnCatalog && catalogName != null)
                {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null)
                {
                  schemaName = null;
                  changed = true;
                }
                // With UpperCaseIdentifiers set, every entry is marked changed and rebuilt, even
                // if StringUtil.vM leaves its strings the same.
                if (settings.UpperCaseIdentifiers)
                {
                  catalogName = StringUtil.vM(catalogName);
                  schemaName = StringUtil.vM(schemaName);
                  objectName = StringUtil.vM(objectName);
                  changed = true;
                }
                if (changed)
                {
                  // Writes into the array returned by the inner builder; the column name,
                  // nullability and collation are carried over from the old entry.
                  result[index] = SchemaEntry.WithTable(entry, catalogName, schemaName, objectName, entry.GetColumnName(), entry.IsNullable(), entry.GetCollation());
                }
                index++;
              }
            }
          }
          long end = Clock.r();
          // The end reading is taken after the rewrite loop, so the reported milliseconds include
          // the post-processing.
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[2]{result == null ? 0 : result.Length, end - start}));
          return result;
        }
        catch (Exception ex)
        {
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Error: {0}", new object[1]{StringUtil.xB(ex)}));
          // A bare throw keeps the inner exception and its stack trace for the caller.
          throw;
        }
      }

      /// <summary>
      /// Follows the same logging and rewrite pattern as GetSequences, for ColumnInfo2 rows.
      /// MapResultColumnsAsOutParameters is an extra trigger that enters the loop even when no
      /// identifier setting is on.
      /// </summary>
      public override ColumnInfo2[] GetConstraints(string catalog, string schema, string name)
      {
        owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}));
        long start = Clock.r();
        try
        {
          ColumnInfo2[] result = this.GetInner().GetConstraints(catalog, schema, name);
          if (result != null)
          {
            ConnectionContext.SchemaLoader2 settings = owner.GetSettingsCache();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema || settings.MapResultColumnsAsOutParameters)
            {
              int index = 0;
              while (index < result.Length)
              {
                ColumnInfo2 item = result[index];
                // The GetTableName value is the one cleared when ReturnCatalog is off. The
                // GetCatalogName value is only passed through vM. Both return to CloneWithLayout
                // in those same positions.
                string tableName = item.GetTableName(), schemaName = item.GetSchemaName(), catalogName = item.GetCatalogName(), typeName = item.GetDataTypeName();
                int columnType = item.GetLength();
                bool changed = false;
                if (!settings.ReturnCatalog && tableName != null)
                {
                  tableName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null)
                {
                  schemaName = null;
                  changed = true;
                }
                // Example: with MapResultColumnsAsOutParameters on, an item whose GetLength
                // returns 6 is rebuilt with 4 in that slot; any other value is kept and does not
                // by itself mark the item changed.
                if (settings.MapResultColumnsAsOutParameters && columnType == 6)
                {
                  columnType = 4;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers)
                {
                  tableName = StringUtil.vM(tableName);
                  schemaName = StringUtil.vM(schemaName);
                  catalogName = StringUtil.vM(catalogName);
                  typeName = StringUtil.vM(typeName);
                  changed = true;
                }
                if (changed)
                {
                  // CloneWithLayout receives the possibly remapped value in the slot that was read
                  // from GetLength; every other field comes from the old item.
                  result[index] = ColumnInfo2.CloneWithLayout(item, item.GetOrdinal(), item.GetLabel(), tableName, schemaName, catalogName, typeName, columnType, item.GetPrecision(), item.GetScale(), item.GetRadix(), item.GetKind(), item.IsUnique(), item.IsReadOnly(), item.GetCollation(), item.GetComment());
                }
                index++;
              }
            }
          }
          long end = Clock.r();
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[2]{result == null ? 0 : result.Length, end - start}));
          return result;
        }
        catch (Exception ex)
        {
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Error: {0}", new object[1]{StringUtil.xB(ex)}));
          throw;
        }
      }

      /// <summary>
      /// Mirrors GetSequences but rebuilds through SchemaEntry.WithColumn, which also carries over
      /// the original entry's GetCatalogName value.
      /// </summary>
      public override SchemaEntry[] GetTriggers(string catalog, string schema, string name)
      {
        owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}));
        long start = Clock.r();
        try
        {
          SchemaEntry[] result = this.GetInner().GetTriggers(catalog, schema, name);
          if (result != null)
          {
            ConnectionContext.SchemaLoader2 settings = owner.GetSettingsCache();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
            {
              int index = 0, count = result.Length;
              while (index < count)
              {
                SchemaEntry entry = result[index];
                string catalogName = entry.GetKeyName(), schemaName = entry.GetTableName(), objectName = entry.GetSchemaName();
                bool changed = false;
                if (!settings.ReturnCatalog && catalogName != null)
                {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null)
                {
                  schemaName = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers)
                {
                  catalogName = StringUtil.vM(catalogName);
                  schemaName = StringUtil.vM(schemaName);
                  objectName = StringUtil.vM(objectName);
                  changed = true;
                }
                if (changed)
                {
                  result[index] = SchemaEntry.WithColumn(entry, catalogName, schemaName, objectName, entry.GetCatalogName(), entry.GetColumnName(), entry.IsNullable(), entry.GetCollation());
                }
                index++;
              }
            }
          }
          long end = Clock.r();
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[2]{result == null ? 0 : result.Length, end - start}));
          return result;
        }
        catch (Exception ex)
        {
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Error: {0}", new object[1]{StringUtil.xB(ex)}));
          throw;
        }
      }

      /// <summary>
      /// Mirrors GetConstraints without the 6-to-4 remapping. Changed rows go through
      /// CloneWithOptions, which also receives the column name and the original GetLength value.
      /// </summary>
      public override ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string name)
      {
        owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}));
        long start = Clock.r();
        try
        {
          ColumnInfo2[] result = this.GetInner().GetUniqueKeys(catalog, schema, name);
          if (result != null)
          {
            ConnectionContext.SchemaLoader2 settings = owner.GetSettingsCache();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
            {
              int index = 0;
              while (index < result.Length)
              {
                ColumnInfo2 item = result[index];
                string tableName = item.GetTableName(), schemaName = item.GetSchemaName(), catalogName = item.GetCatalogName(), typeName = item.GetDataTypeName();
                bool changed = false;
                if (!settings.ReturnCatalog && tableName != null)
                {
                  tableName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null)
                {
                  schemaName = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers)
                {
                  tableName = StringUtil.vM(tableName);
                  schemaName = StringUtil.vM(schemaName);
                  catalogName = StringUtil.vM(catalogName);
                  typeName = StringUtil.vM(typeName);
                  changed = true;
                }
                if (changed)
                {
                  result[index] = ColumnInfo2.CloneWithOptions(item, item.GetOrdinal(), item.GetLabel(), tableName, schemaName, catalogName, item.GetColumnName(), typeName, item.GetLength(), item.GetPrecision(), item.GetScale(), item.GetRadix(), item.GetKind(), item.IsUnique(), item.IsReadOnly(), item.GetCollation(), item.GetComment());
                }
                index++;
              }
            }
          }
          long end = Clock.r();
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[2]{result == null ? 0 : result.Length, end - start}));
          return result;
        }
        catch (Exception ex)
        {
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed procedure parameters schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Error: {0}", new object[1]{StringUtil.xB(ex)}));
          throw;
        }
      }

      /// <summary>
      /// Follows the same pattern for ParameterDescriptor rows. A separate catch for
      /// NativeExecuteException logs a warning at level 2 instead of an error at level 1.
      /// </summary>
      public override ParameterDescriptor[] GetKeys(string catalog, string schema, string name)
      {
        owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing indexes schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}));
        long start = Clock.r();
        try
        {
          ParameterDescriptor[] result = this.GetInner().GetKeys(catalog, schema, name);
          if (result != null)
          {
            ConnectionContext.SchemaLoader2 settings = owner.GetSettingsCache();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
            {
              int index = 0;
              while (index < result.Length)
              {
                ParameterDescriptor item = result[index];
                // The alias is cleared when ReturnCatalog is off and the description when
                // ReturnSchema is off; all five strings go through vM when UpperCaseIdentifiers is
                // on.
                string alias = item.GetAlias(), description = item.GetDescription(), category = item.GetCategory(), label = item.GetLabel(), path = item.GetPath();
                bool changed = false;
                if (!settings.ReturnCatalog && alias != null)
                {
                  alias = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && description != null)
                {
                  description = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers)
                {
                  alias = StringUtil.vM(alias);
                  description = StringUtil.vM(description);
                  category = StringUtil.vM(category);
                  label = StringUtil.vM(label);
                  path = StringUtil.vM(path);
                  changed = true;
                }
                if (changed)
                {
                  // CopyWith receives path before label in its argument order; the optional,
                  // secret, length and value fields come from the original item.
                  result[index] = ParameterDescriptor.CopyWith(item, alias, description, category, path, label, item.IsOptional(), item.IsSecret(), item.GetMinLength(), item.GetValue(), item.GetMaxLength());
                }
                index++;
              }
            }
          }
          long end = Clock.r();
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[2]{result == null ? 0 : result.Length, end - start}));
          return result;
        }
        catch (NativeExecuteException warning)
        {
          // This clause has to stay ahead of the general catch, because C# rejects a catch for a
          // derived exception placed after one for Exception; both clauses rethrow.
          owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Warning: {0}", new object[1]{StringUtil.xB(warning)}));
          throw;
        }
        catch (Exception ex)
        {
          owner.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[1]{name == null ? "<NULL>" : name}) + " " + LocalizedMessages2.Format("Error: {0}", new object[1]{StringUtil.xB(ex)}));
          throw;
        }
      }

      /// <summary>
      /// Uses Next, not GetInner, and forwards only when Next implements IDictionaryStore;
      /// otherwise it returns null instead of throwing.
      /// </summary>
      public ResultSet ResolvePrimary(string key)
      {
        return (Next is IDictionaryStore ? ((IDictionaryStore)Next).ResolvePrimary(key) : null);
      }

      public ResultSet ResolveSecondary(string key)
      {
        return (Next is IDictionaryStore ? ((IDictionaryStore)Next).ResolveSecondary(key) : null);
      }

      /// <summary>
      /// Does nothing when Next does not implement IDictionaryStore.
      /// </summary>
      public void SwitchRoute(string route)
      {
        if (Next is IDictionaryStore)
          ((IDictionaryStore)Next).SwitchRoute(route);
      }

      /// <summary>
      /// Passes straight through, with no logging and no settings rewrite for procedures.
      /// </summary>
      public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string name, int kind)
      {
        ColumnDescriptor3[] result = this.GetInner().GetProcedures(catalog, schema, name, kind);
        return result;
      }

      /// <summary>
      /// Returns tables and views, merging the inner builder's rows with names from the Tables and
      /// Views settings and then rewriting rows from those settings. It reads owner.SchemaLoader
      /// after calling Load on it, rather than GetSettingsCache as the public queries do.
      /// </summary>
      private ColumnKey[] ListTables(string catalog, string schema, string tableName, string[] tableTypes)
      {
        owner.SchemaLoader.Load(owner);
        ConnectionContext.SchemaLoader2 settings = owner.SchemaLoader;
        // When StringUtil.Sd gives null, both configured lists are used; otherwise a list is used
        // only if its type key, TABLE or VIEW, is present.
        System.Collections.Generic.IDictionary<string, string> types = StringUtil.Sd(tableTypes); string tableList = null, viewList = null;
        if (types == null)
        {
          tableList = settings.Tables; viewList = settings.Views;
        }
        else
        {
          if (types.ContainsKey("TABLE")) tableList = settings.Tables;
          if (types.ContainsKey("VIEW")) viewList = settings.Views;
        }
        TableCatalog result = new TableCatalog();
        IStatementBuilder inner = this.GetInner();
        // The configured-list path is taken unless StringUtil.vO holds for both lists; in that
        // case the inner builder is queried with the caller's own tableTypes.
        if (!(StringUtil.vO(tableList) && StringUtil.vO(viewList)))
        {
          if (!StringUtil.vO(tableList))
          {
            // The inner query here filters by the locator's aQ() value, not the caller's
            // tableTypes.
            TableCatalog tables = new TableCatalog(inner.GetTables(catalog, schema, tableName, owner.GetServiceLocator().aQ())), listedTables = new TableCatalog();
            // Example: with a table list of "*,ORDERS" and inner rows A and B, includeAllTables is
            // true, so A and B are added first. ORDERS is then appended as the configured entry
            // only if FindIndex finds no match for it among the inner rows.
            bool includeAllTables = this.AddListedTables(tableList, listedTables, true, catalog, schema);
            if (includeAllTables)
            {
              result.C(tables);
            }
            using (ItemEnumerator<ColumnKey> items = listedTables.H().CreateEnumerator())
            {
              while (items.MoveNext())
              {
                ColumnKey item = items.Current;
                int position = tables.FindIndex(item.GetCatalog(), item.GetSchema(), item.GetTable());
                if (position > -1)
                {
                  // Without "*", a configured name that matches takes the inner row, keeping the
                  // details the server supplied. With "*", that row was already added by result.C
                  // and is not added twice.
                  if (!includeAllTables) result.r(tables.I(position));
                }
                else
                {
                  // A configured name that the inner builder did not return is still listed, using
                  // the entry built by AddListedTables.
                  result.r(item);
                }
              }
            }
          }
          if (!StringUtil.vO(viewList))
          {
            // Repeats the table merge for views, filtering by the locator's ah() value and passing
            // isTable false so that configured entries carry VIEW.
            TableCatalog views = new TableCatalog(inner.GetTables(catalog, schema, tableName, owner.GetServiceLocator().ah())), listedViews = new TableCatalog();
            bool includeAllViews = this.AddListedTables(viewList, listedViews, false, catalog, schema);
            if (includeAllViews)
            {
              result.C(views);
            }
            using (ItemEnumerator<ColumnKey> items = listedViews.H().CreateEnumerator())
            {
              while (items.MoveNext())
              {
                ColumnKey item = items.Current;
                int position = views.FindIndex(item.GetCatalog(), item.GetSchema(), item.GetTable());
                if (position > -1)
                {
                  if (!includeAllViews) result.r(views.I(position));
                }
                else
                {
                  result.r(item);
                }
              }
            }
          }
        }
        else
        {
          result.T(inner.GetTables(catalog, schema, tableName, tableTypes));
        }
        // Rows from both paths go through the same rewrite; ReturnViewsAsTables alone is enough to
        // enter the loop.
        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema || settings.ReturnViewsAsTables)
        {
          int index = 0, count = result.U();
          while (index < count)
          {
            ColumnKey item = result.I(index);
            string catalogName = item.GetCatalog(), schemaName = item.GetSchema(), objectName = item.GetTable(), objectType = item.GetColumn();
            bool changed = false;
            if (!settings.ReturnCatalog && catalogName != null)
            {
              catalogName = null;
              changed = true;
            }
            if (!settings.ReturnSchema && schemaName != null)
            {
              schemaName = null;
              changed = true;
            }
            if (settings.UpperCaseIdentifiers)
            {
              catalogName = StringUtil.vM(catalogName);
              schemaName = StringUtil.vM(schemaName);
              objectName = StringUtil.vM(objectName);
              changed = true;
            }
            // When ReturnViewsAsTables is on, rows for which StringUtil.tm holds against the
            // locator's ah() value are relabelled TABLE.
            if (settings.ReturnViewsAsTables && StringUtil.tm(owner.GetServiceLocator().ah(), objectType))
            {
              objectType = "TABLE";
              changed = true;
            }
            if (changed)
            {
              // The rebuilt row replaces the old one at the same index, so the row count and order
              // are unchanged.
              ColumnKey updated = ColumnKey.WithColumn(item, catalogName, schemaName, objectName, objectType, item.GetAlias(), item.GetCollation(), item.IsUnique());
              result.W(index, updated);
            }
            index++;
          }
        }
        // When views are reported as tables and the first read did not already return them, they
        // are also appended to a TABLE request by a nested call for the view type only. That nested
        // call adds further rows only if its type map contains TABLE.
        bool addViewsAsTables = false;
        if (settings.ReturnViewsAsTables)
        {
          if (types != null)
            addViewsAsTables = types.ContainsKey("TABLE");
          else
            addViewsAsTables = true;
          // viewsRead is true when this call already put views into result, either through the
          // configured view list or through the fallback path with VIEW requested or with no type
          // filter.
          bool viewsRead = !StringUtil.vO(viewList) || StringUtil.vO(tableList) && (types == null || types.ContainsKey("VIEW"));
          addViewsAsTables = addViewsAsTables && !viewsRead;
        }
        if (addViewsAsTables)
          result.T(ListTables(catalog, schema, tableName, owner.GetServiceLocator().ah()));
        ColumnKey[] tablesArray = result.ToArray();
        return tablesArray;
      }

      /// <summary>
      /// Parses a comma-separated list into ColumnKey entries in target and returns true when any
      /// item is "*". Entries are typed TABLE or VIEW according to isTable, and their remaining
      /// fields are null or false.
      /// </summary>
      private bool AddListedTables(string list, TableCatalog target, bool isTable, string catalog, string schema)
      {
        if (StringUtil.vO(list))
          return false;
        bool singleLevelNames = owner.GetBoolSetting(ConnectionOption.SingleLevelNamespace, false), useCatalogArgument = owner.GetBoolSetting(ConnectionOption.UseCatalogArgument, false), useSchemaArgument = owner.GetBoolSetting(ConnectionOption.UseSchemaArgument, false);
        // The catalog and schema filters default to the server and database names. The caller's
        // catalog or schema replaces them only when UseCatalogArgument or UseSchemaArgument is on
        // and StringUtil.vO does not hold for that argument.
        string serverName = owner.GetServerName(), databaseName = owner.GetDatabaseName(), catalogFilter = useCatalogArgument && !StringUtil.vO(catalog) ? catalog : serverName, schemaFilter = useSchemaArgument && !StringUtil.vO(schema) ? schema : databaseName;
        bool includeAll = false;
        foreach (string entry in StringUtil.t(list, true, ',', true, true))
        {
          // "*" adds no entry of its own; it only makes the caller include every row the inner
          // builder returned.
          if (entry.Equals("*"))
          {
            includeAll = true;
            continue;
          }
          TokenStream tokens = new TokenStream(entry);
          QualifiedName qualifiedName = NameRules.K(tokens);
          string entryCatalog = qualifiedName.GetCatalog(), entrySchema = qualifiedName.GetSchema();
          // In a single-level namespace a name keeps one qualifier. With UseCatalogArgument the
          // parsed schema part moves into the catalog, and with UseSchemaArgument the parsed
          // catalog part is dropped.
          if (singleLevelNames && useCatalogArgument)
          {
            entryCatalog = entrySchema;
            entrySchema = null;
          }
          else if (singleLevelNames && useSchemaArgument)
            entryCatalog = null;
          // An entry qualified with a catalog or schema that StringUtil.tA does not match against
          // the active filter is skipped; an unqualified part never excludes an entry.
          if (((entryCatalog != null && !StringUtil.vO(catalogFilter) && !StringUtil.tA(entryCatalog, catalogFilter))) || ((entrySchema != null && !StringUtil.vO(schemaFilter) && !StringUtil.tA(entrySchema, schemaFilter))))
            continue;
          // Missing qualifiers are filled from the filters, so that FindIndex in ListTables can
          // match entries against the inner builder's rows.
          entryCatalog = entryCatalog == null ? catalogFilter : entryCatalog;
          entrySchema = entrySchema == null ? schemaFilter : entrySchema;
          // Only the name part goes through vM here; catalog and schema are handled later by the
          // rewrite loop in ListTables.
          string entryName = owner.SchemaLoader.UpperCaseIdentifiers ? StringUtil.vM(qualifiedName.GetName()) : qualifiedName.GetName();
          target.r(new ColumnKey(entryCatalog, entrySchema, entryName, (isTable ? "TABLE" : "VIEW"), null, null, false, null));
        }
        return includeAll;
      }
    }

    /// <summary>
    /// Forwards each IRecordTracker callback to every handler in the list, in enumeration order. A
    /// null list makes every callback a no-op. An exception from one handler ends the loop, and the
    /// handlers after it are not called.
    /// </summary>
    internal sealed class CompositeHandler : IRecordTracker
    {
      private readonly RecordList2<IRecordTracker> listeners;

      public CompositeHandler(RecordList2<IRecordTracker> handlers)
      {
        listeners = handlers;
      }

      public void OnItemAdded(ColumnKey item)
      {
        if (listeners != null)
        {
          // The using block disposes the enumerator even when a handler throws.
          using (ItemEnumerator<IRecordTracker> enumerator = listeners.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              enumerator.Current.OnItemAdded(item);
            }
          }
        }
      }

      public void OnItemsChanged(QualifiedName name, ConnectionSettings5[] settings)
      {
        if (listeners != null)
        {
          using (ItemEnumerator<IRecordTracker> enumerator = listeners.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              enumerator.Current.OnItemsChanged(name, settings);
            }
          }
        }
      }

      public void OnStarted()
      {
        if (listeners != null)
        {
          using (ItemEnumerator<IRecordTracker> enumerator = listeners.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              enumerator.Current.OnStarted();
            }
          }
        }
      }

      public void OnCompleted()
      {
        if (listeners != null)
        {
          using (ItemEnumerator<IRecordTracker> enumerator = listeners.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              enumerator.Current.OnCompleted();
            }
          }
        }
      }

      public void OnItemRemoved(QualifiedName name)
      {
        if (listeners != null)
        {
          using (ItemEnumerator<IRecordTracker> enumerator = listeners.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              enumerator.Current.OnItemRemoved(name);
            }
          }
        }
      }
    }

    internal sealed partial class ComponentFactory
    {
      /// <summary>
      /// BaseFlags and FullFlags are fixed at construction; cache maps each flag value to the store
      /// chain built for it.
      /// </summary>
      public readonly long BaseFlags, FullFlags; private ConnectionContext connection; private ConnectionProperties<long, IStatementBuilder> cache = new ConnectionProperties<long, IStatementBuilder>();

      public ComponentFactory(ConnectionContext owner)
      {
        connection = owner;
        BaseFlags = this.ComputeBaseFlags();
        // Both flag sets read connection settings, so they reflect the settings as they stood when
        // this factory was created.
        FullFlags = ComputeFullFlags();
      }

      /// <summary>
      /// Returns the chain for flags and builds it on the first request. The unlocked lookup serves
      /// the common case. The second lookup under the lock stops two racing callers from both
      /// building and inserting a chain for the same key.
      /// </summary>
      public IStatementBuilder GetOrCreate(long flags)
      {
        IStatementBuilder store = cache.j(flags);
        if (store == null)
        {
          lock (cache)
          {
            store = cache.j(flags);
            if (store == null)
            {
              store = CreateStore(flags);
              cache.I(flags, store);
            }
          }
        }
        return store;
      }

      /// <summary>
      /// Under the cache lock, disconnects each cached store that implements ICloseable and removes
      /// its key; other stores are just removed. Later calls to GetOrCreate build fresh chains.
      /// </summary>
      public void DisposeStores()
      {
        lock (cache)
        {
          ConnectionStringEnumerator keys = cache.Y();
          while (keys.ie())
          {
            long key = (long)keys.ib();
            IStatementBuilder store = cache.j(key);
            if (store is ICloseable)
              ((ICloseable)store).Disconnect();
            cache.F(key);
          }
        }
      }

      /// <summary>
      /// Each set flag wraps the store built so far, so the order of these checks fixes the
      /// nesting: header info innermost, then LoggedSchemaReader, CachedSchemaProvider2,
      /// CachedMetadataProvider2, and UserViewsDataContext outermost. Example: a value with only
      /// FlagReadOnly gives a LoggedSchemaReader around the header info.
      /// </summary>
      private IStatementBuilder CreateStore(long flags)
      {
        IStatementBuilder store = connection.GetHeaderInfo();
        if ((flags & FlagReadOnly) > 0)
        {
          store = new LoggedSchemaReader(store, connection);
        }
        if ((flags & FlagNoCache) > 0)
        {
          store = new CachedSchemaProvider2(connection, store);
          try
          {
            // Initialization runs once, when the chain is built. A failure is logged at level 1
            // and rethrown wrapped with the same message, and GetOrCreate then caches nothing for
            // that key.
            store.Initialize();
          }
          catch (Exception ex)
          {
            string msg = StringUtil.xB(ex);
            connection.WriteLog(1, LogEntry.MetaSchemaLog, msg);
            throw new System.Exception(msg, ex);
          }
        }
        if ((flags & FlagSecure) > 0)
        {
          store = new CachedMetadataProvider2(connection, store, CreateComponent());
        }
        if ((flags & FlagVerbose) > 0)
        {
          store = new UserViewsDataContext(connection, store);
          // The remote provider, when the property is set, is added before the JSON file provider.
          if (connection.ResolvePropertyValue("UserDefinedViewsStore") != null)
          {
            object doc = connection.ResolvePropertyValue("UserDefinedViewsStore");
            ((UserViewsDataContext)store).AddHandler(new RemoteViewProvider(connection, doc));
          }
          ((UserViewsDataContext)store).AddHandler(JsonViewProvider.GetOrCreate(connection, connection.GetUserDefinedViewsFile()));
        }
        return store;
      }

      /// <summary>
      /// FlagReadOnly is always set; FlagSecure depends on a MetadataProviderType setting and
      /// FlagVerbose on the user-defined views file. The explicit cast throws InvalidCastException
      /// if the setting holds an object that is not a Type.
      /// </summary>
      private long ComputeBaseFlags()
      {
        long flags = FlagReadOnly;
        System.Type providerType = (System.Type)connection.GetSettingValue(ConnectionOption.MetadataProviderType);
        if (providerType != null)
        {
          flags |= FlagSecure;
        }
        if (!StringUtil.vO(connection.GetUserDefinedViewsFile()))
        {
          flags |= FlagVerbose;
        }
        return flags;
      }

      /// <summary>
      /// Works like ComputeBaseFlags but can also add FlagNoCache, which requires Policy.j() to be
      /// false or ForceMetadataCache to be true, and CreateOptions to pass HasAnyFeature. Example:
      /// with a provider type set, StringUtil.vO holding for the views file, Policy.j() true and
      /// ForceMetadataCache false, both flag sets equal FlagReadOnly|FlagSecure, so GetOrCreate
      /// shares one chain between them.
      /// </summary>
      private long ComputeFullFlags()
      {
        long flags = FlagReadOnly;
        if (!connection.Policy.j() || connection.GetBoolValue("ForceMetadataCache", false))
        {
          FeatureFlags options = CachedSchemaProvider2.CreateOptions(connection);
          if (ConnectionContext.HasAnyFeature(options))
          {
            flags |= FlagNoCache;
          }
        }
        System.Type providerType = (System.Type)connection.GetSettingValue(ConnectionOption.MetadataProviderType);
        if (providerType != null)
        {
          flags |= FlagSecure;
        }
        if (!StringUtil.vO(connection.GetUserDefinedViewsFile()))
        {
          flags |= FlagVerbose;
        }
        return flags;
      }
    }
  }
}
