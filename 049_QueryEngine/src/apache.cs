/*
 * Builds SQL text that reads row changes from SQL Server change data capture tables and change
 * tracking functions, and returns the result readers, sometimes wrapped so that each row gains one
 * extra empty column. It also holds two schema drivers with their own DDL and merge steps.
 * CdcQueryBuilder and CommitTableQueryBuilder wrap their base reader in EndMarkerReader.
 * ChangeTrackingSourceBase keeps a per-table cache of change-tracking object id and version
 * bounds, filled from system views on first lookup and dropped after each tracked read or
 * invalidation. TeradataConnector expects CreateTempTableFrom to fill a temp table before
 * ExecuteMerge merges it into the target through a generated MERGE statement.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// Change-data-capture reader that builds its own change query and wraps the reader it inherits
    /// in EndMarkerReader.
    /// </summary>
    internal sealed class CdcQueryBuilder : CdcProviderBase
    {
        public CdcQueryBuilder(RealDbConnectionBase connection) : base(connection)
        {
        }

        /// <summary>
        /// The base class produces the reader; the wrapper passes rows through and adds the extra
        /// "_cdatasync_end" column, whose value is always null.
        /// </summary>
        public override DbConnection2 ReadChanges(ConnectionHandle handle, DataValueCollection values)
        {
            DbConnection2 reader = base.ReadChanges(handle, values);
            reader = new EndMarkerReader(reader);

            DbConnection2 result = reader;
            return result;
        }

        /// <summary>
        /// Builds one SELECT over the capture table for the given columns. When key columns are
        /// given, it keeps only the latest change per key; otherwise every qualifying change row is
        /// returned. The optional LSN bounds come from options.GetDatabaseName() and
        /// options.GetSchemaName(), which are appended to the SQL text as given.
        /// </summary>
        protected internal override string BuildChangeQuery(ProviderOptions options, TypedList<string> columns, TypedList<string> keyColumns)
        {
            // The capture table is named from schema "cdc" and the source table name plus "_CT";
            // for example, table Orders is read from Orders_CT.
            string text = BuildTableName(null, "cdc", options.GetTableName() + "_CT");
            TextBuilder builder = new TextBuilder();
            // Style 1 of convert turns the binary LSN into a hex string, so "position" can be
            // carried and compared as text.
            _ = builder.NV("select convert(varchar(32), __$start_lsn, 1) as ").NV("position").NV(", ");

            int i;
            // Column names are quoted and joined with ", ", with no separator after the last one.
            for (i = 0; i < columns.CountItems(); i++)
            {
                _ = builder.NV(database.QuoteIdentifier(columns.GetAt(i)));
                if (i != columns.CountItems() - 1)
                {
                    _ = builder.NV(", ");
                }
            }

            _ = builder.NV(", ");
            // In SQL Server change data capture, __$operation 1 marks a delete, so deleted rows
            // get 0 and every other kept row gets 1.
            _ = builder.NV("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").NV("_cdatasync_active").NV(", ");
            // Maps the LSN to its commit time and attaches the server's current time-zone offset,
            // giving a datetimeoffset value.
            _ = builder.NV("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ").NV("_cdatasync_start");
            _ = builder.NV(" from ");
            // A null list and an empty key list both take the unkeyed branch.
            if (keyColumns != null && keyColumns.CountItems() > 0)
            {
                // Key column names are written as given here, without the quoting applied to the
                // selected columns.
                _ = builder.NV("(select *, ROW_NUMBER() over(partition by ");
                for (i = 0; i < keyColumns.CountItems(); i++)
                {
                    _ = builder.NV(keyColumns.GetAt(i));
                    if (i != keyColumns.CountItems() - 1)
                    {
                        _ = builder.NV(", ");
                    }
                }

                // Ordering by LSN and then command id, both descending, makes lastIndex 1 the
                // newest change for each key, even when several changes share one transaction LSN.
                _ = builder.NV(" order by __$start_lsn desc, __$command_id desc) as lastIndex");
                _ = builder.NV(" from ").NV(text);
                // The join with cdc.lsn_time_mapping keeps only rows whose start LSN has a mapping
                // entry.
                _ = builder.NV(" join cdc.lsn_time_mapping on ").NV(text).NV(".[__$start_lsn]").NV(" = ");
                _ = builder.NV("cdc.lsn_time_mapping.start_lsn");
                // Operation 3 is the before-image of an update; dropping it leaves a single
                // after-image row for each update.
                _ = builder.NV(" where __$operation != 3");
                // Exclusive lower bound: a change at exactly this position is not read again. The
                // clause is skipped when StringUtil.yv accepts the value.
                if (!StringUtil.yv(options.GetDatabaseName()))
                {
                    _ = builder.NV(" and __$start_lsn > ").NV(options.GetDatabaseName());
                }

                // Inclusive upper bound, skipped under the same yv check as the lower bound.
                if (!StringUtil.yv(options.GetSchemaName()))
                {
                    _ = builder.NV(" and __$start_lsn <= ").NV(options.GetSchemaName());
                }

                // Outer filter that keeps the top-ranked row per key partition.
                _ = builder.NV(") temp where temp.lastIndex = 1");
            }
            else
            {
                // Same FROM, join and filters as the keyed branch, but no per-key ranking and no
                // derived table.
                _ = builder.NV(text);
                _ = builder.NV(" join cdc.lsn_time_mapping on ").NV(text).NV(".[__$start_lsn]").NV(" = ");
                _ = builder.NV("cdc.lsn_time_mapping.start_lsn ");
                _ = builder.NV("where __$operation != 3");
                if (!StringUtil.yv(options.GetDatabaseName()))
                {
                    _ = builder.NV(" and __$start_lsn > ").NV(options.GetDatabaseName());
                }

                if (!StringUtil.yv(options.GetSchemaName()))
                {
                    _ = builder.NV(" and __$start_lsn <= ").NV(options.GetSchemaName());
                }
            }

            string text2 = builder.ToString();
            return text2;
        }
    }

    /// <summary>
    /// Reader wrapper that forwards every call to the wrapped reader and adds one trailing column,
    /// named "_cdatasync_end", whose value is null on every row.
    /// </summary>
    internal sealed class EndMarkerReader : DbConnection2
    {
        /// <summary>
        /// Column list cached by HK; it is built once on the first call and returned as is after
        /// that.
        /// </summary>
        private ExtendedDescriptor[] columns;
        private DbConnection2 inner;
        /// <summary>
        /// Stays -1 until HK runs. Until then VD forwards every index, including the one the marker
        /// will later take.
        /// </summary>
        private int endMarkerIndex = -1;

        public EndMarkerReader(DbConnection2 reader)
        {
            inner = reader;
        }

        /// <summary>
        /// Hr, HP, HH, Hm and the sink overload of HH pass straight through to the inner reader.
        /// </summary>
        public bool Hr()
        {
            bool obj = inner.Hr();
            return obj;
        }

        public bool HP()
        {
            bool obj = inner.HP();
            return obj;
        }

        public bool Hr(int i)
        {
            bool obj = inner.Hr(i);
            return obj;
        }

        public void HH()
        {
            inner.HH();
        }

        /// <summary>
        /// Copies each inner descriptor into a new ExtendedDescriptor with the same position, and
        /// appends one more. For example, 3 inner columns give an array of 4, with the marker at
        /// index 3.
        /// </summary>
        public ColumnMetadata[] HK()
        {
            // Later calls return the same array, so endMarkerIndex and the descriptors stay stable
            // for the life of the reader.
            if (columns != null)
            {
                return columns;
            }

            ColumnMetadata[] array = inner.HK();
            int num = array.Length + 1;
            ExtendedDescriptor[] array2 = new ExtendedDescriptor[num];
            for (int i = 0; i < array.Length; i++)
            {
                // Names, display name, precision, scale, lengths, store index, store type,
                // collation and the name/value pairs come from the inner column; the boolean
                // arguments are fixed for every copied column.
                array2[i] = new ExtendedDescriptor(i, array[i].GetName(), array[i].GetQualifier(), array[i].GetSchemaName(), array[i].GetSchemaName(), array[i].GetDisplayName(), array[i].GetDisplayName(), array[i].GetPrecision(), array[i].GetScale(), array[i].GetMaxLength(), array[i].GetFieldSize(), array[i].GetStoreIndex(), false, false, false, true, false, false, false, array[i].GetStoreTypeName(), array[i].GetCollationName(), NameValueHelper.ToPairList(array[i]));
            }

            // The marker index equals the inner column count, so it never collides with a real
            // column index.
            endMarkerIndex = array.Length;
            array2[endMarkerIndex] = new ExtendedDescriptor(endMarkerIndex, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
            columns = array2;
            return columns;
        }

        /// <summary>
        /// Delegates with -99 as the second argument, so the marker check in VD applies to this
        /// overload too.
        /// </summary>
        public object HP(int num)
        {
            object obj = VD(num, -99);
            return obj;
        }

        /// <summary>
        /// Only the marker position is answered locally, with null; every other index goes to the
        /// inner reader unchanged.
        /// </summary>
        public object VD(int num, int num2)
        {
            object obj;
            if (num == endMarkerIndex)
            {
                obj = null;
            }
            else
            {
                obj = inner.VD(num, num2);
            }

            return obj;
        }

        /// <summary>
        /// Adds one to the inner value, the same one extra that HK adds to the column array.
        /// </summary>
        public int Ho()
        {
            int num = inner.Ho() + 1;
            return num;
        }

        public int Hm()
        {
            int num = inner.Hm();
            return num;
        }

        public void HH(IStateSink sink)
        {
            inner.HH(sink);
        }
    }

    /// <summary>
    /// Change-tracking source: it looks up a table's tracking object id and version bounds, builds
    /// a change query through the abstract BuildChangeQuery, runs it and returns the reader.
    /// Version data is cached in a list keyed by the bracketed table name, and an entry is removed
    /// after each tracked read so the next use reloads it.
    /// </summary>
    internal abstract class ChangeTrackingSourceBase : ICdcSource
    {
        /// <summary>
        /// Cached tracking state for one table. ObjectId stays -1 when the table is not found in
        /// sys.change_tracking_tables, and both versions stay 0 if loading them fails.
        /// </summary>
        public sealed class TableVersion
        {
            public string TableName;

            public int ObjectId;

            public long MinValidVersion;

            public long CurrentVersion;
        }

        private RealDbConnectionBase connection;

        /// <summary>
        /// Looked up by a linear search on TableName. GetTableVersion adds entries;
        /// RemoveTableVersion, CreateTrackedReader and InvalidateTable remove them.
        /// </summary>
        private TypedList<TableVersion> versions = new TypedList<TableVersion>();

        public ChangeTrackingSourceBase(RealDbConnectionBase connection)
        {
            this.connection = connection;
        }

        public void OnDispose(object obj, object obj2)
        {
        }

        /// <summary>
        /// Both version getters load and cache the table's entry if it is missing, then convert the
        /// long through StringUtil.cn.
        /// </summary>
        public string GetMinVersion(string text, string text2, string text3)
        {
            string text4 = StringUtil.cn(GetTableVersion(text, text2, text3).MinValidVersion);
            return text4;
        }

        public string GetCurrentVersion(string text, string text2, string text3)
        {
            string text4 = StringUtil.cn(GetTableVersion(text, text2, text3).CurrentVersion);
            return text4;
        }

        /// <summary>
        /// Always "version", whatever table is passed; it matches the alias the change queries give
        /// SYS_CHANGE_VERSION.
        /// </summary>
        public string GetVersionColumn(string text, string text2, string text3)
        {
            string text4 = "version";
            return text4;
        }

        /// <summary>
        /// Returns null when any link from handle through Ke(), GetSession() and Z() is missing.
        /// Otherwise it resolves the table, checks tracking is on, may move the lower version, maps
        /// the selected columns to table metadata, then runs the generated query on the handle.
        /// </summary>
        public virtual DbConnection2 CreateTrackedReader(ConnectionHandle handle, DataValueCollection values)
        {
            DbConnection2 result = null;
            if (handle != null && handle.Ke() != null && handle.Ke().GetSession() != null && handle.Ke().GetSession().Z() != null)
            {
                QueryField table = handle.Ke().GetSession().Z().GetPrimaryField();
                TableVersion version = GetTableVersion(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
                // A non-positive object id means the lookup found no tracking row or failed; the
                // cache entry is dropped before throwing so a later call asks the server again.
                if (version == null || version.ObjectId <= 0)
                {
                    RemoveTableVersion(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
                    throw new SinkException("SQLServerCT", "The feature is disabled");
                }

                // When the query has a condition, the value bound to its "version" column replaces
                // the cached lower bound. StringUtil.Qp gets that value's text, with the cached
                // minimum as the second argument.
                Expression condition = handle.Ke().GetSession().Z().GetHavingCondition();
                if (condition != null)
                {
                    DataValue value = ColumnBinder.J(values, (ColumnRef)ColumnBinder.R(condition, "version", false));
                    version.MinValidVersion = StringUtil.Qp(value.ToText(), version.MinValidVersion);
                }

                // array2 has one slot per selected column, in selection order, so BuildChangeQuery
                // emits columns in that order.
                ColumnList<ColumnBase> selected = handle.Ke().GetSession().Z().GetTableSources();
                ColumnMetadata[] array = connection.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
                ColumnMetadata[] array2 = new ColumnMetadata[selected.C()];
                for (int i = 0; i < selected.C(); i++)
                {
                    ColumnBase column = selected.t(i);
                    // A wildcard is accepted only as the sole selection; it then replaces the
                    // whole mapping with every table column.
                    if (column is ColumnProjection)
                    {
                        if (selected.C() > 1)
                        {
                            throw new SinkException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + table.GetQualifiedName());
                        }

                        array2 = array;
                        continue;
                    }

                    ColumnMetadata[] array3 = array;
                    // Matches selected columns to table metadata by display name using
                    // StringUtil.Qn. If several entries match, the last one wins.
                    foreach (ColumnMetadata metadata in array3)
                    {
                        if (StringUtil.Qn(metadata.GetDisplayName(), column.h()))
                        {
                            array2[i] = metadata;
                        }
                    }
                }

                // The generated SQL is installed on the handle through KG before ExecuteQuery, so
                // the execution uses this text.
                string text = BuildChangeQuery(version, array2);
                handle.KG(new SessionContext(SqlText.g(text), 1));

                result = connection.ExecuteQuery(handle, null, 0);
                // Dropping the cache entry after each read makes the next call fetch fresh minimum
                // and current versions.
                RemoveTableVersion(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
            }

            return result;
        }

        protected internal abstract string BuildChangeQuery(TableVersion version, ColumnMetadata[] array);

        /// <summary>
        /// Sorts a saved version into one of three RealDbConnectionBase levels against the table's
        /// bounds. With min 10 and current 20: "15" gives DefaultIsolation, "20" gives
        /// TertiaryIsolation, and "5", "25" or a null value give SecondaryIsolation.
        /// </summary>
        public int CompareVersion(string text, string text2, string text3, object value)
        {
            int result;
            if (value == null)
            {
                result = RealDbConnectionBase.SecondaryIsolation;
            }
            else
            {
                long l = GetTableVersion(text, text2, text3).MinValidVersion;
                long y = GetTableVersion(text, text2, text3).CurrentVersion;
                // The value is cast to string, so a non-string value throws InvalidCastException.
                long num = StringUtil.Qp((string)value, -1L);
                // The lower bound is inclusive and the current version is excluded from the first
                // range, so that it falls into the equality case.
                if (num >= l && num < y)
                {
                    result = RealDbConnectionBase.DefaultIsolation;
                }
                else if (num == y)
                {
                    result = RealDbConnectionBase.TertiaryIsolation;
                }
                else
                {
                    result = RealDbConnectionBase.SecondaryIsolation;
                }
            }

            return result;
        }

        /// <summary>
        /// The fourth argument is ignored; only the cache entry for the named table is removed.
        /// </summary>
        public void InvalidateTable(string text, string text2, string text3, object obj)
        {
            RemoveTableVersion(text, text2, text3);
        }

        /// <summary>
        /// All three capability checks, and Flush and OnDispose, have fixed or empty bodies in this
        /// class.
        /// </summary>
        public bool SupportsPartialUpdate()
        {
            bool result = false;
            return result;
        }

        public bool SupportsSnapshot()
        {
            bool result = false;
            return result;
        }

        public bool SupportsIncremental()
        {
            bool result = false;
            return result;
        }

        public void Flush()
        {
        }

        /// <summary>
        /// Returns the cached entry for the bracketed name, or creates, loads and caches a new one.
        /// A new entry is cached even when its ObjectId is -1, until something removes it.
        /// </summary>
        private TableVersion GetTableVersion(string text, string text2, string text3)
        {
            string text4 = BuildTableName(text, text2, text3);
            if (versions != null && versions.CountItems() > 0)
            {
                for (int i = 0; i < versions.CountItems(); i++)
                {
                    if (StringUtil.Qn(versions.GetAt(i).TableName, text4))
                    {
                        return versions.GetAt(i);
                    }
                }
            }

            // Order matters: LoadVersions filters by ObjectId, so the id must be set first.
            TableVersion version = new TableVersion();
            version.TableName = text4;
            version.ObjectId = GetObjectId(new QueryField(text, text2, text3));
            LoadVersions(version);
            versions.Add(version);
            return version;
        }

        /// <summary>
        /// Returns the table's object id if it appears in sys.change_tracking_tables, or -1 if no
        /// row comes back or any step throws.
        /// </summary>
        private int GetObjectId(QueryField table)
        {
            DbConnection2 reader = null;
            ConnectionHandle handle = null;
            int result = -1;
            try
            {
                TextBuilder builder = new TextBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
                string name = table.GetQualifiedName();
                // Single quotes in the qualified name are doubled because the name is placed
                // inside a SQL string literal for OBJECT_ID.
                _ = builder.NV(name == null ? null : name.Replace("'", "''")).NV("')");
                LiteralNode node = new LiteralNode(null);
                node.k(builder.ToString());
                FormulaPrinter printer = FormulaPrinter.C();
                _ = printer.g(node);
                handle = connection.CreateQueryExecutor(new SessionContext(SqlText.g(printer.p()), 1));
                reader = connection.ExecuteQuery(handle, new DataValueCollection(), 0);
                // Only the first row is read, and its first column is cast to int.
                if (reader.HP())
                {
                    result = (int)reader.VD(0, 11);
                }
            }
            catch (global::System.Exception ex)
            {
                // The failure is logged rather than rethrown, so the caller sees -1 instead of an
                // exception.
                connection.LogInfo(StringUtil.vb(ex), 2);
            }
            finally
            {
                // The reader and handle each get their own try so that a failure in HH on the
                // reader still lets KU run on the handle.
                if (reader != null)
                {
                    try
                    {
                        reader.HH();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }

                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills MinValidVersion and CurrentVersion from sys.change_tracking_tables, along with
        /// CHANGE_TRACKING_CURRENT_VERSION(), for the entry's object id. A missing column, a null
        /// value or any exception leaves the field as it was.
        /// </summary>
        private void LoadVersions(TableVersion version)
        {
            DbConnection2 reader = null;
            ConnectionHandle handle = null;
            try
            {
                DataValueCollection values = new DataValueCollection();
                // The object id goes in as parameter @p1 rather than as literal text in the query.
                _ = values.Add(new DataValue("@p1", 11, version.ObjectId));
                LeafExpression condition = new LeafExpression(new ResultColumn("object_id"), AtomKind.Equal, new ColumnRef("@p1"));
                ColumnList<ColumnBase> selected = new ColumnList<ColumnBase>();
                _ = selected.Add(new ResultColumn("min_valid_version", "MINIMUM_VERSION", null));
                // The function is selected next to min_valid_version so both bounds come from one
                // round trip.
                _ = selected.Add(new RoutineReference("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new ColumnList<ExpressionBase>()));
                QueryBlock query = new QueryBlock(null);
                _ = query.SetPrimaryField(new QueryField("", "sys", "change_tracking_tables"));
                _ = query.SetTableSources(selected);
                _ = query.SetHavingCondition(condition);
                FormulaPrinter printer = FormulaPrinter.C();
                _ = printer.g(query);
                handle = connection.CreateQueryExecutor(new SessionContext(SqlText.g(printer.p()), 1));
                reader = connection.ExecuteQuery(handle, values, 0);
                ColumnCollection2 resultColumns = new ColumnCollection2(reader.HK());
                // Columns are found by alias instead of position; an index of -1 skips that field.
                int num = resultColumns.IndexOfColumn("MINIMUM_VERSION", null);
                int num2 = resultColumns.IndexOfColumn("CURRENT_VERSION", null);
                // Only the first row counts; each non-null value is cast to long.
                if (reader.HP())
                {
                    object obj;
                    if (num > -1)
                    {
                        obj = reader.VD(num, 12);
                        if (obj != null)
                        {
                            version.MinValidVersion = (long)obj;
                        }
                    }

                    if (num2 > -1)
                    {
                        obj = reader.VD(num2, 12);
                        if (obj != null)
                        {
                            version.CurrentVersion = (long)obj;
                        }
                    }
                }
            }
            catch (global::System.Exception ex)
            {
                // Errors are logged and swallowed, so the entry keeps its zero versions.
                connection.LogInfo(StringUtil.vb(ex), 2);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.HH();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }

                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each part in brackets and joins with dots, leaving out empty leading parts as
        /// judged by StringUtil.yv. For example ("db", "dbo", "Orders") gives [db].[dbo].[Orders],
        /// and (null, null, "Orders") gives [Orders].
        /// </summary>
        private string BuildTableName(string text, string text2, string text3)
        {
            TextBuilder builder = new TextBuilder();
            if (!StringUtil.yv(text))
            {
                _ = builder.NV("[").NV(text).NV("].");
            }

            if (!StringUtil.yv(text2))
            {
                _ = builder.NV("[").NV(text2).NV("].");
            }

            _ = builder.NV("[").NV(text3).NV("]");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Removes entries whose TableName matches the bracketed form of the given parts.
        /// </summary>
        private void RemoveTableVersion(string text, string text2, string text3)
        {
            string text4 = BuildTableName(text, text2, text3);
            if (versions != null && versions.CountItems() > 0)
            {
                for (int i = 0; i < versions.CountItems(); i++)
                {
                    if (StringUtil.Qn(versions.GetAt(i).TableName, text4))
                    {
                        versions.RemoveAtPosition(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Change-tracking source whose rows carry the change version, a deleted flag and the tracked
    /// columns.
    /// </summary>
    internal sealed class ChangeTableQueryBuilder : ChangeTrackingSourceBase
    {
        public ChangeTableQueryBuilder(RealDbConnectionBase connection) : base(connection)
        {
        }

        /// <summary>
        /// Hidden columns are read from the change rows [B] and joined to the current table [A];
        /// other columns come from [A]. For two hidden columns id and k2, the join reads [A].[id] =
        /// [B].[id] AND [A].[k2] = [B].[k2].
        /// </summary>
        protected internal override string BuildChangeQuery(TableVersion version, ColumnMetadata[] array)
        {
            TextBuilder joinCondition = new TextBuilder();
            TextBuilder builder = new TextBuilder();
            _ = builder.NV("SELECT [B].[SYS_CHANGE_VERSION] AS ").NV("version").NV(", ");
            // SYS_CHANGE_OPERATION 'D' marks a delete, giving _cdatasync_deleted 1; inserts and
            // updates give 0.
            _ = builder.NV("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").NV("_cdatasync_deleted").NV(", ");
            for (int i = 0; i < array.Length; i++)
            {
                // Hidden columns are taken from the change table because a deleted row no longer
                // exists in the current table.
                if (array[i].IsHidden())
                {
                    _ = builder.NV("[B].[").NV(array[i].GetDisplayName()).NV("], ");
                    if (joinCondition.k() > 0)
                    {
                        _ = joinCondition.NV(" AND ");
                    }

                    _ = joinCondition.NV("[A].[").NV(array[i].GetDisplayName());
                    _ = joinCondition.NV("] = [B].[").NV(array[i].GetDisplayName()).NV("]");
                }
                else
                {
                    _ = builder.NV("[A].[").NV(array[i].GetDisplayName()).NV("], ");
                }
            }

            // Each column entry, the last one included, ends with ", "; this step handles that
            // trailing separator before FROM.
            _ = builder.f(builder.k() - 2);
            // CHANGETABLE(CHANGES table, version) returns rows changed after the given version, so
            // the cached or condition-supplied minimum sets where reading starts.
            _ = builder.NV(" FROM CHANGETABLE(CHANGES ");
            _ = builder.NV(version.TableName).NV(", ").NV(version.MinValidVersion).NV(") AS [B]");
            // A left outer join keeps deleted rows, whose [A] columns come back null.
            _ = builder.NV(" LEFT OUTER JOIN ").NV(version.TableName).NV(" AS [A]");
            _ = builder.NV(" ON ").NV(joinCondition);
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Change-tracking source that adds commit times and an active flag to each change row, and
    /// wraps the reader with EndMarkerReader.
    /// </summary>
    internal sealed class CommitTableQueryBuilder : ChangeTrackingSourceBase, ICdcSource
    {
        public CommitTableQueryBuilder(RealDbConnectionBase connection) : base(connection)
        {
        }

        /// <summary>
        /// Same read as the base class, followed by the same end-marker wrapping used for change
        /// data capture reads.
        /// </summary>
        public override DbConnection2 CreateTrackedReader(ConnectionHandle handle, DataValueCollection values)
        {
            DbConnection2 reader = base.CreateTrackedReader(handle, values);
            reader = new EndMarkerReader(reader);
            DbConnection2 result = reader;
            return result;
        }

        /// <summary>
        /// Same column and join layout as ChangeTableQueryBuilder, but the flag is inverted into
        /// _cdatasync_active and a start time from the commit table is added.
        /// </summary>
        protected internal override string BuildChangeQuery(TableVersion version, ColumnMetadata[] array)
        {
            TextBuilder joinCondition = new TextBuilder();
            TextBuilder builder = new TextBuilder();
            _ = builder.NV("SELECT [B].[SYS_CHANGE_VERSION] AS ").NV("version").NV(", ");
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].IsHidden())
                {
                    _ = builder.NV("[B].[").NV(array[i].GetDisplayName()).NV("], ");
                    if (joinCondition.k() > 0)
                    {
                        _ = joinCondition.NV(" AND ");
                    }

                    _ = joinCondition.NV("[A].[").NV(array[i].GetDisplayName());
                    _ = joinCondition.NV("] = [B].[").NV(array[i].GetDisplayName()).NV("]");
                }
                else
                {
                    _ = builder.NV("[A].[").NV(array[i].GetDisplayName()).NV("], ");
                }
            }

            // Active is 0 for a delete and 1 otherwise. Because this column follows the column
            // list, the last column's trailing ", " needs no trimming here.
            _ = builder.NV("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ").NV("_cdatasync_active").NV(", ");
            // Commit time is given offset 0, unlike the capture query, which uses the server's
            // current offset.
            _ = builder.NV("TODATETIMEOFFSET([B].[commit_time], 0) AS ").NV("_cdatasync_start");
            // The derived table [B] joins change rows to sys.dm_tran_commit_table on commit_ts, so
            // only versions with a matching commit entry appear.
            _ = builder.NV(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
            _ = builder.NV(version.TableName).NV(", ").NV(version.MinValidVersion).NV(") AS [C] JOIN sys.dm_tran_commit_table AS [D] ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts]) AS [B]");
            _ = builder.NV(" LEFT OUTER JOIN ").NV(version.TableName).NV(" AS [A]");
            _ = builder.NV(" ON ").NV(joinCondition);
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Schema driver that adjusts transfer options before bulk transfer and uses
    /// SynapseSqlGenerator for DDL.
    /// </summary>
    internal class SynapseConnector : SqlSyncSchemaDriver
    {
        public SynapseConnector(AdapterOptions options) : base(options)
        {
        }

        /// <summary>
        /// Counts columns marked hidden in the reader's metadata. With more than one, it sets
        /// options.X to 1, but only if X is still 0, so a value the caller set is kept.
        /// </summary>
        public override AlterResult TransferRows(DbConnection2 reader, QueryField table, AlterOptions options)
        {
            int num = 0;
            ColumnMetadata[] array = reader.HK();
            if (array != null)
            {
                ColumnMetadata[] array2 = array;
                foreach (ColumnMetadata column in array2)
                {
                    if (column.IsHidden())
                    {
                        num++;
                    }
                }
            }

            if (num > 1 && options.X == 0L)
            {
                options.X = 1L;
            }

            AlterResult result = base.TransferRows(reader, table, options);
            return result;
        }

        protected internal override string GetProviderName()
        {
            string result = "CDATASynapse";
            return result;
        }

        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            // The two true flags are passed through to the DdlTypeRewriter base constructor.
            DdlTypeRewriter result = new SynapseSqlGenerator(this, true, true);
            return result;
        }

        /// <summary>
        /// True only when yv rejects the text and StringUtil.Ql matches it against either literal.
        /// </summary>
        public static bool IsSynapseProvider(string text)
        {
            bool result = !StringUtil.yv(text) && (StringUtil.Ql(text, "synapse") || StringUtil.Ql(text, "System.Data.CData.AzureSynapse"));
            return result;
        }
    }

    /// <summary>
    /// DDL rewriter that lets only the first column with G set keep it within each processed node.
    /// </summary>
    internal sealed class SynapseSqlGenerator : DdlTypeRewriter
    {
        /// <summary>
        /// Per-node flag; ProcessNode resets it so each statement gets its own first column.
        /// </summary>
        private bool identityAssigned;

        public SynapseSqlGenerator(RealDbConnectionBase connection, bool obj, bool obj2) : base(connection, obj, obj2)
        {
        }

        /// <summary>
        /// The reset must come before the base call, because the base pass is what calls Rewrite
        /// for each column.
        /// </summary>
        protected override bool ProcessNode(IQueryNode node)
        {
            identityAssigned = false;
            bool result = base.ProcessNode(node);
            return result;
        }

        /// <summary>
        /// For columns A, B and C all with G set, A keeps G, while B and C have it cleared before
        /// the base rewrite.
        /// </summary>
        protected override ColumnDefinition2 Rewrite(ColumnDefinition2 column)
        {
            if (column.G)
            {
                if (identityAssigned)
                {
                    column.G = false;
                }
                else
                {
                    identityAssigned = true;
                }
            }

            ColumnDefinition2 result = base.Rewrite(column);
            return result;
        }
    }

    /// <summary>
    /// Schema driver with its own temp table creation, MERGE-based loading, column type changes,
    /// query text formatting and data type list.
    /// </summary>
    internal class TeradataConnector : SqlSyncSchemaDriver
    {
        /// <summary>
        /// Bulk operation that changes one column's definition through an ALTER TABLE statement
        /// built from metadata.
        /// </summary>
        private sealed class ColumnTypeChanger : BulkTransferOperation
        {
            public ColumnTypeChanger(RealDbConnectionBase connection, ILogSink sink) : base(connection, sink, 1)
            {
            }

            /// <summary>
            /// Builds a definition from fld2, renames it to fld's display name and adjusts size
            /// fields by precision code, then prints and runs the ALTER statement. The num argument
            /// multiplies the max length only in the code-16 case.
            /// </summary>
            protected internal override void AlterColumn(QueryField table, ColumnMetadata fld, ColumnMetadata fld2, int num)
            {
                // All three inputs are required because the name comes from fld, the type from
                // fld2 and the target from table.
                if (table == null || fld == null || fld2 == null)
                {
                    throw new global::System.Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
                }

                ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
                ColumnDefinition2 definition = TableHelper.ReadColumnInfo(fld2);
                // The definition keeps fld2's type but takes the column name from fld.
                definition.u = fld.GetDisplayName();
                // For code 16, o becomes max length times num; for example a max length of 100
                // with num 3 gives "300".
                if (fld2.GetPrecision() == 16)
                {
                    definition.o = global::System.Convert.ToString(fld2.GetMaxLength() * num);
                }
                else if (fld2.GetPrecision() == 7)
                {
                    // For code 7, field size and store index each take fld's value only when it is
                    // larger, so these values never shrink here.
                    if (fld.GetFieldSize() > fld2.GetFieldSize())
                    {
                        definition.o = global::System.Convert.ToString(fld.GetFieldSize());
                    }

                    if (fld.GetStoreIndex() > fld2.GetStoreIndex())
                    {
                        definition.i = global::System.Convert.ToString(fld.GetStoreIndex());
                    }
                }

                _ = definitions.Add(definition);
                ScanNode scanNode = new ScanNode(definitions, false, false);
                // The single definition is wrapped in a scan node and an ALTER TABLE statement
                // aimed at table, then rendered with the default FormulaPrinter.
                AlterTableStatement2 statement = new AlterTableStatement2(false, scanNode);
                _ = statement.xr(table);
                FormulaPrinter printer = FormulaPrinter.C();
                _ = printer.g(statement);
                SessionContext context = new SessionContext(SqlText.g(printer.p()), 1);
                // The command is logged before it runs, so it appears in the log even if execution
                // fails.
                LogCommand(Logger, 4, context.GetSession(), null);
                ConnectionHandle handle = null;
                DbConnection2 reader = null;
                // Execution errors are not caught here; they reach the caller after HH and KU run
                // on whatever was created.
                try
                {
                    handle = Provider.CreateQueryExecutor(context);
                    reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
                }
                finally
                {
                    if (reader != null)
                    {
                        try
                        {
                            reader.HH();
                        }
                        catch (global::System.Exception)
                        {
                        }
                    }

                    if (handle != null)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (global::System.Exception)
                        {
                        }
                    }
                }
            }
        }

        public TeradataConnector(AdapterOptions options) : base(options)
        {
        }

        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            DdlTypeRewriter result = new DdlTypeRewriter(this, false, true);
            return result;
        }

        /// <summary>
        /// Creates a global temporary table shaped like source, named from target after case
        /// changes. It drops an existing one first when asked. Any failure in validation, metadata
        /// lookup or creation is rethrown as a provider error naming the temp table.
        /// </summary>
        public override QueryField CreateTempTableFrom(QueryField source, QueryField target, bool dropExisting, AlterOptions options)
        {
            // Each name part goes through ChangeIdentifierCase, so the returned table may differ
            // in case from target.
            QueryField tempTable = new QueryField(ChangeIdentifierCase(target.GetSchemaName()), ChangeIdentifierCase(target.GetTableName()), ChangeIdentifierCase(target.GetColumnName()));
            if (dropExisting)
            {
                string text = tempTable.GetQualifiedName();
                // The ALL form of DROP TABLE is used for the temp table.
                string text2 = StringUtil.mI("DROP TABLE {0} ALL", text);
                SqlText sql = new SqlText(text2, null, CommandKind.DropTable);
                try
                {
                    _ = ExecuteAndRelease(new SessionContext(sql, 1), null, 0);
                }
                catch (global::System.Exception ex)
                {
                    // A failed drop is only logged as a warning, and creation continues.
                    global::System.Exception ex2 = ex;
                    LogFormatted(RealDbConnectionBase.WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] { text, StringUtil.vb(ex2) });
                }
            }

            try
            {
                // Source and temp names are checked inside the try, so a missing name also comes
                // back as the wrapped "Failed to create" error.
                if (source == null || StringUtil.yv(source.GetColumnName()) || tempTable == null || StringUtil.yv(tempTable.GetColumnName()))
                {
                    throw new global::System.Exception("Lack of the original table name or temp table name.");
                }

                ColumnMetadata[] array = GetColumns(source.GetSchemaName(), source.GetTableName(), source.GetColumnName());
                if (array == null || array.Length < 1)
                {
                    throw new global::System.Exception("Lack of the column information.");
                }

                // The "GLOBAL TEMPORARY" and "PRESERVE" arguments go to the shared create helper
                // along with the source columns.
                _ = SqlStatements.CreateTableWithColumns(this, tempTable, array, "GLOBAL TEMPORARY", "PRESERVE", options);
            }
            catch (global::System.Exception ex)
            {
                global::System.Exception ex3 = ex;
                string providerName = GetProviderName();
                string text3 = "Failed to create the temp table '{0}'. Error message: [{1}].";
                object[] array2 = new object[2]
                {
                    (tempTable == null) ? "" : tempTable.GetQualifiedName(),
                    null
                };
                string text4 = StringUtil.vb(ex3);
                array2[1] = text4;
                throw ErrorMessages.CreateException(providerName, text3, array2);
            }

            return tempTable;
        }

        /// <summary>
        /// Validates the names, reads the source columns, then hands off to MergeFromTemp. Each
        /// failure is rethrown through ErrorMessages.CreateException with the same message
        /// template.
        /// </summary>
        public override void ExecuteMerge(QueryField source, QueryField target, AlterOptions options)
        {
            // Without usable names the message reports "UNKNOWN" for both tables.
            if (source == null || StringUtil.yv(source.GetColumnName()) || target == null || StringUtil.yv(target.GetColumnName()))
            {
                string text = GetProviderName();
                string text2 = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                object[] array = new object[3]
                {
                    "UNKNOWN",
                    null,
                    null
                };
                array[1] = "UNKNOWN";
                array[2] = "Both the source table name and the temp table name are required.";
                throw ErrorMessages.CreateException(text, text2, array);
            }

            ColumnMetadata[] array2 = null;
            global::System.Exception ex = null;
            // Target name parts are case-changed the same way CreateTempTableFrom does.
            QueryField targetTable = new QueryField(ChangeIdentifierCase(target.GetSchemaName()), ChangeIdentifierCase(target.GetTableName()), ChangeIdentifierCase(target.GetColumnName()));
            try
            {
                array2 = GetColumns(source.GetSchemaName(), source.GetTableName(), source.GetColumnName());
            }
            catch (global::System.Exception ex2)
            {
                ex = ex2;
            }
            finally
            {
                // The check runs in finally, so a lookup exception and an empty result both end in
                // one wrapped error. The captured exception's text is used when there is one.
                if (array2 == null || array2.Length == 0)
                {
                    string text3 = "Failed to retrieve the source table schema";
                    string providerName = GetProviderName();
                    string text2 = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                    object[] array = new object[3]
                    {
                        source.GetQualifiedName(),
                        GetTableQualifiedName(targetTable),
                        null
                    };
                    array[2] = ((ex == null) ? text3 : StringUtil.vb(ex));
                    throw ErrorMessages.CreateException(providerName, text2, array);
                }
            }

            try
            {
                // Any merge failure is wrapped with the qualified source and target names.
                MergeFromTemp(this, source, array2, targetTable, options);
            }
            catch (global::System.Exception ex4)
            {
                global::System.Exception ex5 = ex4;
                string text4 = GetProviderName();
                string text2 = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                object[] array = new object[3]
                {
                    source.GetQualifiedName(),
                    GetTableQualifiedName(targetTable),
                    StringUtil.vb(ex5)
                };
                throw ErrorMessages.CreateException(text4, text2, array);
            }
        }

        /// <summary>
        /// Uses the inner access object's formatting when there is one. Otherwise it runs the
        /// optional queryFormatter over the query and prints it with a SqliteDialect2 printer.
        /// </summary>
        public override string GetQueryString(IQueryNode node)
        {
            RealDbConnectionBase inner = GetInnerAccess();
            string result;
            if (inner != null)
            {
                result = inner.GetQueryString(node);
            }
            else
            {
                SqlText query = new SqlText(node);
                if (queryFormatter != null)
                {
                    queryFormatter.ProcessQuery(query);
                }

                SqliteDialect2 dialect = new SqliteDialect2();
                FormulaPrinter printer = FormulaPrinter.M(dialect);
                result = printer.MW(query.B());
            }

            return result;
        }

        /// <summary>
        /// True only when yv rejects the text and StringUtil.Ql matches it against the fixed
        /// provider literal.
        /// </summary>
        public static bool GetDirectionCode(string text)
        {
            bool result = !StringUtil.yv(text) && StringUtil.Ql(text, "System.Data.CData.Teradata");
            return result;
        }

        /// <summary>
        /// All three arguments are ignored; the adapter always comes from the same provider name.
        /// </summary>
        protected internal override DataProviderBase CreateDriver(string text, string text2, SynchronizedTable<string, string> settings)
        {
            DataProviderBase result = DataProviderBase.GetAdapterForProvider("System.Data.CData.Teradata");
            return result;
        }

        /// <summary>
        /// The bulk operation returned here is the ColumnTypeChanger defined above, built with the
        /// sink from connectionInfo.HQ().
        /// </summary>
        protected internal override BulkOperationBase2 CreateLogger()
        {
            ColumnTypeChanger obj = new ColumnTypeChanger(this, connectionInfo.HQ());
            BulkOperationBase2 result = obj;
            return result;
        }

        /// <summary>
        /// Builds the list of column type entries in a fixed order; VARCHAR appears twice with
        /// different Length, Scale and Tags values. Only DECIMAL uses a format pattern in
        /// DefaultValue and has IsVisible false.
        /// </summary>
        protected internal override CellBatch CreateDataTypeTable()
        {
            CellBatch batch = new CellBatch();

            ConnectionOptions options = new ConnectionOptions();
            options.Name = "VARCHAR";
            options.Length = 16;
            options.Scale = 2000;
            options.DefaultValue = "VARCHAR";
            options.Caption = "length";
            options.Description = "VARCHAR";
            options.IsEnabled = false;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            options.Tags = new string[1]
            {
                "uuid"
            };
            _ = batch.Add(options);
            // A new options object is made before each entry, so no two entries in the batch share
            // one object.
            options = new ConnectionOptions();
            options.Name = "BYTEINT";
            options.Length = 3;
            options.Scale = 1;
            options.DefaultValue = "BYTEINT";
            options.Caption = null;
            options.Description = "BYTEINT";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "VARBYTE";
            options.Length = 1;
            options.Scale = 64000;
            options.DefaultValue = "VARBYTE";
            options.Caption = "length";
            options.Description = "VARBYTE";
            options.IsEnabled = false;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "BIGINT";
            options.Length = 12;
            options.Scale = 19;
            options.DefaultValue = "BIGINT";
            options.Caption = null;
            options.Description = "BIGINT";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "INTEGER";
            options.Length = 11;
            options.Scale = 0;
            options.DefaultValue = "INTEGER";
            options.Caption = null;
            options.Description = "INTEGER";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "SMALLINT";
            options.Length = 10;
            options.Scale = 5;
            options.DefaultValue = "SMALLINT";
            options.Caption = null;
            options.Description = "SMALLINT";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "FLOAT";
            options.Length = 15;
            options.Scale = 24;
            options.DefaultValue = "FLOAT";
            options.Caption = null;
            options.Description = "FLOAT";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            options.Tags = new string[3]
            {
                "float",
                "double",
                "real"
            };
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "DECIMAL";
            options.Length = 7;
            options.Scale = 38;
            // The {0} and {1} placeholders take the two values named in Caption, precision and
            // scale.
            options.DefaultValue = "DECIMAL({0},{1})";
            options.Caption = "precision, scale";
            options.Description = "DECIMAL";
            options.IsEnabled = true;
            options.IsVisible = false;
            options.Format = "38";
            options.Category = "0";
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "DATE";
            options.Length = 5;
            options.Scale = 3;
            options.DefaultValue = "DATE";
            options.Caption = null;
            options.Description = "DATE";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "TIME";
            options.Length = 17;
            options.Scale = 5;
            options.DefaultValue = "TIME";
            options.Caption = null;
            options.Description = "TIME";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "TIMESTAMP";
            options.Length = 6;
            options.Scale = 8;
            options.DefaultValue = "TIMESTAMP";
            options.Caption = null;
            options.Description = "TIMESTAMP";
            options.IsEnabled = true;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            options = new ConnectionOptions();
            options.Name = "VARCHAR";
            options.Length = 9;
            options.Scale = 16;
            options.DefaultValue = "VARCHAR";
            options.Caption = "length";
            options.Description = "VARCHAR";
            options.IsEnabled = false;
            options.IsVisible = true;
            options.Format = null;
            options.Category = null;
            _ = batch.Add(options);
            CellBatch result = batch;

            return result;
        }

        /// <summary>
        /// Builds and runs one MERGE from the temp table (alias S) into the target (alias D). Key
        /// columns form the ON condition; if there are none, all non-key columns are matched
        /// instead. Non-key columns are updated on a match, and every column is inserted when there
        /// is no match.
        /// </summary>
        private void MergeFromTemp(RealDbConnectionBase connection, QueryField sourceTable, ColumnMetadata[] array, QueryField targetTable, AlterOptions options)
        {
            string text = connection.GetTableQualifiedName(sourceTable);
            // Both sides use the same quoted column name, so source and target columns are paired
            // by name.
            string text2 = "S";
            string text3 = connection.GetTableQualifiedName(targetTable);
            string text4 = "D";
            TextBuilder keyCondition = new TextBuilder();
            TextBuilder matchCondition = new TextBuilder();
            TextBuilder updateSet = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();
            ColumnMetadata[] array2 = array;
            foreach (ColumnMetadata column in array2)
            {
                string text5 = connection.QuoteIdentifier(column.GetDisplayName());
                string text6 = text5;
                // Whether a column is a key is decided by SqlStatements.IsKeyColumn with the merge
                // options.
                if (SqlStatements.IsKeyColumn(column, options))
                {
                    if (keyCondition.k() > 0)
                    {
                        _ = keyCondition.NV(" AND ");
                    }

                    _ = keyCondition.NV(text4).NV(".").NV(text6);
                    _ = keyCondition.NV("=");
                    _ = keyCondition.NV(text2).NV(".").NV(text5);
                }
                else
                {
                    // Non-key columns feed both the fallback ON condition and the UPDATE SET list.
                    if (matchCondition.k() > 0)
                    {
                        _ = matchCondition.NV(" AND ");
                    }

                    _ = matchCondition.NV(text4).NV(".").NV(text6);
                    _ = matchCondition.NV("=");
                    _ = matchCondition.NV(text2).NV(".").NV(text5);

                    if (updateSet.k() > 0)
                    {
                        _ = updateSet.NV(", ");
                    }

                    _ = updateSet.NV(text6);
                    _ = updateSet.NV("=");
                    _ = updateSet.NV(text2).NV(".").NV(text5);
                }

                // Every column, key or not, goes into the INSERT column and value lists, in
                // metadata order.
                if (insertColumns.k() > 0)
                {
                    _ = insertColumns.NV(", ");
                }

                _ = insertColumns.NV(text6);
                if (insertValues.k() > 0)
                {
                    _ = insertValues.NV(", ");
                }

                _ = insertValues.NV(text2).NV(".").NV(text5);
            }

            // When parserOptions.J is set and options.H exists, the key condition is rebuilt from
            // H's searchable columns, replacing the metadata-derived keys. If none are searchable
            // it is left empty, and the ON clause falls back to the non-key match.
            if (connection.parserOptions.J && options.H != null)
            {
                keyCondition = new TextBuilder();
                ColumnCollection2 H = options.H;
                int num = H.B();
                for (int j = 0; j < num; j++)
                {
                    string text5 = connection.QuoteIdentifier(H.GetColumnName(j));
                    string text6 = text5;
                    if (H.IsSearchable(j))
                    {
                        if (keyCondition.k() > 0)
                        {
                            _ = keyCondition.NV(" AND ");
                        }

                        _ = keyCondition.NV(text4).NV(".").NV(text6);
                        _ = keyCondition.NV("=");
                        _ = keyCondition.NV(text2).NV(".").NV(text5);
                    }
                }
            }

            // For key id and column name this gives MERGE INTO target AS D USING  source AS S ON
            // (D.id=S.id) WHEN MATCHED THEN UPDATE SET name=S.name WHEN NOT MATCHED THEN INSERT
            // (id, name) VALUES (S.id, S.name); with names as QuoteIdentifier returns them. With
            // no non-key columns, the WHEN MATCHED part is left out.
            TextBuilder statement = new TextBuilder();
            _ = statement.NV("MERGE INTO ").NV(text3).NV(" AS ").NV(text4).NV(" USING ")
                .NV(" ")
                .NV(text)
                .NV(" AS ")
                .NV(text2)
                .NV(" ON (")
                .NV((keyCondition.k() > 0) ? keyCondition : matchCondition)
                .NV(")")
                .NV((updateSet.k() > 0) ? " WHEN MATCHED THEN" : "")
                .NV((updateSet.k() > 0) ? " UPDATE SET " : "")
                .NV(updateSet)
                .NV(" WHEN NOT MATCHED THEN")
                .NV(" INSERT (")
                .NV(insertColumns)
                .NV(")")
                .NV(" VALUES (")
                .NV(insertValues)
                .NV(");");

            // Errors from running the statement reach ExecuteMerge, which wraps them; HH and KU
            // are still attempted in finally.
            SessionContext context = new SessionContext(SqlText.g(statement.ToString()), 1);
            ConnectionHandle handle = null;
            DbConnection2 reader = null;
            try
            {
                handle = connection.CreateQueryExecutor(context);
                reader = connection.ExecuteQuery(handle, new DataValueCollection(), 0);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.HH();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }

                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (global::System.Exception)
                    {
                    }
                }
            }
        }
    }
}
