/*
 * Decorates an inner schema source reached through ft(), so that each metadata read is logged and
 * its records are adjusted to the connection's ProviderSettings. The read methods share one shape:
 * log the start at level 2, call the inner read, rebuild only the records a setting affects, write
 * them back into the same array, then log the count and the difference of two Clock.b readings, or
 * log the error and rethrow. Settings can drop catalog and schema names, pass names through
 * PropertyNameValidator.aa, remap a parameter column type, or, in QueryTables, apply configured
 * table and view lists and report views as tables. The ISchemaLookup members forward to bzh only
 * when it implements that interface.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties {
  using ConnectionProperties;
  
  internal partial class SchemaConnection
  {
    internal sealed partial class SchemaQueryWrapper : SchemaQueryBase, ISchemaLookup
    {
      /// <summary>
      /// Besides the catalog, schema and name handling shared with the other readers, this is the
      /// only method here that applies MapResultColumnsAsOutParameters.
      /// </summary>
      public override ProcedureArgument[] ReadProcedureParameters(string catalog, string schema, string procedure) {
        o.Yl(2, LogLevel.RI, ConnectionProperties.MessageFormatter2.U("Executing procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }));
        long started = Clock.b();
        try {
          ProcedureArgument[] results = ft().ReadProcedureParameters(catalog, schema, procedure);
          if (results != null) {
            ProviderSettings settings = o.Rq();
            // When none of these settings needs a change, the loop is skipped and the array is
            // returned exactly as the inner source produced it; a null result skips all rewriting
            // and is logged as 0 results.
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema || settings.MapResultColumnsAsOutParameters) {
              for (int index = 0; index < results.Length; index++) {
                ProcedureArgument argument = results[index];
                string catalogName = argument.dI();
                string schemaName = argument.dA();
                string procedureName = argument.dh();
                string parameterName = argument.dd();
                int columnType = argument.dq();
                bool changed = false;
                // Names are cleared only when present, so a record whose catalog and schema are
                // already null is not marked changed by these two steps.
                if (!settings.ReturnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                // With the setting on, a parameter whose column type is 6 is reported with type 4;
                // every other type is left as it is.
                if (settings.MapResultColumnsAsOutParameters && columnType == 6) {
                  columnType = 4;
                  changed = true;
                }
                // Marks the record changed whenever the setting is on, even if aa leaves every
                // name the same, so in that case every record is rebuilt.
                if (settings.UpperCaseIdentifiers) {
                  catalogName = PropertyNameValidator.aa(catalogName);
                  schemaName = PropertyNameValidator.aa(schemaName);
                  procedureName = PropertyNameValidator.aa(procedureName);
                  parameterName = PropertyNameValidator.aa(parameterName);
                  changed = true;
                }
                if (changed) {
                  // Builds a replacement through B from the original record and the adjusted
                  // values, copying every other field through its getter, and stores it at the
                  // same index of the array returned by the inner read.
                  results[index] = ProcedureArgument.B(argument, argument.dG(), argument.dt(), catalogName, schemaName, procedureName, parameterName, columnType, argument.dk(), argument.dr(), argument.dC(), argument.dS(), argument.@do(), argument.dX(), argument.de(), argument.dJ());
                }
              }
            }
          }

          long finished = Clock.b();
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Success: {0} results ({1} ms)", new object[] { results == null ? 0 : results.Length, finished - started }) }));
          return results;
        } catch (System.Exception ex) {
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Error: {0}", new object[] { PropertyNameValidator.rO(ex) }) }));
          throw;
        }
      }

      /// <summary>
      /// Same flow as ReadProcedureParameters, but routine records carry no column type here, so
      /// MapResultColumnsAsOutParameters is neither checked nor applied.
      /// </summary>
      public override RoutineInfo[] ReadProcedures(string catalog, string schema, string procedure) {
        o.Yl(2, LogLevel.RI, ConnectionProperties.MessageFormatter2.U("Executing procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }));
        long started = Clock.b();
        try {
          RoutineInfo[] results = ft().ReadProcedures(catalog, schema, procedure);
          if (results != null) {
            ProviderSettings settings = o.Rq();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema) {
              for (int index = 0, count = results.Length; index < count; index++) {
                RoutineInfo routine = results[index];
                string catalogName = routine.F();
                string schemaName = routine.T();
                string routineName = routine.Q();
                bool changed = false;
                if (!settings.ReturnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers) {
                  catalogName = PropertyNameValidator.aa(catalogName);
                  schemaName = PropertyNameValidator.aa(schemaName);
                  routineName = PropertyNameValidator.aa(routineName);
                  changed = true;
                }
                if (changed) {
                  // The routine name is the third value rebuilt; the four trailing values are
                  // copied unchanged from the original record.
                  results[index] = RoutineInfo.e(routine, catalogName, schemaName, routineName, routine.M(), routine.D(), routine.K(), routine.x());
                }
              }
            }
          }

          long finished = Clock.b();
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Success: {0} results ({1} ms)", new object[] { results == null ? 0 : results.Length, finished - started }) }));
          return results;
        } catch (System.Exception ex) {
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Error: {0}", new object[] { PropertyNameValidator.rO(ex) }) }));
          throw;
        }
      }

      /// <summary>
      /// Logs the same messages as ReadProcedureParameters, so the two reads look alike in the log.
      /// Column types are not remapped here even when MapResultColumnsAsOutParameters is set, and
      /// the rebuild goes through R, which takes one more copied value (du) than B.
      /// </summary>
      public override ProcedureArgument[] ReadProcedureParameterNames(string catalog, string schema, string procedure) {
        o.Yl(2, LogLevel.RI, ConnectionProperties.MessageFormatter2.U("Executing procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }));
        long started = Clock.b();
        try {
          ProcedureArgument[] results = ft().ReadProcedureParameterNames(catalog, schema, procedure);
          if (results != null) {
            ProviderSettings settings = o.Rq();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema) {
              for (int index = 0; index < results.Length; index++) {
                ProcedureArgument argument = results[index];
                string catalogName = argument.dI();
                string schemaName = argument.dA();
                string procedureName = argument.dh();
                string parameterName = argument.dd();
                bool changed = false;
                if (!settings.ReturnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers) {
                  catalogName = PropertyNameValidator.aa(catalogName);
                  schemaName = PropertyNameValidator.aa(schemaName);
                  procedureName = PropertyNameValidator.aa(procedureName);
                  parameterName = PropertyNameValidator.aa(parameterName);
                  changed = true;
                }
                if (changed) {
                  results[index] = ProcedureArgument.R(argument, argument.dG(), argument.dt(), catalogName, schemaName, procedureName, argument.du(), parameterName, argument.dq(), argument.dk(), argument.dr(), argument.dC(), argument.dS(), argument.@do(), argument.dX(), argument.de(), argument.dJ());
                }
              }
            }
          }

          long finished = Clock.b();
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Success: {0} results ({1} ms)", new object[] { results == null ? 0 : results.Length, finished - started }) }));
          return results;
        } catch (System.Exception ex) {
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", ConnectionProperties.MessageFormatter2.U("Error: {0}", new object[] { PropertyNameValidator.rO(ex) }) }));
          throw;
        }
      }

      /// <summary>
      /// Adjusts five names per index record: catalog, schema, table, index and column.
      /// </summary>
      public override aOr[] ReadIndexes(string catalog, string schema, string table) {
        o.Yl(2, LogLevel.RI, ConnectionProperties.MessageFormatter2.U("Executing indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }));
        long started = Clock.b();
        try {
          aOr[] results = ft().ReadIndexes(catalog, schema, table);
          if (results != null) {
            ProviderSettings settings = o.Rq();
            if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema) {
              for (int index = 0; index < results.Length; index++) {
                aOr indexInfo = results[index];
                string catalogName = indexInfo.b();
                string schemaName = indexInfo.L();
                string tableName = indexInfo.M();
                string indexName = indexInfo.N();
                string columnName = indexInfo.j();
                bool changed = false;
                if (!settings.ReturnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.UpperCaseIdentifiers) {
                  catalogName = PropertyNameValidator.aa(catalogName);
                  schemaName = PropertyNameValidator.aa(schemaName);
                  tableName = PropertyNameValidator.aa(tableName);
                  indexName = PropertyNameValidator.aa(indexName);
                  columnName = PropertyNameValidator.aa(columnName);
                  changed = true;
                }
                if (changed) {
                  // M receives the column name before the index name, the reverse of the order
                  // they were read in above.
                  results[index] = aOr.M(indexInfo, catalogName, schemaName, tableName, columnName, indexName, indexInfo.K(), indexInfo.g(), indexInfo.a(), indexInfo.R(), indexInfo.H());
                }
              }
            }
          }

          long finished = Clock.b();
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", ConnectionProperties.MessageFormatter2.U("Success: {0} results ({1} ms)", new object[] { results == null ? 0 : results.Length, finished - started }) }));
          return results;
        } catch (SchemaWarningException warning) {
          o.Yl(2, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", ConnectionProperties.MessageFormatter2.U("Warning: {0}", new object[] { PropertyNameValidator.rO(warning) }) }));
          throw;
        } catch (System.Exception ex) {
          o.Yl(1, LogLevel.RI, PropertyNameValidator.hz("{0}{1}{2}", new string[] { ConnectionProperties.MessageFormatter2.U("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", ConnectionProperties.MessageFormatter2.U("Error: {0}", new object[] { PropertyNameValidator.rO(ex) }) }));
          throw;
        }
      }

      /// <summary>
      /// Returns null when bzh does not implement ISchemaLookup; ResetSchemaState below then does
      /// nothing.
      /// </summary>
      public ResultSet LookupSchema(string name) {
        return bzh is ISchemaLookup ? ((ISchemaLookup) bzh).LookupSchema(name) : null;
      }

      public ResultSet LookupSchemaEntry(string name) {
        return bzh is ISchemaLookup ? ((ISchemaLookup) bzh).LookupSchemaEntry(name) : null;
      }

      public void ResetSchemaState(string name) {
        if (bzh is ISchemaLookup) {
          ((ISchemaLookup) bzh).ResetSchemaState(name);
        }
      }

      /// <summary>
      /// Unlike the other reads, this passes the inner result straight through with no logging,
      /// timing or renaming.
      /// </summary>
      public override ForeignKeyInfo[] ReadLimitedSchema(string catalog, string schema, string table, int limit) {
        ForeignKeyInfo[] results = ft().ReadLimitedSchema(catalog, schema, table, limit);
        return results;
      }

      /// <summary>
      /// Configures the shared settings before reading them, so the filters below reflect the
      /// connection even on first use. The result is built in four stages: choose which configured
      /// filters apply to the requested types, fetch and filter, rewrite names and types, then
      /// optionally append views as tables.
      /// </summary>
      private TableInfo[] QueryTables(string catalog, string schema, string table, string[] tableTypes) {
        o.k.Configure(o);
        ProviderSettings settings = o.k;
        IDictionary<string, string> types = PropertyNameValidator.fZ(tableTypes);
        string tableFilter = null;
        string viewFilter = null;
        // When fZ returns null both configured filters apply; otherwise the table filter applies
        // only if TABLE was requested and the view filter only if VIEW was requested.
        if (types == null) {
          tableFilter = settings.TableFilter;
          viewFilter = settings.ViewFilter;
        } else {
          if (types.ContainsKey("TABLE")) {
            tableFilter = settings.TableFilter;
          }
          if (types.ContainsKey("VIEW")) {
            viewFilter = settings.ViewFilter;
          }
        }

        SchemaItemList result = new SchemaItemList();
        WarningNode source = ft();
        // The filtered path runs when aE returns false for at least one filter; when it returns
        // true for both, the else branch fetches the requested types in a single read.
        if (!PropertyNameValidator.aE(tableFilter) || !PropertyNameValidator.aE(viewFilter)) {
          if (!PropertyNameValidator.aE(tableFilter)) {
            // Fetches with the type list from AG() rather than the caller's tableTypes, then
            // merges the entries built from the table filter into the result.
            SchemaItemList tables = new SchemaItemList(source.h(catalog, schema, table, o.Ry().AG()));
            SchemaItemList configuredTables = new SchemaItemList();
            bool includeAllTables = AddConfiguredTables(tableFilter, configuredTables, true, catalog, schema);
            // A '*' entry in the filter puts every fetched table into the result before the
            // configured entries are processed.
            if (includeAllTables) {
              result.x(tables);
            }

            ColumnEnumerator<TableInfo> enumerator = configuredTables.O().v();
            try {
              while (enumerator.MoveNext()) {
                TableInfo item = enumerator.Current;
                // Matches on the configured entry's catalog, schema and name. For example, with a
                // filter naming two tables and no '*', where one is in the fetched list and one is
                // not, the present one is added as the fetched record and the absent one as the
                // record built from the filter; with '*' the present one is skipped, since the
                // whole list is already in, while the absent one is still added.
                int position = tables.v(item.y(), item.P(), item.s());
                if (position > -1) {
                  if (!includeAllTables) {
                    result.c(tables.D(position));
                  }
                } else {
                  result.c(item);
                }
              }
            } finally {
              if (enumerator != null) {
                ((System.IDisposable) enumerator).Dispose();
              }
            }
          }

          if (!PropertyNameValidator.aE(viewFilter)) {
            // Views take the same path as tables, fetched with the type list from At() and merged
            // with entries built as VIEW.
            SchemaItemList views = new SchemaItemList(source.h(catalog, schema, table, o.Ry().At()));
            SchemaItemList configuredViews = new SchemaItemList();
            bool includeAllViews = AddConfiguredTables(viewFilter, configuredViews, false, catalog, schema);
            if (includeAllViews) {
              result.x(views);
            }

            ColumnEnumerator<TableInfo> enumerator = configuredViews.O().v();
            try {
              while (enumerator.MoveNext()) {
                TableInfo item = enumerator.Current;
                int position = views.v(item.y(), item.P(), item.s());
                if (position > -1) {
                  if (!includeAllViews) {
                    result.c(views.D(position));
                  }
                } else {
                  result.c(item);
                }
              }
            } finally {
              if (enumerator != null) {
                ((System.IDisposable) enumerator).Dispose();
              }
            }
          }
        } else {
          result.K(source.h(catalog, schema, table, tableTypes));
        }

        // Runs over tables and views alike, including records built from the filter lists, and
        // replaces each changed record in place in the result list.
        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema || settings.ReturnViewsAsTables) {
          for (int index = 0, count = result.w(); index < count; index++) {
            TableInfo item = result.D(index);
            string catalogName = item.y();
            string schemaName = item.P();
            string tableName = item.s();
            string tableType = item.T();
            bool changed = false;
            if (!settings.ReturnCatalog && catalogName != null) {
              catalogName = null;
              changed = true;
            }
            if (!settings.ReturnSchema && schemaName != null) {
              schemaName = null;
              changed = true;
            }
            if (settings.UpperCaseIdentifiers) {
              catalogName = PropertyNameValidator.aa(catalogName);
              schemaName = PropertyNameValidator.aa(schemaName);
              tableName = PropertyNameValidator.aa(tableName);
              changed = true;
            }
            // A record is retyped as TABLE when KI holds for the At() type list and its type.
            if (settings.ReturnViewsAsTables && PropertyNameValidator.KI(o.Ry().At(), tableType)) {
              tableType = "TABLE";
              changed = true;
            }
            if (changed) {
              TableInfo updated = TableInfo.a(item, catalogName, schemaName, tableName, tableType, item.L(), item.Q(), item.g());
              result.j(index, updated);
            }
          }
        }

        // The extra view query below runs only when tables were requested, or when no type filter
        // was given, and the first read did not already return views.
        bool addViewsAsTables = false;
        if (settings.ReturnViewsAsTables) {
          if (types != null) {
            addViewsAsTables = types.ContainsKey("TABLE");
          } else {
            addViewsAsTables = true;
          }
          // True when the view filter applied, or when no table filter applied and views were part
          // of an unfiltered request, since in either case views were already read.
          bool viewsRead = !PropertyNameValidator.aE(viewFilter) || PropertyNameValidator.aE(tableFilter) && (types == null || types.ContainsKey("VIEW"));
          addViewsAsTables = addViewsAsTables && !viewsRead;
        }
        if (addViewsAsTables) {
          // Goes through this same method for the At() types, so its items receive the same
          // filtering and rewriting before being appended.
          result.K(QueryTables(catalog, schema, table, o.Ry().At()));
        }

        TableInfo[] output = result.x();
        return output;
      }

      /// <summary>
      /// Parses a comma-separated filter into target, one TableInfo per entry that fits the current
      /// catalog and schema filters, and returns true only when an entry is '*'. When aE returns
      /// true for the filter it adds nothing and returns false.
      /// </summary>
      private bool AddConfiguredTables(string filter, SchemaItemList target, bool isTable, string catalog, string schema) {
        if (PropertyNameValidator.aE(filter)) {
          return false;
        }

        bool singleLevelNames = o.nW(ProviderOption.SingleLevelNamespace, false);
        bool useCatalogFilter = o.nW(ProviderOption.UseCatalogFilter, false);
        bool useSchemaFilter = o.nW(ProviderOption.UseSchemaFilter, false);
        string defaultCatalog = o.Wz();
        string defaultSchema = o.lm();
        // The caller's catalog is used only when UseCatalogFilter is on and aE returns false for
        // it; otherwise the connection value from Wz() applies. For example, with the option off,
        // a caller catalog is ignored and entries are checked against Wz(). Schema works the same
        // way with UseSchemaFilter and lm().
        string catalogFilter = useCatalogFilter && !PropertyNameValidator.aE(catalog) ? catalog : defaultCatalog;
        string schemaFilter = useSchemaFilter && !PropertyNameValidator.aE(schema) ? schema : defaultSchema;
        bool includeAll = false;
        string[] entries = PropertyNameValidator.a(filter, true, ',', true, true);
        for (int index = 0; index < entries.Length; index++) {
          string entry = entries[index];
          // An entry equal to '*' sets the flag and adds no record.
          if (entry.Equals("*")) {
            includeAll = true;
          } else {
            ObjectNamePattern pattern = new ObjectNamePattern(entry);
            TableName name = ObjectLookup.N(pattern);
            string entryCatalog = name.c();
            string entrySchema = name.i();
            // With single-level names, the parsed schema part is moved to the catalog when catalog
            // filtering is on, or the catalog part is dropped when schema filtering is on; catalog
            // filtering wins when both options are set.
            if (singleLevelNames && useCatalogFilter) {
              entryCatalog = entrySchema;
              entrySchema = null;
            } else if (singleLevelNames && useSchemaFilter) {
              entryCatalog = null;
            }

            // An entry is kept when each of its catalog and schema parts is null, is checked
            // against a filter for which aE returns true, or satisfies KR against the filter; null
            // parts are then filled from the filters.
            if ((entryCatalog == null || PropertyNameValidator.aE(catalogFilter) || PropertyNameValidator.KR(entryCatalog, catalogFilter)) && (entrySchema == null || PropertyNameValidator.aE(schemaFilter) || PropertyNameValidator.KR(entrySchema, schemaFilter))) {
              entryCatalog = entryCatalog == null ? catalogFilter : entryCatalog;
              entrySchema = entrySchema == null ? schemaFilter : entrySchema;
              string entryTable = o.k.UpperCaseIdentifiers ? PropertyNameValidator.aa(name.s()) : name.s();
              // Records built here carry null or false for everything beyond the names and type,
              // as they come from the filter text rather than from the source.
              target.c(new TableInfo(entryCatalog, entrySchema, entryTable, isTable ? "TABLE" : "VIEW", null, null, false, null));
            }
          }
        }

        return includeAll;
      }
    }
  }
}
