/*
 * Reads, inserts, creates, checks and drops tables for a connection by building SQL text and
 * running it through one of two execution stores. Every public operation first passes the given
 * name to ResolveTarget, which chooses the schema provider store, or a QueryFactory over the
 * schema cache connection when the name carries a '#' suffix that matches CACHE. The chosen store
 * then decides how identifiers are quoted and which column type names are used. Each statement
 * runs through the store's CreateWriter, and the returned row set is Reset after use.
 * CreateResultsTable builds the LastResultInfo table on top of CreateTable.
 */
using System;

namespace QueryEngine
{
    internal class BulkRowsTable
    {
        /// <summary>
        /// Store for every name that is not routed to the cache; it is taken from the schema
        /// cache's schema provider.
        /// </summary>
        private IExecutionContext sourceContext;
        /// <summary>
        /// Store for names whose '#' suffix matches CACHE. It is always a QueryFactory, so
        /// QuoteName and GetColumnType take their QueryFactory branch for it.
        /// </summary>
        private IExecutionContext cacheContext;
        private ConnectionBase connection;
        /// <summary>
        /// Result of ResolveTarget: the store to run against, the name exactly as the caller gave
        /// it, and the table name that goes into the SQL.
        /// </summary>
        private sealed class TableTarget
        {
            public readonly IExecutionContext Store;
            public readonly string FullName;
            public readonly string TableName;
            public TableTarget(IExecutionContext store, string fullName, string tableName)
            {
                Store = store;
                FullName = fullName;
                TableName = tableName;
            }
        }
        /// <summary>
        /// Both stores are built here from the owner's schema cache and kept for the object's
        /// lifetime; no public method creates or changes them.
        /// </summary>
        public BulkRowsTable(ConnectionBase owner)
        {
            connection = owner;
            CacheManager cache = owner.GetSchemaCache();
            sourceContext = cache.GetSchemaProvider();
            cacheContext = new QueryFactory(owner, cache.Connection);
        }

        /// <summary>
        /// Runs SELECT * against the resolved table and turns each row into a parameter record
        /// keyed by column name. Values are read with GetValueAt(index, 16) and cast to string. The
        /// finally block resets the row set whether reading succeeds or throws.
        /// </summary>
        public IRequestParameters[] SelectAll(string name)
        {
            connection.WriteTrace("Query data from BulkRows table:" + name, 3);
            TableTarget target = ResolveTarget(name);
            SqlBuilder sql = new SqlBuilder();
            sql.eW("SELECT * FROM ").eW(QuoteName(target, target.TableName));
            ExpressionContext context = new ExpressionContext(CacheQuery.h(sql.ToString()), 1);
            // No parameters are passed, because the statement holds nothing but the quoted table
            // name.
            IRowSet rows = target.Store.CreateWriter(context, null, 0);
                ResultList<IRequestParameters> records;
            ColumnInfo[] columns;
            IRequestParameters record;
            int index;
            ColumnInfo column;
            string columnName, value;
            IRequestParameters[] result;
            try
            {
                records = new ResultList<IRequestParameters>();
                columns = rows.GetColumns();

                while (rows.IsAtEnd())
                {

                     record = SysRecordFactory.CreateRecord();

                    // Column metadata is read once before the loop, so every record gets one
                    // parameter per column, in the same column order.
                    for (index = 0; index < columns.Length; index++)
                    {
                        column = columns[index];
                        columnName = column.x();
                        value = (string)rows.GetValueAt(index, 16);

                        record.SetParameter(columnName, value);
                    }
                        records.Add(record);
                }
                result = records.f();
            } finally { if (rows != null) rows.Reset(); }

            return result;
        }

