/*
 * Keeps an in-memory copy of table rows, one entry per table, and serves SELECT, INSERT, UPDATE
 * and DELETE commands against it. A table is loaded on demand by LoadTable. LoadTable fetches
 * every row through ColumnMapper.ExecuteSelectColumns and stores the rows in a dictionary keyed by
 * the row's key values. The write methods share one sequence: load the table, work out the key
 * values, re-fetch the affected row from the source, then add, replace or remove the cached row
 * and report a count through ResultBuilder. The tables dictionary is the only shared state.
 * LoadTable has to run before any tables[...] lookup, because that indexer throws when the entry
 * is absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DataProviderSettings;

namespace DataProviderSettings
{
   /// <summary>
   /// Row keys are built from the columns whose QM() is true. Table keys and row keys are both
   /// lowercased, so lookups ignore case in names and key values.
   /// </summary>
   internal sealed class RowCache
   {
      /// <summary>
      /// Starts with no cached tables. Each table is filled lazily, by the first command that
      /// touches it.
      /// </summary>
      public RowCache(SageConnection connection)
      {
         this.connection = connection;
         this.tables = new Dictionary<string, RowCache.TableEntry>();
      }

      /// <summary>
      /// Serves a query from the cache in one of two ways. If IsKeyOnlySelect accepts the command,
      /// the table is reloaded and every row is returned. If TryGetKeyFilters can extract key
      /// values, the table is loaded only when absent and only the matching rows are returned.
      /// </summary>
      public IRowSet Select(QueryCommand command, ColumnBinder parameters)
      {
         ClientInfo table = command.sK();
         // This runs before any load. On a first call it reads columns from the connection; after
         // a load it reads the cached schema.
         ColumnSet columns = GetColumns(table, false);
         if (IsKeyOnlySelect(command, columns))
         {
            // reload is true here, so a full listing replaces any cached entry with freshly
            // fetched rows.
            LoadTable(table, true);
            return SelectAll(command, columns);
         }
         List<IValueTree> keys;
         if (TryGetKeyFilters(command, columns, parameters, out keys))
         {
            LoadTable(table, false);
            return this.SelectByKeys(command, columns, keys);
         }
         // A null result means neither path applies and the cache did not answer the query.
         return null;
      }

      /// <summary>
      /// The key is taken from TryBuildColumnSet when that yields exactly one entry. Otherwise it
      /// is filled from the command's se() columns and the parameters. The row is then fetched from
      /// the source through that key, and its values are what gets cached.
      /// </summary>
      public IRowSet Insert(InsertCommand command, ColumnBinder parameters)
      {
         ClientInfo table = command.sK();
         LoadTable(table, false);
         ColumnSet columns = GetColumns(table, false);
         // key is null at this point, so the TryBuildColumnSet attempt always runs first.
         IValueTree key = null;
         if (key == null)
         {
            List<IValueTree> tempKeys = null;
            ColumnMapper.TryBuildColumnSet(command.sK(), this.connection, out tempKeys);
            if (tempKeys.Count == 1)
            {
               key = tempKeys[0];
            }
         }
         if (key == null)
         {
            IValueTree tempKey = RowFactory.L();
            MessageFormat format = MessageFormat.t.k();
            format.b("{0}");
            // The trailing true and the "{0}" format are passed straight through to ColumnMapper.
            // tempKey is kept only when FillColumnsFromRows reports success.
            if (ColumnMapper.FillColumnsFromRows(command.se(), parameters, format, columns, true, tempKey))
            {
               key = tempKey;
            }
         }

         // values stays empty when no key was found or the fetch did not return exactly one
         // non-null row. BuildKeyValues then has nothing to collect.
         ColumnBinder values = new ColumnBinder();
         if (key != null)
         {
            ColumnInfo[] selectedColumns;
            List<IValueTree> keys = ColumnMapper.ExecuteSelectColumns(this.connection, command.sK(), columns, key, out selectedColumns);
            if (keys.Count == 1 && keys[0] != null)
            {
               values = ColumnMapper.ToNameValuePairs(keys[0]);
            }
         }

         // This relies on LoadTable above having added the entry. LoadTable adds nothing when the
         // name is empty or no columns were selected, and then this indexer throws.
         TableEntry entry = tables[GetTableKey(table)];
         IValueTree keyValues = this.BuildKeyValues(table, values);
         // The key values collected from the fetched row must match the size of the key-column
         // subset in count. Otherwise the INSERT is rejected before the cache is touched.
         if (keyValues.tr("ColumnName") != GetColumns(table, true).G())
         {
            throw ErrorFactory.h("MSCACHE", "All primary keys are required to execute {0} operation.", new object[]
            {
               "INSERT"
            });
         }
         // Example: key columns id and region with values "7" and "EU" give "7\0eu\0". Parts
         // follow the column order in columns, not the order of the values.
         string rowKey = BuildRowKey(columns, keyValues);
         if (RowCache.FindRow(entry.Rows, rowKey) != null)
         {
            // '\0' is swapped for '|' so the message shows "7|eu|" rather than invisible
            // separators.
            throw ErrorFactory.h("MSCACHE", "Duplicate key '{0}' in '{1}' table cache was found.", new object[]
            {
               (rowKey == null) ? "" : rowKey.Replace('\0', '|'),
               table.v()
            });
         }

         // count is 1 when AddRow stored the row and 0 when values was empty.
         int count = RowCache.AddRow(entry.Rows, columns, values);
         IRowSet result = new ResultBuilder(this.connection, null).J(count).O();
         return result;
      }

      /// <summary>
      /// filterKey, built from the command's sQ() and the parameters, identifies the existing
      /// cached row and must cover every key column. The row is then re-fetched from the source,
      /// and UpdateRow swaps the old cached row for the fetched one.
      /// </summary>
      public IRowSet Update(UpdateCommand command, ColumnBinder parameters)
      {
         ClientInfo table = command.sK();
         LoadTable(table, false);
         IValueTree key = null;
         ColumnSet columns = GetColumns(table, false);
         IValueTree filterKey = RowFactory.L();
         MessageFormat format = MessageFormat.t.k();
         format.b("{0}");
         ColumnMapper.MatchColumnPair(columns, command.sQ(), parameters, format, filterKey);
         if (filterKey.tr("ColumnName") != GetColumns(table, true).G())
         {
            throw ErrorFactory.h("MSCACHE", "All primary keys are required to execute {0} operation.", new object[]
            {
               "UPDATE"
            });
         }

         // key is still null here, so this attempt always runs. It is accepted only when it yields
         // one entry with the same count as filterKey.
         if (key == null)
         {
            List<IValueTree> tempKeys = null;
            if (ColumnMapper.TryBuildColumnSet(command.sK(), this.connection, out tempKeys))
            {
               if (tempKeys.Count == 1 && tempKeys[0].tr("ColumnName") == filterKey.tr("ColumnName"))
               {
                  key = tempKeys[0];
               }
            }
         }
         if (key == null)
         {
            // The fallback is built with the same arguments as filterKey. It is accepted only when
            // its count equals filterKey's.
            IValueTree candidate = RowFactory.L();
            ColumnMapper.MatchColumnPair(columns, command.sQ(), parameters, format, candidate);
            if (candidate.tr("ColumnName") == filterKey.tr("ColumnName"))
            {
               key = candidate;
            }
         }

         // The fetched row becomes the whole new cached row. Nothing from the old cached row is
         // merged in.
         ColumnBinder values = new ColumnBinder();
         if (key != null)
         {
            ColumnInfo[] selectedColumns;
            List<IValueTree> keys = ColumnMapper.ExecuteSelectColumns(this.connection, command.sK(), columns, key, out selectedColumns);
            if (keys.Count == 1 && keys[0] != null)
            {
               values = ColumnMapper.ToNameValuePairs(keys[0]);
            }
         }

         TableEntry entry = tables[GetTableKey(table)];
         IValueTree keyValues = this.BuildKeyValues(table, values);
         // The fetched row must yield as many key values as the filter supplied. Otherwise the row
         // can't be re-keyed reliably.
         if (keyValues.tr("ColumnName") != filterKey.tr("ColumnName"))
         {
            throw ErrorFactory.h("MSCACHE", "All primary keys are required to execute {0} operation.", new object[]
            {
               "UPDATE"
            });
         }
         // The lookup uses filterKey, the key before the update, because the cached row is still
         // stored under it.
         string rowKey = BuildRowKey(columns, filterKey);
         if (RowCache.FindRow(entry.Rows, rowKey) == null)
         {
            throw ErrorFactory.h("MSCACHE", "Can't find the row cache with primary keys '{0}' in '{1}' table cache.", new object[]
            {
               (rowKey == null) ? "" : rowKey.Replace('\0', '|'),
               table.v()
            });
         }

         // If the fetched values carry different key values, UpdateRow moves the row to a new row
         // key.
         int count = RowCache.UpdateRow(entry.Rows, columns, values, filterKey);
         IRowSet result = new ResultBuilder(this.connection, null).J(count).O();
         return result;
      }

      /// <summary>
      /// Delete works with the key columns only. Both ways of finding the key must produce exactly
      /// as many entries as there are key columns. No row is fetched from the source, because only
      /// the key is needed to drop the cached row.
      /// </summary>
      public IRowSet Delete(DeleteCommand command, ColumnBinder parameters)
      {
         ClientInfo table = command.sK();
         LoadTable(table, false);
         IValueTree key = null;
         ColumnSet keyColumns = GetColumns(table, true);
         if (key == null)
         {
            List<IValueTree> tempKeys = null;
            if (ColumnMapper.TryBuildColumnSet(command.sK(), this.connection, out tempKeys) && tempKeys.Count == 1 && tempKeys[0].tr("ColumnName") == keyColumns.G())
            {
               key = tempKeys[0];
            }
         }
         if (key == null)
         {
            IValueTree candidate = RowFactory.L();
            MessageFormat format = MessageFormat.t.k();
            format.b("{0}");
            ColumnMapper.MatchColumnPair(keyColumns, command.sQ(), parameters, format, candidate);
            if (candidate.tr("ColumnName") == keyColumns.G())
            {
               key = candidate;
            }
         }

         // values holds only key name/value pairs here, not a full row.
         ColumnBinder values = ColumnMapper.ToNameValuePairs(key);
         IValueTree keyValues = this.BuildKeyValues(table, values);
         if (keyValues.tr("ColumnName") != keyColumns.G())
         {
            throw ErrorFactory.h("MSCACHE", "All primary keys are required to execute {0} operation.", new object[]
            {
               "DELETE"
            });
         }

         // As in Insert, this needs the entry that LoadTable created above.
         TableEntry entry = tables[GetTableKey(table)];
         // keyColumns contains only QM() columns, and BuildRowKey reads only those. So this key
         // matches the one built from the full schema when the row was added.
         string rowKey = BuildRowKey(keyColumns, keyValues);
         if (RowCache.FindRow(entry.Rows, rowKey) == null)
         {
            throw ErrorFactory.h("MSCACHE", "Can't find the row cache with primary keys '{0}' in '{1}' table cache.", new object[]
            {
               (rowKey == null) ? "" : rowKey.Replace('\0', '|'),
               table.v()
            });
         }

         // RemoveRow returns 1 when a row was removed and 0 otherwise.
         int count = RowCache.RemoveRow(entry.Rows, keyColumns, values);
         IRowSet result = new ResultBuilder(this.connection, null).J(count).O();
         return result;
      }

      /// <summary>
      /// Drops the cached rows and schema so that the next LoadTable refetches them. A null or
      /// uncached table is ignored.
      /// </summary>
      public void Invalidate(ClientInfo table)
      {
         if (table != null && this.IsCached(table))
         {
            string tableKey = GetTableKey(table);
            this.tables.Remove(tableKey);
         }
      }

      private bool IsCached(ClientInfo table)
      {
         return this.tables.ContainsKey(GetTableKey(table));
      }

      /// <summary>
      /// Fetches all rows once, with a null key, and stores them with a schema built from the
      /// columns the fetch reported. When reload is false and the table is already cached, nothing
      /// happens.
      /// </summary>
      private void LoadTable(ClientInfo table, bool reload)
      {
         if ((reload || !this.IsCached(table)) && table != null && !string.IsNullOrEmpty(table.v()))
         {
            // Removing the old entry first keeps tables.Add below from failing on an existing key
            // when reload is true.
            this.Invalidate(table);
            Dictionary<string, IValueTree> rows = new Dictionary<string, IValueTree>();
            ColumnSet schema = new ColumnSet();
            // The table was just invalidated, so these columns come from the connection, not from
            // the cache.
            ColumnSet tableColumns = GetColumns(table, false);
            ColumnInfo[] selectedColumns;
            List<IValueTree> list = ColumnMapper.ExecuteSelectColumns(this.connection, table, tableColumns, null, out selectedColumns);
            // When the fetch reports no selected columns, no entry is added. Callers that index
            // tables afterwards will throw.
            if (selectedColumns != null && selectedColumns.Length > 0)
            {
               foreach (ColumnInfo selected in selectedColumns)
               {
                  ColumnInfo column = selected;
                  // A selected column whose QM() is false, but which tableColumns contains and
                  // accepts through dg(), is rebuilt by ColumnInfo.N. The rebuild copies its
                  // values except for true at the position after QQ(), so the cached schema
                  // follows tableColumns for that column.
                  if (!column.QM() && ((ColumnCollection<ColumnInfo>)tableColumns).J(column.X()) && tableColumns.dg(column.X()))
                  {
                     column = ColumnInfo.N(column, column.S(), column.M(), column.f(), column.d(), column.Hw(), column.X(), column.HD(), column.b(), column.v(), column.L(), column.n(), column.J(), column.R(), column.O(), column.Z(), column.QS(), column.QQ(), true, column.QY(), column.Qf(), column.Qd());
                  }
                  schema.h(column);
               }
               foreach (IValueTree current in list)
               {
                  if (current != null)
                  {
                     // The value from tr("ColumnName") bounds the loop. Each index gives one
                     // name/value pair of the fetched row.
                     int columnCount = current.tr("ColumnName");
                     ColumnBinder values = new ColumnBinder();
                     for (int i = 0; i < columnCount; i++)
                     {
                        string name = current.gD("ColumnName", i);
                        string value = current.gD("ColumnValue", i);
                        values.Add(new ColumnValue(name, (object)value));
                     }
                     // Rows without any pairs are skipped. Rows that do get added use rows.Add, so
                     // two fetched rows with equal key values make Add throw.
                     if (values.Count > 0)
                     {
                        RowCache.AddRow(rows, schema, values);
                     }
                  }
               }
               tables.Add(GetTableKey(table), new TableEntry(schema, rows));
            }
         }
      }

      private IRowSet SelectAll(QueryCommand command, ColumnSet columns)
      {
         // The entry must exist. Select only calls this right after LoadTable with reload true.
         TableEntry entry = this.tables[RowCache.GetTableKey(command.sK())];
         List<IValueTree> list = new List<IValueTree>();
         // Rows come out in the dictionary's enumeration order. No ordering is applied here.
         foreach (IValueTree row in entry.Rows.Values)
         {
            list.Add(row);
         }
         IRowSet result = this.CreateResult(command, columns, list);
         return result;
      }

      /// <summary>
      /// Looks up one cached row per key entry, skipping repeated keys and keys with no cached row.
      /// The command is rewritten with RewriteFlag.InlineParameters set, and the rewritten command
      /// is the one the result is built from.
      /// </summary>
      private IRowSet SelectByKeys(QueryCommand command, ColumnSet columns, List<IValueTree> keys)
      {
         QueryRewriter rewriter = new QueryRewriter();
         RewriteOptions options = new RewriteOptions();
         options.X(RewriteFlag.InlineParameters, true);
         command = (QueryCommand)rewriter.R(new RewriteVisitor(options), command, null);
         ClientInfo table = command.sK();
         TableEntry entry = this.tables[GetTableKey(table)];
         List<IValueTree> list = new List<IValueTree>();
         List<string> seenKeys = new List<string>();
         foreach (IValueTree item in keys)
         {
            // Each key entry must name every key column. A partial key can't be turned into a row
            // key, so the whole SELECT fails.
            if (item.tr("ColumnName") != GetColumns(table, true).G())
            {
               throw ErrorFactory.h("MSCACHE", "All primary keys are required to execute {0} operation.", new object[]
               {
                  "SELECT"
               });
            }

            string rowKey = RowCache.BuildRowKey(columns, item);
            // seenKeys stops a key given twice from returning the same row twice. Example: two
            // entries both giving "7\0" add one row.
            if (!seenKeys.Contains(rowKey))
            {
               seenKeys.Add(rowKey);
               IValueTree row = RowCache.FindRow(entry.Rows, rowKey);
               // A key with no cached row is skipped silently rather than treated as an error.
               if (row != null)
               {
                  list.Add(row);
               }
            }
         }
         IRowSet result = this.CreateResult(command, columns, list);
         return result;
      }

      /// <summary>
      /// The SelectPlan built over the collected rows is itself the returned row set. The column
      /// map links the lowercased G() of the command to the column set.
      /// </summary>
      private IRowSet CreateResult(QueryCommand command, ColumnSet columns, List<IValueTree> rows)
      {
         ColumnMap<string, ColumnSet> columnMap = new ColumnMap<string, ColumnSet>();
         columnMap.L(command.G().ToLowerInvariant(), columns);
         SelectPlan plan = new SelectPlan(this.connection, command, (RowList<IValueTree>)rows);
         plan.NV(columnMap);
         IRowSet result = plan;
         return result;
      }

      /// <summary>
      /// Collects the entries of values whose lowercased name is a key column, appending each
      /// name/value pair at the next index. Example: values ID=7, Name=x, Region=EU with key
      /// columns id and region give id/7 and region/EU. Names are lowercased, values are not. An
      /// empty tree comes back when table is null or values is empty.
      /// </summary>
      private IValueTree BuildKeyValues(ClientInfo table, ColumnBinder values)
      {
         IValueTree keyValues = RowFactory.L();
         if (table != null && values != null && values.Count > 0)
         {
            ColumnSet keyColumns = GetColumns(table, true);
            RowValueEnumerator<ColumnValue> enumerator = values.M();
            try
            {
               while (enumerator.MoveNext())
               {
                  ColumnValue current = enumerator.Current;
                  string name = current.T().ToLowerInvariant();
                  if (((ColumnCollection<ColumnInfo>)keyColumns).J(name))
                  {
                     int index = keyValues.tr("ColumnName");
                     keyValues.Ia("ColumnName", name, index);
                     keyValues.Ia("ColumnValue", current.A(), index);
                  }
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }
         }
         return keyValues;
      }

      /// <summary>
      /// Returns null instead of throwing when either argument is null or the key is absent.
      /// </summary>
      private static IValueTree FindRow(Dictionary<string, IValueTree> rows, string rowKey)
      {
         if (rows != null && rowKey != null && rows.ContainsKey(rowKey))
         {
            return rows[rowKey];
         }
         return null;
      }

      /// <summary>
      /// Builds one cached row from values and stores it under the row key made from its key
      /// entries. Returns 1 when a row was stored and 0 when any input is null or values is empty.
      /// rows.Add throws if a row with the same row key is already there.
      /// </summary>
      private static int AddRow(Dictionary<string, IValueTree> rows, ColumnSet columns, ColumnBinder values)
      {
         int num = 0;
         if (rows != null && columns != null && values != null && values.Count > 0)
         {
            IValueTree row = RowFactory.L();
            IValueTree keyValues = RowFactory.L();
            RowValueEnumerator<ColumnValue> enumerator = values.M();
            try
            {
               while (enumerator.MoveNext())
               {
                  ColumnValue current = enumerator.Current;
                  string columnName = (current.T() == null) ? "" : current.T().ToLowerInvariant();
                  string fieldName = KeywordHelper.Mu(current.T());
                  string value = current.A();
                  bool isKey = false;
                  // A direct name match decides key membership through dg(). The fallback scan
                  // below uses the matched column's QM() instead.
                  bool found = ((ColumnCollection<ColumnInfo>)columns).J(columnName);
                  if (found)
                  {
                     isKey = columns.dg(columnName);
                  }
                  else
                  {
                     // Falls back to comparing against each column's internal name, when
                     // CacheFeature.UseInternalColumnName is on, or its X() name. This lets values
                     // named by either form be matched.
                     ColumnEnumerator<ColumnInfo> columnEnumerator = columns.W().k();
                     try
                     {
                        while (columnEnumerator.MoveNext())
                        {
                           ColumnInfo column = columnEnumerator.Current;
                           string internalName;
                           if (ProviderSetup.LicenseCatalog.E(CacheFeature.UseInternalColumnName))
                           {
                              internalName = column.sg("internalcolumnname");
                              // Columns with no usable internal name fall back to X().
                              if (KeywordHelper.Qk(internalName))
                              {
                                 internalName = column.X();
                              }
                           }
                           else
                           {
                              internalName = column.X();
                           }
                           if (KeywordHelper.nF(internalName, columnName))
                           {
                              found = true;
                              isKey = column.QM();
                              break;
                           }
                        }
                     }
                     finally
                     {
                        if (columnEnumerator != null)
                           ((IDisposable)columnEnumerator).Dispose();

                     }
                  }
                  // Values for unknown columns are dropped. A null value is not written into the
                  // row, but it is still recorded as a key entry, and BuildRowKey then ignores it.
                  if (found)
                  {
                     if (value != null)
                     {
                        row.ga(fieldName, value);
                     }
                     if (isKey)
                     {
                        int index = keyValues.tr("ColumnName");
                        keyValues.Ia("ColumnName", columnName, index);
                        keyValues.Ia("ColumnValue", value, index);
                     }
                  }
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }

            rows.Add(BuildRowKey(columns, keyValues), row);
            num++;
         }
         return num;
      }

      /// <summary>
      /// Builds a fresh row from values, without merging the old row, and computes its row key. If
      /// the row under oldKey exists, it is replaced by the new row under the new key. Example: id
      /// 7 changed to 8 removes "7\0" and adds "8\0". Returns 1 on replacement and 0 otherwise.
      /// </summary>
      private static int UpdateRow(Dictionary<string, IValueTree> rows, ColumnSet columns, ColumnBinder values, IValueTree oldKey)
      {
         int result = 0;
         if (rows != null && columns != null && values != null && values.Count > 0)
         {
            IValueTree row = RowFactory.L();
            IValueTree keyValues = RowFactory.L();
            RowValueEnumerator<ColumnValue> enumerator = values.M();
            try
            {
               while (enumerator.MoveNext())
               {
                  ColumnValue current = enumerator.Current;
                  string columnName = (current.T() == null) ? "" : current.T().ToLowerInvariant();
                  string fieldName = KeywordHelper.nd(current.T(), true);
                  string value = current.A();
                  // Only direct name matches are kept here. Unlike AddRow, there is no fallback to
                  // internal names.
                  if (((ColumnCollection<ColumnInfo>)columns).J(columnName))
                  {
                     if (value != null)
                     {
                        row.ga(fieldName, value);
                     }
                     if (columns.dg(columnName))
                     {
                        int index = keyValues.tr("ColumnName");
                        keyValues.Ia("ColumnName", columnName, index);
                        keyValues.Ia("ColumnValue", value, index);
                     }
                  }
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }
            string oldRowKey = RowCache.BuildRowKey(columns, oldKey);
            string newRowKey = RowCache.BuildRowKey(columns, keyValues);
            // Nothing changes when the old row is absent. The Remove happens before the Add so
            // that an unchanged key can be re-added.
            if (oldRowKey != null && rows.ContainsKey(oldRowKey))
            {
               rows.Remove(oldRowKey);
               rows.Add(newRowKey, row);
               result++;
            }
         }
         return result;
      }

      /// <summary>
      /// Every entry of values is used as a key entry, without filtering. BuildRowKey picks out
      /// only the names that match key columns, so extra entries have no effect.
      /// </summary>
      private static int RemoveRow(Dictionary<string, IValueTree> rows, ColumnSet columns, ColumnBinder values)
      {
         int num = 0;
         if (rows != null && columns != null)
         {
            IValueTree keyValues = RowFactory.L();
            RowValueEnumerator<ColumnValue> enumerator = values.M();
            try
            {
               while (enumerator.MoveNext())
               {
                  ColumnValue current = enumerator.Current;
                  int index = keyValues.tr("ColumnName");
                  keyValues.Ia("ColumnName", current.T(), index);
                  keyValues.Ia("ColumnValue", current.A(), index);
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }
            string rowKey = RowCache.BuildRowKey(columns, keyValues);
            if (rows.ContainsKey(rowKey))
            {
               rows.Remove(rowKey);
               num++;
            }
         }
         return num;
      }

      /// <summary>
      /// Returns the full column set, or only the QM() columns when keysOnly is true. The source is
      /// the cached schema when the table is cached, otherwise the connection. When the table is
      /// not cached and there is no connection, the result is an empty set.
      /// </summary>
      private ColumnSet GetColumns(ClientInfo table, bool keysOnly)
      {
         ColumnSet keyColumns = new ColumnSet();
         if (this.IsCached(table))
         {
            TableEntry entry = this.tables[GetTableKey(table)];
            if (entry != null)
            {
               if (!keysOnly)
               {
                  // This returns the stored schema object itself, so any change a caller makes to
                  // it also changes the cache.
                  return entry.Schema;
               }
               ColumnEnumerator<ColumnInfo> enumerator = entry.Schema.W().k();
               try
               {
                  while (enumerator.MoveNext())
                  {
                     ColumnInfo current = enumerator.Current;
                     if (current.QM())
                     {
                        keyColumns.h(current);
                     }
                  }
               }
               finally
               {
                  if (enumerator != null)
                     ((IDisposable)enumerator).Dispose();

               }
            }
         }
         else if (this.connection != null)
         {
            QueryOptions options = new QueryOptions();
            options.X = true;
            options.k = false;
            options.R = true;
            // The ShowAPICallColumn and PseudoColumns connection settings shape the columns read
            // from the source. These columns are what LoadTable later compares against.
            options.l = this.connection.GetBoolSetting("ShowAPICallColumn", false);
            string pseudoColumns = this.connection.GetStringSetting("PseudoColumns");
            ColumnSet allColumns = new ColumnSet(this.connection.GetColumnRows(table.f(), table.R(), table.v(), options)).y(table.v(), false, pseudoColumns);
            if (allColumns != null)
            {
               if (!keysOnly)
               {
                  return allColumns;
               }
               ColumnEnumerator<ColumnInfo> enumerator = allColumns.W().k();
               try
               {
                  while (enumerator.MoveNext())
                  {
                     ColumnInfo current = enumerator.Current;
                     if (current.QM())
                     {
                        keyColumns.h(current);
                     }
                  }
               }
               finally
               {
                  if (enumerator != null)
                     ((IDisposable)enumerator).Dispose();

               }
            }
         }
         return keyColumns;
      }

      /// <summary>
      /// True only when sQ() is null and every se() item is a ColumnNode that columns contains and
      /// accepts through dg(). The count of QM() columns must also equal the count of items.
      /// Example: with key columns id and region, selecting id and region passes, while selecting
      /// only id fails on the count.
      /// </summary>
      private static bool IsKeyOnlySelect(CommandBase command, ColumnSet columns)
      {
         if (columns == null || columns.G() == 0 || command == null || command.sQ() != null)
         {
            return false;
         }
         RowValueEnumerator<CommandNode> enumerator = command.se().M();
         try
         {
            while (enumerator.MoveNext())
            {
               CommandNode current = enumerator.Current;
               if (!(current is ColumnNode) || !((ColumnCollection<ColumnInfo>)columns).J(current.L()) || !columns.dg(current.L()))
               {
                  return false;
               }
            }
         }
         finally
         {
            if (enumerator != null)
               ((IDisposable)enumerator).Dispose();

         }
         int num = 0;
         ColumnEnumerator<ColumnInfo> columnEnumerator = columns.W().k();
         try
         {
            while (columnEnumerator.MoveNext())
            {
               ColumnInfo column = columnEnumerator.Current;
               if (column.QM())
               {
                  num++;
               }
            }
         }
         finally
         {
            if (columnEnumerator != null)
               ((IDisposable)columnEnumerator).Dispose();

         }
         if (num != command.se().Count)
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// keys is assigned an empty list before any check, so callers never receive null. Each se()
      /// item must be a column known to columns or a FunctionNode accepted by the ne comparison.
      /// Key entries are then collected from sQ() against the QM() columns only.
      /// </summary>
      private static bool TryGetKeyFilters(CommandBase command, ColumnSet columns, ColumnBinder parameters, out List<IValueTree> keys)
      {
         keys = new List<IValueTree>();
         if (columns != null && columns.G() != 0 && command != null)
         {
            RowValueEnumerator<CommandNode> enumerator = command.se().M();
            try
            {
               while (enumerator.MoveNext())
               {
                  CommandNode current = enumerator.Current;
                  if (!(current is ColumnNode) || !((ColumnCollection<ColumnInfo>)columns).J(current.L()))
                  {
                     if (!(current is FunctionNode) || !KeywordHelper.ne("#S_C_H#", current.HU().HV().T("")))
                     {
                        return false;
                     }
                  }
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }
            ColumnSet keyColumns = new ColumnSet();
            ColumnEnumerator<ColumnInfo> columnEnumerator = columns.W().k();
            try
            {
               while (columnEnumerator.MoveNext())
               {
                  ColumnInfo column = columnEnumerator.Current;
                  if (column.QM())
                  {
                     keyColumns.h(column);
                  }
               }
            }
            finally
            {
               if (columnEnumerator != null)
                  ((IDisposable)columnEnumerator).Dispose();

            }
            MessageFormat format = MessageFormat.t.k();
            format.b("{0}");
            if (!ColumnMapper.CollectMatchingColumns(keyColumns, command.sQ(), parameters, format, keys))
            {
               return false;
            }
            return true;
         }
         return false;
      }

      /// <summary>
      /// Concatenates, in column order, the first non-null value whose name matches each QM()
      /// column, each followed by '\0', then lowercases the whole string. "EU" and "eu" therefore
      /// give the same key. Returns null when keyValues is null or empty, columns is null, or there
      /// are more key entries than G() of columns.
      /// </summary>
      private static string BuildRowKey(ColumnSet columns, IValueTree keyValues)
      {
         int num = 0;
         if (keyValues != null && (num = keyValues.tr("ColumnName")) > 0 && columns != null && num <= columns.G())
         {
            StringBuilder stringBuilder = new StringBuilder();
            ColumnEnumerator<ColumnInfo> enumerator = columns.W().k();
            try
            {
               while (enumerator.MoveNext())
               {
                  ColumnInfo current = enumerator.Current;
                  if (current.QM())
                  {
                     string columnName;
                     // The same internal-name rule as AddRow is used, so row keys stay consistent
                     // with how values were matched there.
                     if (ProviderSetup.LicenseCatalog.E(CacheFeature.UseInternalColumnName))
                     {
                        columnName = current.sg("internalcolumnname");
                        if (string.IsNullOrEmpty(columnName))
                        {
                           columnName = current.X();
                        }
                     }
                     else
                     {
                        columnName = current.X();
                     }
                     for (int i = 0; i < num; i++)
                     {
                        string name = keyValues.gD("ColumnName", i);
                        string value = keyValues.gD("ColumnValue", i);
                        // A key column with no matching non-null entry adds nothing to the key, so
                        // the remaining parts shift up.
                        if (name != null && value != null && KeywordHelper.nF(name, columnName))
                        {
                           stringBuilder.Append(value).Append('\0');
                           break;
                        }
                     }
                  }
               }
            }
            finally
            {
               if (enumerator != null)
                  ((IDisposable)enumerator).Dispose();

            }
            return stringBuilder.ToString().ToLowerInvariant();
         }
         return null;
      }

      /// <summary>
      /// Builds catalog, schema and name, each followed by '\0' and lowercased, with null parts
      /// left empty. Example: "Sales", null, "Orders" gives "sales\0\0orders\0". Returns null when
      /// table is null or v() is null or empty.
      /// </summary>
      private static string GetTableKey(ClientInfo table)
      {
         if (table != null && !string.IsNullOrEmpty(table.v()))
         {
            string catalog = table.f();
            string schema = table.R();
            string name = table.v();
            StringBuilder stringBuilder = new StringBuilder();
            if (catalog != null)
            {
               stringBuilder.Append(catalog);
            }
            stringBuilder.Append('\0');
            if (schema != null)
            {
               stringBuilder.Append(schema);
            }
            stringBuilder.Append('\0');
            if (name != null)
            {
               stringBuilder.Append(name);
            }
            stringBuilder.Append('\0');
            return stringBuilder.ToString().ToLowerInvariant();
         }
         return null;
      }

      /// <summary>
      /// Used to read column metadata and settings, and passed to ColumnMapper for every fetch from
      /// the source.
      /// </summary>
      private SageConnection connection;
      /// <summary>
      /// Maps GetTableKey strings to the loaded schema and rows. An entry exists only after a
      /// successful LoadTable and disappears on Invalidate.
      /// </summary>
      private Dictionary<string, TableEntry> tables;

      /// <summary>
      /// Pairs a table's schema with its rows. The schema is needed to rebuild row keys the same
      /// way they were built when the rows were added.
      /// </summary>
      private sealed class TableEntry
      {
         public TableEntry(ColumnSet schema, Dictionary<string, IValueTree> rows)
         {
            this.Schema = schema;
            this.Rows = rows;
         }

         public ColumnSet Schema;
         /// <summary>
         /// Keyed by BuildRowKey over Schema. Each value is the row's field tree.
         /// </summary>
         public Dictionary<string, IValueTree> Rows;
      }
   }
}
