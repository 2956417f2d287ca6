namespace QueryEngine
{
    using System;

    internal sealed class DataExportJob : QueryCommand
    {
        /// <summary>
        /// Table clause read from the reader in PrepareExecution; it is the table named by both the
        /// generated CREATE and INSERT statements.
        /// </summary>
        private IQueryClause targetTable;

        /// <summary>
        /// Name read from the reader; when it is empty, PrepareExecution falls back on names taken
        /// from the table clause.
        /// </summary>
        private string targetName;

        /// <summary>
        /// Text before '://' in the chosen name; it stays null when the name has no separator, and
        /// BuildResult then returns the plain query result.
        /// </summary>
        private string scheme;

        /// <summary>
        /// Text after '://', handed to OpenTarget as the target's connection settings.
        /// </summary>
        private string connectionString;

        protected internal override void PrepareExecution()
        {
            // The reader is taken before any reassignment below, so targetTable, targetName and
            // the reader.a() used in the rebuild all come from the value as it stood on entry.
            IRowReader reader = this.f.G();
            targetTable = reader.C();
            targetName = reader.U();
            string name = targetName;
            IQueryClause table = targetTable;
            // The empty checks run in turn over the target name, then t(), L() and a() of the
            // table clause, and the first non-empty one is kept.
            if (StringHelper.Ev(name))
            {
                name = table.t();
            }

            if (StringHelper.Ev(name))
            {
                name = table.L();
            }

            if (StringHelper.Ev(name))
            {
                name = table.a();
            }

            string[] parts = SplitUrl(name);
            if (parts != null && parts.Length == 2)
            {
                scheme = parts[0];
                connectionString = parts[1];
            }

            // When there is a scheme, the statement is rebuilt for the cache provider instead. No
            // setting means the "Sqlite" dialect, a connection helper is passed through, and any
            // other value is cast to a dialect name string.
            if (!StringHelper.Ev(scheme))
            {
                object provider = R.G(SettingKey.CacheProvider);
                if (null == provider)
                {
                    this.f = ColumnCheck.n(ErrorFormatter2.o(@"Sqlite").Qv(reader.a()));
                }
                else if (provider is IConnectionHelper)
                {
                    this.f = ColumnCheck.M(ErrorFormatter2.i((IConnectionHelper)provider).Qv(reader.a()), (IConnectionHelper)provider);
                }
                else
                {
                    this.f = ColumnCheck.n(ErrorFormatter2.o((string)provider).Qv(reader.a()));
                }
            }

            // Called after the rebuild above, so the base preparation sees the rebuilt value
            // rather than the one read at entry.
            base.PrepareExecution();
        }

        protected internal override void CheckFeatures()
        {
            base.CheckFeatures();
            // Applies only when cns is set; a provider without the SelectInto capability is
            // rejected here, before any execution.
            if (cns && !R.HasCapability(ProviderCapabilityFlags.SelectInto))
            {
                throw ErrorFactory.q(
                    @"SelectIntoStatement", @"The provider does not allow the ""{0}"" operation.",
                    new object[]
                    {
                        @"SELECT INTO"
                    });
            }
        }

        protected internal override IResultSet BuildResult()
        {
            // The base result is produced first in both branches; in export mode it becomes the
            // row source and is closed in the finally block whether the export succeeds or throws.
            IResultSet source = base.BuildResult();
            IResultSet result;
            if (StringHelper.Ev(scheme))
            {
                result = source;
            }
            else
            {
                try
                {
                    // OpenTarget throws for any scheme other than csv, so an unsupported target
                    // fails before any table is created.
                    ITransaction transaction = OpenTarget(scheme, connectionString);
                    transaction.Rollback();
                    // The created table, the insert statement and the parameter list are all built
                    // from this one array, so they share the source's column order.
                    ColumnDefinition[] columns = source.GetColumns();
                    ColumnCheck createStatement = ColumnCheck.n(BuildCreateTableSql(targetTable, columns));
                    IResultSet createResult = transaction.CreateCommandWith(new DbCommandRequest(createStatement, 1, null, null), null, 0);
                    createResult.Close();
                    ColumnCheck insertStatement = ColumnCheck.n(BuildInsertSql(targetTable, columns));
                    DbCommandRequest insertRequest = new DbCommandRequest(insertStatement, 1, null, null);
                    transaction.CreateCommand(insertRequest);
                    ParameterList parameters = CreateParameters(columns);
                    int affected = 0;
                    // Each pass copies the current source row into the parameters by position, so
                    // parameter i receives source column i; the single insertRequest is reused for
                    // every row.
                    while (source.IsClosed())
                    {
                        int index = 0;
                        while (index < parameters.H())
                        {
                            parameters.r(index).C(source.GetValueAt(index));
                            index++;
                        }

                        IResultSet insertResult = transaction.CreateCommandWith(insertRequest, parameters, 0);
                        // affected sums GetFieldCount of every insert result and becomes the count
                        // in the returned CountCursor; with no source rows it stays 0.
                        affected += insertResult.GetFieldCount();
                        insertResult.Close();
                    }

                    // Reached only after every row has been sent; an exception skips this step and
                    // goes straight to closing the source.
                    transaction.Savepoint();
                    result = new CountCursor(affected);
                }
                finally
                {
                    source.Close();
                }
            }

            return result;
        }

        private static string BuildCreateTableSql(IQueryClause table, ColumnDefinition[] columns)
        {
            // Builds the CREATE statement through ErrorFormatter2: the table first, then one
            // column definition per source column in source order.
            ErrorFormatter2 builder = ErrorFormatter2.B();
            builder.G(new ConnectionOption(null));
            builder.r(table);
            IReferenceList<global::ColumnDefinition> definitions = new IReferenceList<global::ColumnDefinition>();
            int index = 0;
            while (index < columns.Length)
            {
                ColumnDefinition column = columns[index];
                // global:: selects the ColumnDefinition type in the global namespace, separate
                // from the QueryEngine type held in the columns array; its fields are copied from
                // the source column's accessors.
                global::ColumnDefinition definition = new global::ColumnDefinition();
                definition.N = column.Pc();
                definition.r = System.Convert.ToString(column.y());
                definition.U = System.Convert.ToString(column.W());
                // Type codes go through GetSqlTypeName, so a code it does not list still yields
                // VARCHAR instead of failing.
                definition.H = GetSqlTypeName(column.G());
                definition.h = column.ce();
                definitions.Add(definition);
                index++;
            }

            builder.j(definitions);
            string sql = builder.x();
            return sql;
        }

        /// <summary>
        /// Maps a column type code to a SQL type name; for example 12 gives BIGINT, and any
        /// unlisted code, such as 0, falls back to VARCHAR just as 16 does.
        /// </summary>
        private static string GetSqlTypeName(int dataType)
        {
            string typeName;
            switch (dataType)
            {
            case 16:
                {
                    typeName = @"VARCHAR";
                    break;
                }

            case 11:
                {
                    typeName = @"INT";
                    break;
                }

            case 12:
                {
                    typeName = @"BIGINT";
                    break;
                }

            case 10:
                {
                    typeName = @"SMALLINT";
                    break;
                }

            case 3:
                {
                    typeName = @"BIT";
                    break;
                }

            case 15:
                {
                    typeName = @"FLOAT";
                    break;
                }

            case 8:
                {
                    typeName = @"DOUBLE";
                    break;
                }

            case 7:
                {
                    typeName = @"DECIMAL";
                    break;
                }

            case 6:
                {
                    typeName = @"TIMESTAMP";
                    break;
                }

            case 5:
                {
                    typeName = @"DATE";
                    break;
                }

            case 17:
                {
                    typeName = @"TIME";
                    break;
                }

            case 1:
                {
                    typeName = @"BINARY";
                    break;
                }

            default:
                {
                    typeName = @"VARCHAR";
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// Builds a parameterized insert with one '?' marker per column in column order; for
        /// columns Id and Name it carries two markers, filled by parameters 0 and 1 from
        /// CreateParameters.
        /// </summary>
        private static string BuildInsertSql(IQueryClause table, ColumnDefinition[] columns)
        {
            ErrorFormatter2 builder = ErrorFormatter2.B();
            builder.d(new IBulkInsert(null));
            builder.r(table);
            IReferenceList<INode> nodes = new IReferenceList<INode>();
            int index = 0;
            while (index < columns.Length)
            {
                ColumnDefinition column = columns[index];
                nodes.Add(new ColumnExpr(column.Pc(), new ParameterMarker(@"?")));
                index++;
            }

            builder.B(nodes);
            builder.U(nodes);
            string sql = builder.x();
            return sql;
        }

        /// <summary>
        /// Creates one parameter per column, named and typed from that column, with a null value
        /// that BuildResult overwrites for each source row.
        /// </summary>
        private static ParameterList CreateParameters(ColumnDefinition[] columns)
        {
            ParameterList parameters = new ParameterList();
            int index = 0;
            while (index < columns.Length)
            {
                ColumnDefinition column = columns[index];
                parameters.Add(new QueryParameter2(column.Pc(), column.G(), null));
                index++;
            }

            return parameters;
        }

        /// <summary>
        /// The connection gets the full connection text as its '_connection' default, and each
        /// token CapabilityParser reads from that same text is then added as a further default.
        /// </summary>
        private static ITransaction OpenTarget(string targetScheme, string targetConnection)
        {
            ConnectionBase connection = new NativeConnection(@"Data Export Provider");
            connection.SetDefault(@"_connection", targetConnection);
            CapabilityParser parser = new CapabilityParser(targetConnection);
            // Parsing stops at the first null token or the first exception, so defaults read
            // before a malformed part are kept and everything after it is ignored.
            while (true)
            {
                try
                {
                    CapabilityToken token = parser.t();
                    if (token == null)
                    {
                        break;
                    }

                    connection.SetDefault(token.f, token.d);
                }
                catch (Exception)
                {
                    break;
                }
            }

            ITransaction transaction;
            // Only the csv scheme yields an executor; any other scheme raises a
            // ConnectionException whose message includes that scheme.
            if (TextUtil.e(targetScheme, @"csv"))
            {
                transaction = new SqlExecutor(connection, null);
            }
            else
            {
                throw new ConnectionException(@"", ErrorFactory.y(@"Invalid database URL: '{0}'", new object[]
                {
                    targetScheme
                }));
            }

            return transaction;
        }

        /// <summary>
        /// Splits at the first '://', searching a lowercased copy but taking both pieces from url
        /// itself; a null url or one without the separator gives null, and a leading separator
        /// gives an empty first piece.
        /// </summary>
        private static string[] SplitUrl(string url)
        {
            if (url != null)
            {
                string lower = url.ToLower();
                int index = lower.IndexOf(@"://");
                if (index > -1)
                {
                    string[] parts = new string[2];
                    parts[0] = TextUtil.t(url, 0, index);
                    parts[1] = TextUtil.t(url, index + 3, url.Length);
                    return parts;
                }
            }

            return null;
        }
    }
}