        /// <summary>
        /// Inserts one row. The column list comes from the store's metadata for the table, not from
        /// values, so entries in values that match no column are never read. A column that values
        /// lacks is still listed, with whatever GetText returns for it.
        /// </summary>
        public void InsertRow(string name, IRequestParameters values)
        {
            connection.WriteTrace("Insert data to BulkRows table:" + name, 3);
            TableTarget target = ResolveTarget(name);
            ColumnInfo[] columns;
            try
            {
            // A failure while reading metadata is rethrown as a MetadataException carrying the
            // mapped message, so callers see one exception type for a failed lookup.
            columns = target.Store.GetRows(null, null, target.TableName);
            }
            catch (System.Exception ex)
            {throw new MetadataException("", ExceptionMapper.n(ex));
            }
            SqlBuilder names = null, placeholders = null;
            ResultList<QueryParameter> parameters = null;
            string columnName, parameterName;
            int type;
            object value;
            string sql;
            CacheQuery query;
            IRowSet result = null;
            // A table that reports no columns cannot give a valid INSERT, so it is rejected before
            // any SQL is built.
            if (columns == null || !(columns.Length > 0))
            {
                throw ErrorFactory.w("", "Unable to retrieve columns for table [{0}].");
            }

                names = new SqlBuilder();
                placeholders = new SqlBuilder();
                parameters = new ResultList<QueryParameter>();
                foreach (ColumnInfo column in columns)
                {
                    // The separator goes into both lists at the same time, which keeps the nth
                    // column name aligned with the nth placeholder.
                    if (names.B() > 0)
                    {
                        names.eW(", ");
                        placeholders.eW(", ");
                    }
                    columnName = column.x();
                    names.eW(QuoteName(target, columnName));
                    // The placeholder name comes from parameters.h() before this column's
                    // parameter is added. The same name is used for the @ placeholder and the
                    // QueryParameter, so the two match when the statement runs.
                    parameterName = (parameters.h()).ToString();
                    placeholders.eW("@" + parameterName);
                    type = column.o();
                    // A column whose C() is "null" is converted with type 16. Like every type
                    // other than 3, that leaves the text as it is. The QueryParameter still
                    // carries the column's own o() type.
                    if ("null" == column.C())
                    {
                        type = 16;
                    }
                    value = ConvertValue(values.GetText(columnName), type, 0);
                    parameters.Add(new QueryParameter(parameterName, column.o(), value));
                }
                sql = "INSERT INTO " + QuoteName(target, target.TableName)
                     + " (" + names.ToString() + ") VALUES ("
                     + placeholders.ToString() + ")";
                query = CacheQuery.h(sql);
                try
                        {
                            // Runs before CreateWriter, on the same query and parameter list that
                            // CreateWriter then receives.
                            IntParser.M(query, parameters, ConnectorRegistry.Settings.n((SettingKey)29));
                    result = target.Store.CreateWriter(new ExpressionContext(query, 1), parameters, 0);
                    result.Reset();
                } catch (System.Exception ex)
                {
                    // The error is written to the trace before it is rethrown, so it is logged
                    // even if the caller catches it.
                    connection.WriteTrace(ExceptionMapper.n(ex), 3);
                    throw ex;
                }
            }
        /// <summary>
        /// Builds a CREATE TABLE IF NOT EXISTS statement with one entry per column: the quoted
        /// name, a space, and the type from GetColumnType. Under IF NOT EXISTS, a table that
        /// already exists is left as it is. columns must not be null, because foreach walks it.
        /// </summary>
        public void CreateTable(string name, ColumnInfo[] columns)
        {
            connection.WriteTrace("Create BulkRows table:" + name, 3);
            TableTarget target = ResolveTarget(name);
            SqlBuilder sql = new SqlBuilder();
            sql.eW("CREATE TABLE IF NOT EXISTS");
            sql.eW(QuoteName(target, target.TableName)).eW(" ");
            sql.eW("(");
            // count puts a comma before every column after the first. An empty columns array gives
            // the text "()".
            int count = 0;
            foreach (ColumnInfo column in columns)
            {
                if (count > 0)
                {
                    sql.eW(", ");
                }
                sql.eW(QuoteName(target, column.x())).eW(" ");
                sql.eW(GetColumnType(target, column.o(), column.D(), column.f(), column.E()));
                count++;
            }
            sql.eW(")");
            CacheQuery query = CacheQuery.h(sql.ToString());
            try
                {
                IRowSet result = target.Store.CreateWriter(new ExpressionContext(query, 1), null, 0);
                result.Reset();
                } catch (System.Exception ex)
                {
                    connection.WriteTrace(ExceptionMapper.n(ex), 3);
                    throw ex;
                }
            }
            /// <summary>
            /// Creates the results table with only its four standard columns.
            /// </summary>
            public void CreateResultsTable()
        {
            connection.WriteTrace("Create BulkRows Results table.", 3);
            CreateResultsTableWithColumns(new ColumnInfo[0]);
        }

        /// <summary>
        /// Always creates LastResultInfo with Success, ErrorStatusCode, ErrorMessage and
        /// ErrorDescription at positions 0 to 3, followed by any extra columns in the given order.
        /// A null extraColumns gives just those four. The name has no '#', so the table always goes
        /// to the source store.
        /// </summary>
        public void CreateResultsTableWithColumns(ColumnInfo[] extraColumns)
        {
            ResultList<ColumnInfo> columns = new ResultList<ColumnInfo>();
            // Type code 3 is paired here with Boolean. ConvertValue turns values of that same code
            // into bool.
            columns.Add(new ColumnInfo(0, null, null, "LastResultInfo", "LastResultInfo", "Success", 3, 1, 1, 0, "Boolean", false, false, false, true, false, false, false, null, null, null));
            columns.Add(new ColumnInfo(1, null, null, "LastResultInfo", "LastResultInfo", "ErrorStatusCode", 11, 10, 10, 0, "INTEGER", false, false, false, true, false, false, false, null, null, null));
            columns.Add(new ColumnInfo(2, null, null, "LastResultInfo", "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
            columns.Add(new ColumnInfo(3, null, null, "LastResultInfo", "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
            ColumnInfo[] allColumns;

            if (extraColumns != null)
            {
                foreach (ColumnInfo column in extraColumns)
                {
                    columns.Add(column);
                }
            }
            allColumns = columns.M(typeof(ColumnInfo)) as ColumnInfo[];
            CreateTable("LastResultInfo", allColumns);
        }

        /// <summary>
        /// True only when the store returns at least one column for the table. Any exception from
        /// the metadata lookup gives false instead of propagating.
        /// </summary>
        public bool TableExists(string name)
        {
            TableTarget target = ResolveTarget(name);
            ColumnInfo[] columns;
            try
            {
                 columns = target.Store.GetRows(null, null, target.TableName);
            } catch (System.Exception)
            {
                return false;
            }
            if (columns != null && columns.Length > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The statement has no IF EXISTS clause. Any error the store raises is traced and then
        /// rethrown.
        /// </summary>
        public void DropTable(string name)
        {
            connection.WriteTrace("Drop BulkRows table:" + name, 3);
            TableTarget target = ResolveTarget(name);
            string sql = "DROP TABLE " + QuoteName(target, target.TableName);
            try
            {
                IRowSet result = target.Store.CreateWriter(new ExpressionContext(CacheQuery.h(sql), 1), null, 0);
                result.Reset();
            } catch (System.Exception ex)
                {
                    connection.WriteTrace(ExceptionMapper.n(ex), 3);
                    throw ex;
                }
            }

        public void Close()
        {
        }

        /// <summary>
        /// Only the last '#' splits the name. For a#b#CACHE, separator is 3 and the suffix is read
        /// from position 4. The store switches to cacheContext only when MetadataHelper.HH accepts
        /// the suffix against CACHE; any other suffix keeps the source store. A name without '#' is
        /// used whole as the table name.
        /// </summary>
        private TableTarget ResolveTarget(string name)
        {
            int separator = name.LastIndexOf("#");
            IExecutionContext store = sourceContext;
            string tableName, suffix;
            if (separator > -1)
            {
                tableName = StringUtil2.q(name, 0, separator);
                suffix = StringUtil2.s(name, separator + 1);
                if (MetadataHelper.HH(suffix, "CACHE"))
                {
                    store = cacheContext;
                }
            } else
                {
                    tableName = name;
                }
            // FullName keeps the caller's text unchanged, suffix included. Only TableName is
            // quoted into SQL.
            TableTarget target = new TableTarget(store, name, tableName);
            return target;
            }

        /// <summary>
        /// A QueryFactory store quotes names itself. Any other store gets brackets with every ]
        /// doubled, so a]b becomes [a]]b]. A null name gives [], because concatenating null adds
        /// nothing.
        /// </summary>
        private static string QuoteName(TableTarget target, string name)
        {
            string quoted;
            if (target.Store is QueryFactory)
            {
                quoted = ((QueryFactory)target.Store).QuoteIdentifier(name);
            } else
                {
                    quoted = "[" + (name == null ? name : name.Replace("]", "]]")) + "]";
                }
            return quoted;
            }

            /// <summary>
            /// Only a QueryFactory store maps type, size, precision and scale to a type name. Every
            /// other store gets TEXT for every column, whatever its size.
            /// </summary>
            private static string GetColumnType(TableTarget target, int type, int size, int precision, int scale)
        {
            string typeName;
            if (target.Store is QueryFactory)
            {
                typeName = ((QueryFactory)target.Store).GetTypeName(type, size, precision, scale);
            } else
            {
                typeName = "TEXT";
            }
            return typeName;
        }
        /// <summary>
        /// Only type 3 is converted, to a bool. Text equal to 1, or text passing the StringUtil2.n
        /// check against y, yes, true or T, gives true; anything else gives false. Every other type
        /// returns the text unchanged. For type 3 the text must be non-null, because text.Equals is
        /// called on it.
        /// </summary>
        private object ConvertValue(string text, int type, int options)
        {
            object value;
            if (type == 3)
            {
                if (text.Equals("1") || StringUtil2.n(text, "y") || StringUtil2.n(text, "yes") || StringUtil2.n(text, "true") || StringUtil2.n(text, "T"))
                {
                    value = true;
                } else
                {
                    value = false;
                }
            } else
            {
                value = text;
            }
            return value;
        }
    }
}
