/*
 * Builds and runs parameterized SQL requests over a connection. SnowflakeExecutorBase copies
 * connection settings into a shared input object, turns statement parameters into indexed
 * parametertype/parametervalue pairs, and formats date and binary values as text; parameter types
 * come from table schemas or from a numeric type code. Initialize must run before the instance
 * members that read the context, input, connection and query fields. SnowflakeQueryExecutor is the
 * entry point: nC initializes, then renders insert, update or procedure-call SQL into input and
 * hands input and itself to the context. SequenceIds keeps a per-connection counter under a lock.
 */
using System;
namespace owo230N {
    internal class SnowflakeExecutorBase {
        /// <summary>
        /// Shared time constants used by FormatDateValue to turn a date value into a count of
        /// nanoseconds; all are set once in the static constructor.
        /// </summary>
        protected internal static readonly long MillisecondsPerDay;
        protected internal static readonly long TicksPerMillisecond;
        protected internal static readonly long NanosecondsPerMillisecond;
        protected internal static readonly long NanosecondsPerSecond;
        protected internal static readonly long UnixEpochTicks;
        private static readonly string DefaultApplicationName;
        /// <summary>
        /// Cached lazily by FormatDateValue on the first local or no-zone timestamp; stays null
        /// until then.
        /// </summary>
        private static System.TimeZone localTimeZone;

        static SnowflakeExecutorBase() {
            MillisecondsPerDay = 86400000L;
            TicksPerMillisecond = 10000L;
            NanosecondsPerMillisecond = 1000000L;
            // Derived here rather than written out: 1,000,000 × 1,000 = 1,000,000,000 nanoseconds
            // per second.
            NanosecondsPerSecond = NanosecondsPerMillisecond * 1000L;
            UnixEpochTicks = 621355968000000000L;
            localTimeZone = null;
            DefaultApplicationName = "EvdeFen_Software";
        }

        /// <summary>
        /// Must be called first, because it fills the context, input and connection fields that
        /// every later step reads. Steps run in this order: bind the context and its input, copy
        /// the iterator and row-paging keys when the context has them, attach a logger only when a
        /// log file is configured, stamp a per-connection sequence id, copy the connection
        /// settings, and finally require a url.
        /// </summary>
        protected internal void Initialize(rlK executionContext) {
            context = executionContext;
            input = executionContext.gt();
            connection = (Af) executionContext.sw("connection");
            connectionId = connection.Mo();
            if (!OK.ip(context.sk("iterator@key"))) {
                input.qr("iterator@key", context.sk("iterator@key"));
            }

            if (!OK.ip(context.sk("rows@next"))) {
                input.qr("rows@next", context.sk("rows@next"));
            }

            query = (gAT) executionContext.sw("query");
            this.queryId = (string) executionContext.sw("queryId");
            logFile = connection.Ln("Logfile");
            if (!OK.ip(logFile)) {
                logger = connection.Lg();
            }

            // Each connection id has its own counter in SequenceIds, so two connections number
            // their requests independently.
            input.qr("sequenceid", SequenceIds.Next(connectionId).ToString());
            this.queryPassthrough = OK.At(connection.Ln(""), false);
            OK.Km(input, hXe.dlb, hXe.q);
            SetConnectionProperties();
            // This check runs only after SetConnectionProperties, so any step in that method that
            // puts a url into input satisfies it; otherwise the request fails before any SQL is
            // built.
            if (OK.ip(input.kL("url"))) {
                throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.", new string[] { "url" }));
            }
        }

        /// <summary>
        /// Looks for the column bound to the named parameter in two places. First it checks the
        /// statement's own column list, where a column's value expression is the parameter. If none
        /// matches, it searches the statement's condition tree. It returns null when neither search
        /// finds one.
        /// </summary>
        public static gfJ FindColumnForParameter(gYb statement, string parameterName) {
            gfg<gfJ> columns = statement.ME();
            for (int i = 0; i < columns.m(); i++) {
                gfJ column = columns.D(i);
                gmO parameter = column.IX() as gmO;
                if (parameter != null && OK.Ao(parameter.R(), parameterName)) {
                    return column;
                }
            }

            return FindColumnInCondition(parameterName, (gfN) statement.Mw());
        }

        /// <summary>
        /// Resolves the column's declared type from per-table schemas. An alias or short reference
        /// is first swapped for the statement's resolved column, and a column with no table of its
        /// own falls back to the statement's main table. The table name is lowercased before
        /// lookup, so the schema keys must be lowercase. A missing table throws.
        /// </summary>
        public static string GetColumnType(gfJ column, gYb statement, rVp<string, lV> schemas, string timestampTzMapping) {
            gfJ resolved = statement.S(column.S(), column.i());
            if (resolved != null) {
                column = resolved;
            }

            gAX table = column.IL();
            if (table == null) {
                table = statement.MF();
            }

            string tableName = table.B().ToLower();
            if (!schemas.ContainsKey(tableName)) {
                throw new IT("CoreException", OK.pW("The table '{0}' doesn't exist.", new string[] { tableName }));
            }

            lV schema = schemas.V(tableName);
            string type = schema.UC(column.c(), "internaltype");
            // A non-empty mapping replaces timestamp_tz only. With a mapping of timestamp_ntz, a
            // timestamp_tz column is reported as timestamp_ntz; every other type passes through
            // unchanged.
            if (OK.Ao(type, "timestamp_tz") && !OK.ip(timestampTzMapping)) {
                type = timestampTzMapping;
            }

            return type;
        }

        /// <summary>
        /// Same resolution as the schema-map overload, but the column is looked up in a flat column
        /// list through FindColumn, which also matches catalog and schema. The error names the
        /// table as written, not lowercased.
        /// </summary>
        public static string GetColumnType(gfJ column, gYb statement, gCg<reJ> columns, string timestampTzMapping) {
            gfJ resolved = statement.S(column.S(), column.i());
            if (resolved != null) {
                column = resolved;
            }

            gAX table = column.IL();
            if (table == null) {
                table = statement.MF();
            }

            reJ columnInfo = FindColumn(table.G(), table.O(), table.c(), column.c(), columns);
            if (columnInfo == null) {
                throw new IT("CoreException", OK.pW("The table '{0}' doesn't exist.", new string[] { table.B() }));
            }

            string type = columnInfo.rF("internaltype");
            if (OK.Ao(type, "timestamp_tz") && !OK.ip(timestampTzMapping)) {
                type = timestampTzMapping;
            }

            return type;
        }

        /// <summary>
        /// Wraps any metadata failure in a CoreException IT so callers see one exception type, with
        /// the original kept as the inner exception.
        /// </summary>
        protected internal Xd GetTableMetadata(string tableName) {
            XC metadata = connection.XM();
            try {
                return metadata.B(new gAX(tableName));
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        /// <summary>
        /// Publishes a one-row result to the connection metadata. The columns and the row are built
        /// in step, using the same running index, so that each value lines up with its header. An
        /// empty errorMessage yields Success=True plus the row count. Anything else yields
        /// Success=False plus the message. The header always has two columns.
        /// </summary>
        protected internal void PushAffectedRowsResult(int affectedRows, string errorMessage) {
            XC metadata = connection.XM();
            metadata.W(new gZS[] { new gZS("AffectedRows", "AffectedRows") });
            heX result = gVq.K();
            result.kq(true);
            hhN columns = new hhN();
            int index = 0;
            columns.l("Success", index++);
            hrp row = new hrp();
            if (OK.ip(errorMessage)) {
                columns.l("AffectedRows", index++);
                row.Add("True");
                // OK.Az may yield null, in which case an empty string keeps the row at two cells.
                row.Add(OK.Az(affectedRows) ?? "");
            } else {
                columns.l("ErrorMessage", index++);
                row.Add("False");
                row.Add(errorMessage);
            }

            result.kr(columns);
            result.kM(row);
            metadata.D(XC.bkb, result);
        }

        /// <summary>
        /// Turns one parameter value into the text sent with the request. A null value becomes the
        /// literal text null. Date-like types go through FormatDateValue, accepting either an IK
        /// value or a string that IK.K parses. Binary types accept a byte array or an rpS stream.
        /// Any other type uses the parameter's own text conversion. A date or binary type with an
        /// unsupported value throws.
        /// </summary>
        protected internal string FormatParameterValue(gmT parameter, string type) {
            object value = parameter.l();
            if (value == null) {
                return "null";
            }

            // Unlike IsDateTimeType, this list leaves out timestamp_tz and adds plain timestamp. A
            // timestamp_tz value therefore falls through to the generic conversion at the end,
            // while a plain timestamp reaches FormatDateValue.
            if (OK.Ao(type, "time") || OK.Ao(type, "date") || OK.Ao(type, "timestamp") || OK.Ao(type, "timestamp_ltz") ||
                OK.Ao(type, "timestamp_ntz")) {
                if (value is IK) {
                    return FormatDateValue((IK) value, type);
                }

                if (value is string) {
                    return FormatDateValue(IK.K((string) value), type);
                }

                throw new IT("CoreException", OK.pW("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), type }));
            }

            if (OK.Ao(type, "binary")) {
                if (value is byte[]) {
                    return OK.pp(OK.iY((byte[]) value, false), "ISO8859-1");
                }

                if (value is rpS) {
                    rpS stream = (rpS) value;
                    int count;
                    byte[] buffer = new byte[1024];
                    TV output = new TV();
                    // Drains the stream in 1,024-byte chunks until a read returns zero or less.
                    // For example, a 2,500-byte stream is read as 1,024 + 1,024 + 452 bytes.
                    while ((count = stream.e(buffer, 0, buffer.Length)) > 0) {
                        output.A(buffer, 0, count);
                    }

                    return OK.pp(OK.iY(output.u(), false), "ISO8859-1");
                }

                throw new IT("CoreException", OK.pW("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), type }));
            }

            return parameter.S("");
        }

        /// <summary>
        /// Writes type/value pairs for positional parameters, with types taken only from each
        /// value's type code. parameterIndex counts only entries whose value is a gmT, so skipped
        /// entries leave no gap. For example, three parameters whose second is not a gmT produce
        /// indices 0 and 1.
        /// </summary>
        protected internal void AddParameters(heX target, gfg<gmO> parameters) {
            try {
                int parameterIndex = 0;
                for (int i = 0; i < parameters.m(); i++) {
                    object value = parameters.D(i).IU();
                    if (value is gmT) {
                        gmT parameterValue = (gmT) value;
                        string type = this.GetParameterType(parameterValue.W());
                        string formatted = OK.iM(FormatParameterValue(parameterValue, type), false);
                        target.LC("parametertype", type, parameterIndex);
                        target.LC("parametervalue", formatted, parameterIndex);
                        parameterIndex++;
                    }
                }
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        /// <summary>
        /// Like the type-code overload, but first tries the declared column type. It finds the
        /// parameter's column in the current query statement and reads that column's type from the
        /// schemas. If no column is found, or the schema gives an empty type, it falls back to
        /// GetParameterType. A null parameter list adds nothing.
        /// </summary>
        protected internal void AddParameters(heX target, gfg<gmO> parameters, rVp<string, lV> schemas) {
            if (parameters == null) {
                return;
            }

            try {
                int parameterIndex = 0;
                for (int i = 0; i < parameters.m(); i++) {
                    gmO parameter = parameters.D(i);
                    object value = parameter.IU();
                    if (value is gmT) {
                        gmT parameterValue = (gmT) value;
                        gfJ column = FindColumnForParameter(query.Ij(), parameter.R());
                        string type;
                        if (column != null) {
                            type = GetColumnType(column, query.Ij(), schemas, input.kL("_persist_client_timestamp_mapping"));
                            if (OK.ip(type)) {
                                type = this.GetParameterType(parameterValue.W());
                            }
                        } else {
                            type = this.GetParameterType(parameterValue.W());
                        }

                        string formatted = OK.iM(FormatParameterValue(parameterValue, type), false);
                        target.LC("parametertype", type, parameterIndex);
                        target.LC("parametervalue", formatted, parameterIndex);
                        parameterIndex++;
                    }
                }
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        /// <summary>
        /// Same flow as the schema-map overload, with column types looked up in a flat column list
        /// instead.
        /// </summary>
        protected internal void AddParameters(heX target, gfg<gmO> parameters, gCg<reJ> columns) {
            if (parameters == null) {
                return;
            }

            try {
                int parameterIndex = 0;
                for (int i = 0; i < parameters.m(); i++) {
                    gmO parameter = parameters.D(i);
                    object value = parameter.IU();
                    if (value is gmT) {
                        gmT parameterValue = (gmT) value;
                        gfJ column = FindColumnForParameter(query.Ij(), parameter.R());
                        string type;
                        if (column != null) {
                            type = GetColumnType(column, query.Ij(), columns, input.kL("_persist_client_timestamp_mapping"));
                            if (OK.ip(type)) {
                                type = this.GetParameterType(parameterValue.W());
                            }
                        } else {
                            type = this.GetParameterType(parameterValue.W());
                        }

                        string formatted = OK.iM(FormatParameterValue(parameterValue, type), false);
                        target.LC("parametertype", type, parameterIndex);
                        target.LC("parametervalue", formatted, parameterIndex);
                        parameterIndex++;
                    }
                }
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        protected internal void SetAffectedRows(string columnName, hrp row, hhN columns) {
            int index = (int) columns.f(columnName);
            context.aj("@affectedrows", (string) row.l(index));
            context.gY();
        }

        protected internal void SetAffectedRows(string[] columnNames, hrp row, hhN columns) {
            int total = 0;
            for (int i = 0; i < columnNames.Length; i++) {
                if (columns.ContainsKey(columnNames[i])) {
                    int index = (int) columns.f(columnNames[i]);
                    total += OK.Ax(row.l(index).ToString(), 0);
                }
            }

            context.aj("@affectedrows", total.ToString());
            context.gY();
        }

        protected internal bool IsDateTimeType(string type) {
            return OK.Ao(type, "date") || OK.Ao(type, "timestamp_ntz") || OK.Ao(type, "timestamp_ltz") ||
                   OK.Ao(type, "timestamp_tz") || OK.Ao(type, "time");
        }

        /// <summary>
        /// Returns a date value as a count of nanoseconds in text. A timestamp is read as
        /// 100-nanosecond ticks since the epoch, which is why it is multiplied by 100. An unknown
        /// type throws.
        /// </summary>
        protected internal string FormatDateValue(IK value, string type) {
            if (OK.Ao(type, "time")) {
                long milliseconds = value.Xr();
                // Wraps a negative millisecond count into the day. For example, -1,000 ms becomes
                // (-1,000 + 86,400,000) % 86,400,000 = 86,399,000 ms. That is then scaled by
                // 1,000,000 to nanoseconds.
                long millisecondsOfDay = (milliseconds % MillisecondsPerDay + MillisecondsPerDay) % MillisecondsPerDay;
                return OK.iW(millisecondsOfDay * NanosecondsPerMillisecond);
            }

            if (OK.Ao(type, "date")) {
                // A date keeps only the raw value of oj().Xr(), with no tick or day arithmetic.
                return OK.iW(value.oj().Xr());
            }

            if (OK.Ao(type, "timestamp_ltz")) {
                if (localTimeZone == null) {
                    localTimeZone = System.TimeZone.CurrentTimeZone;
                }

                long ticks = value.oj().Q() - UnixEpochTicks;
                // The offset is the machine's current UTC offset, in milliseconds converted to
                // ticks. While daylight saving is in effect, the year's daylight delta is removed
                // from it. For example, a +2h offset with a 1h delta leaves 1h. The offset is
                // taken from now, not from the value's own date.
                long offset = (long) System.DateTimeOffset.Now.Offset.TotalMilliseconds * TicksPerMillisecond;
                if (localTimeZone.IsDaylightSavingTime(System.DateTime.Now)) {
                    offset -= localTimeZone.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
                }

                // Local timestamps move back by the offset, while the no-zone branch below moves
                // forward by the same amount.
                ticks -= offset;
                return OK.iW(ticks * 100L);
            }

            if (OK.Ao(type, "timestamp_ntz")) {
                if (localTimeZone == null) {
                    localTimeZone = System.TimeZone.CurrentTimeZone;
                }

                long ticks = value.oj().Q() - UnixEpochTicks;
                long offset = (long) System.DateTimeOffset.Now.Offset.TotalMilliseconds * TicksPerMillisecond;
                if (localTimeZone.IsDaylightSavingTime(System.DateTime.Now)) {
                    offset -= localTimeZone.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
                }

                ticks += offset;
                return OK.iW(ticks * 100L);
            }

            if (OK.Ao(type, "timestamp_tz")) {
                // Zoned timestamps are sent as given, with no local offset.
                return OK.iW((value.oj().Q() - UnixEpochTicks) * 100L);
            }

            throw new IT("CoreException", "Unknown data type " + type);
        }

        /// <summary>
        /// Maps a numeric type code to a type name. Several codes share FIXED or REAL, and any
        /// unlisted code becomes TEXT. The name is what AddParameters and BuildCallStatement send
        /// as parametertype.
        /// </summary>
        protected internal string GetParameterType(int dataType) {
            switch (dataType) {
                case 16: return "TEXT";
                case 2:
                case 7:
                case 10:
                case 11:
                case 12: return "FIXED";
                case 8:
                case 15: return "REAL";
                case 3: return "BOOLEAN";
                case 5: return "DATE";
                case 17: return "TIME";
                case 6: return "TIMESTAMP";
                case 1: return "BINARY";
                default: return "TEXT";
            }
        }

        /// <summary>
        /// Picks a temporary table name beside the given table, allowing at most three attempts.
        /// The name is the table name plus _TMP_, with a GUID appended only when neither HTTP
        /// test-file setting is set. Empty catalog or schema parts come from the session database
        /// and schema. An attempt counts as success only when the lookup fails with a 404 code,
        /// found on the innermost exception. If no attempt gets a 404, the method returns null.
        /// </summary>
        protected internal gAX GetTempTableName(gAX table) {
            int attemptsLeft = 3;
            gAX result = null;
            do {
                string name = table.B() + "_TMP_";
                if (OK.ip(connection.Ln("HTTPTestFile")) && OK.ip(connection.Ln("GenerateHTTPTestFile"))) {
                    name += Guid.NewGuid().ToString();
                }

                string catalog = OK.ip(table.G()) ? input.kL("_persist_sessiondatabase") : table.G();
                string schema = OK.ip(table.O()) ? input.kL("_persist_sessionschema") : table.O();

                try {
                    // The counter drops before the call, so a failing call still uses up one
                    // attempt.
                    attemptsLeft--;
                    connection.u(catalog, schema, name);
                }
                catch (Exception ex) {
                    Exception innermost = ex;
                    while (innermost.InnerException != null) {
                        innermost = innermost.InnerException;
                    }

                    string code = "";
                    if (innermost is IT) {
                        code = ((IT) innermost).l();
                    }
                    else if (innermost is hwV) {
                        // For hwV the code is the text form of G(), so that it can be compared
                        // with "404" like an IT code.
                        code = string.Concat(((hwV) innermost).G());
                    }

                    if (OK.Ao(code, "404")) {
                        result = new gAX(catalog, schema, name);
                        break;
                    }
                }
            } while (attemptsLeft > 0);

            return result;
        }

        /// <summary>
        /// Flattens every table schema in the map into one column list, one entry per column, in
        /// the order each schema lists them.
        /// </summary>
        private gCg<reJ> BuildColumnInfos(rVp<string, lV> schemas) {
            gCg<reJ> columns = new gCg<reJ>();
            hhg keys = schemas.O();
            while (keys.vq()) {
                lV schema = schemas.V((string) keys.va());
                for (int i = 0; i < schema.y(); i++) {
                    columns.Add(reJ.c(-1, schema.u(i), schema.u(i), schema.A(i), schema.y(i), ((pr<gZS>) schema).u(i)));
                }
            }

            return columns;
        }

        /// <summary>
        /// Runs the hAU analyzer over the statement against the flattened columns and the current
        /// query. It returns true only when the analyzer yields a non-empty criteria map. Analyzer
        /// failures are wrapped as CoreException.
        /// </summary>
        protected internal bool HasKeyCriteria(gYb statement, rVp<string, lV> schemas) {
            rVp<string, string> criteria;
            try {
                hAU analyzer = new hAU(statement, BuildColumnInfos(schemas));
                analyzer.Lo(query);
                criteria = analyzer.D();
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }

            return criteria != null && criteria.Count != 0;
        }

        /// <summary>
        /// Renders the statement to SQL text, stores it as sqltext in the target and hands the
        /// target to the context. The result is true whenever no exception is thrown; failures are
        /// rethrown wrapped.
        /// </summary>
        protected internal bool ExecuteStatement(heX target, gYb statement) {
            try {
                gYX writer = new hbV();
                string sql = writer.KE(statement);
                target.qr("sqltext", OK.iM(sql, false));
                context.aY((pp) new hXb(), target);
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }

            return true;
        }

        /// <summary>
        /// Builds a table-level command for the given table, renders it with the hbO.R writer
        /// option, and runs it through the context the same way ExecuteStatement does.
        /// </summary>
        protected internal void ExecuteTableCommand(heX target, gAX table) {
            try {
                gbe command = new gbe((Yq) new hbS());
                command.ra(table);
                gYX writer = new hbV();
                writer.KO(hbO.R);
                target.qr("sqltext", OK.iM(writer.KE(command), false));
                context.aY((pp) new hXb(), target);
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        /// <summary>
        /// Returns the first column entry that matches, or null. An empty catalog or schema acts as
        /// a wildcard. The table and column names must each equal one of the entry's two names.
        /// </summary>
        protected internal static reJ FindColumn(string catalog, string schema, string table, string column, gCg<reJ> columns) {
            for (int i = 0; i < columns.Ms(); i++) {
                reJ candidate = columns.qk(i);
                if ((OK.ip(catalog) || OK.Ao(catalog, candidate.O())) &&
                    (OK.ip(schema) || OK.Ao(schema, candidate.B())) &&
                    (OK.Ao(table, candidate.R()) || OK.Ao(table, candidate.IC())) &&
                    (OK.Ao(column, candidate.A()) || OK.Ao(column, candidate.IF()))) {
                    return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches an expression tree depth-first for the column compared with the named
        /// parameter. A comparison matches only when the parameter is on its right and a column is
        /// on its left. For a logical node, the left branch is searched before the right. For
        /// subquery nodes, the subquery's column list is checked before its condition. A wrapper
        /// node is unwrapped. Any other node gives null.
        /// </summary>
        private static gfJ FindColumnInCondition(string parameterName, gfN expression) {
            if (expression is gfS) {
                gfS comparison = (gfS) expression;
                gfN left = comparison.D();
                gmO parameter = comparison.N() as gmO;
                if (parameter != null && OK.Ao(parameterName, parameter.R()) && left is gfJ) {
                    return (gfJ) left;
                }

                return null;
            }

            if (expression is gfV) {
                gfV logical = (gfV) expression;
                gfJ found = FindColumnInCondition(parameterName, logical.II());
                if (found != null) {
                    return found;
                }

                return FindColumnInCondition(parameterName, logical.Ij());
            }

            if (expression is gfC) {
                gAV select = ((gfC) expression).P();
                gfg<gfJ> columns = select.ME();
                for (int i = 0; i < columns.m(); i++) {
                    gfJ column = columns.D(i);
                    gmO parameter = column.IX() as gmO;
                    if (parameter != null && OK.Ao(parameterName, parameter.R())) {
                        return column;
                    }
                }

                return FindColumnInCondition(parameterName, (gfN) select.Mw());
            }

            if (expression is gfY) {
                gAV select = ((gfY) expression).II();
                gfg<gfJ> columns = select.ME();
                for (int i = 0; i < columns.m(); i++) {
                    gfJ column = columns.D(i);
                    gmO parameter = column.IX() as gmO;
                    if (parameter != null && OK.Ao(parameterName, parameter.R())) {
                        return column;
                    }
                }

                return FindColumnInCondition(parameterName, (gfN) select.Mw());
            }

            if (expression is gff) {
                return FindColumnInCondition(parameterName, ((gff) expression).G());
            }

            return null;
        }

        /// <summary>
        /// Copies each connection setting that has a value into input under the same name, so unset
        /// settings never reach the request. applicationname falls back to DefaultApplicationName
        /// when unset. The version string written depends on the enablearrow flag.
        /// </summary>
        private void SetConnectionProperties() {
            if (!OK.ip(connection.Ln("user"))) {
                input.qr("user", connection.Ln("user"));
            }

            if (!OK.ip(connection.Ln("password"))) {
                input.qr("password", connection.Ln("password"));
            }

            if (!OK.ip(connection.Ln("rolename"))) {
                input.qr("rolename", connection.Ln("rolename"));
            }

            if (!OK.ip(connection.Ln(""))) {
                input.qr("authscheme", connection.Ln(""));
            }

            if (!OK.ip(connection.Ln("url"))) {
                input.qr("url", connection.Ln("url"));
            }

            if (!OK.ip(connection.Ln("account"))) {
                input.qr("account", connection.Ln("account"));
            }

            if (!OK.ip(connection.Ln("applicationname"))) {
                input.qr("applicationname", connection.Ln("applicationname"));
            }
            else {
                input.qr("applicationname", DefaultApplicationName);
            }

            if (!OK.ip(connection.Ln("warehouse"))) {
                input.qr("warehouse", connection.Ln("warehouse"));
            }

            if (!OK.ip(connection.Ln("database"))) {
                input.qr("database", connection.Ln("database"));
            }

            if (!OK.ip(connection.Ln("schema"))) {
                input.qr("schema", connection.Ln("schema"));
            }

            if (!OK.ip(connection.Ln("mfapasscode"))) {
                input.qr("mfapasscode", connection.Ln("mfapasscode"));
            }

            if (!OK.ip(connection.Ln("privatekey"))) {
                input.qr("privatekey", connection.Ln("privatekey"));
            }

            if (!OK.ip(connection.Ln("privatekeytype"))) {
                input.qr("privatekeytype", connection.Ln("privatekeytype"));
            }

            if (!OK.ip(connection.Ln("privatekeypassword"))) {
                input.qr("privatekeypassword", connection.Ln("privatekeypassword"));
            }

            if (!OK.ip(connection.Ln("privatekeysubject"))) {
                input.qr("privatekeysubject", connection.Ln("privatekeysubject"));
            }

            if (!OK.ip(connection.Ln("ignorecase"))) {
                input.qr("ignorecase", connection.Ln("ignorecase"));
            }

            if (!OK.ip(connection.Ln("asyncquerytimeout"))) {
                input.qr("asyncquerytimeout", connection.Ln("asyncquerytimeout"));
            }

            if (!OK.ip(connection.Ln("PageBufferSize"))) {
                input.qr("PageBufferSize", connection.Ln("PageBufferSize"));
            }

            if (!OK.ip(connection.Ln("PageSize"))) {
                input.qr("PageSize", connection.Ln("PageSize"));
            }

            if (connection.hw("enablearrow", hbO.djl)) {
                input.qr("snowflakeversion", "3.14.1");
            }
            else {
                input.qr("snowflakeversion", "3.5.1");
            }

            input.qr("appname", "JDBC");
            if (!OK.ip(connection.Ln("ReplaceInvalidUTF8Chars"))) {
                input.qr("ReplaceInvalidUTF8Chars", connection.Ln("ReplaceInvalidUTF8Chars"));
            }

            if (!OK.ip(connection.Ln("RetryOnS3Timeout"))) {
                input.qr("RetryOnS3Timeout", connection.Ln("RetryOnS3Timeout"));
            }

            if (!OK.ip(connection.Ln("parallellevel"))) {
                input.qr("parallellevel", connection.Ln("parallellevel"));
            }

            if (!OK.ip(connection.Ln("UseVirtualHosting"))) {
                input.qr("UseVirtualHosting", connection.Ln("UseVirtualHosting"));
            }

            if (!OK.ip(connection.Ln("MaxThreads"))) {
                input.qr("MaxThreads", connection.Ln("MaxThreads"));
            }

            if (!OK.ip(connection.Ln("proofkey"))) {
                input.qr("proofkey", connection.Ln("proofkey"));
            }

            if (!OK.ip(connection.Ln("externaltoken"))) {
                input.qr("externaltoken", connection.Ln("externaltoken"));
            }

            if (!OK.ip(connection.Ln("sessionparameters"))) {
                input.qr("sessionparameters", connection.Ln("sessionparameters"));
            }

            if (!OK.ip(connection.Ln("oauthauthenticator"))) {
                input.qr("oauthauthenticator", connection.Ln("oauthauthenticator"));
            }

            if (!OK.ip(connection.Ln("state"))) {
                input.qr("state", connection.Ln("state"));
            }

            if (!OK.ip(connection.Ln("PKCEVerifier"))) {
                input.qr("PKCEVerifier", connection.Ln("PKCEVerifier"));
            }

            // Copies every further setting named in ConnectionPropertyNames.q, under the same rule
            // of skipping empty ones.
            for (int i = 0; i < ConnectionPropertyNames.q.Length; i++) {
                string propertyName = ConnectionPropertyNames.q[i];
                if (!OK.ip(connection.Ln(propertyName))) {
                    input.qr(propertyName, connection.Ln(propertyName));
                }
            }

            // SSOProperties is read by Zg as a sequence of name/value pairs until D returns null.
            // Each pair goes into input, and a parse failure becomes a CoreException.
            if (!OK.ip(connection.Ln("SSOProperties"))) {
                try {
                    Zg reader = new Zg(connection.Ln("SSOProperties"));
                    lX property;
                    while ((property = reader.D()) != null) {
                        input.qr(property.P, property.D);
                    }
                }
                catch (Exception ex) {
                    throw new IT("CoreException", OK.pz(ex), ex);
                }
            }

            string authScheme = connection.Ln("");
            if (OK.Ao(authScheme, "OAuth") || OK.Ao(authScheme, "PKCE")) {
                input.qr("OAuthVersion", "2.0");
                if (OK.Ao(connection.Ln("EvdeFenApp"), "CloudHub")) {
                    input.qr("UseEvdeFenCallback", "True");
                }

                hfh.u(connection, input, null, null, hfh.i);
            }

            // Runs unconditionally, after every copy above.
            mp.u(input, (Sw) connection);
        }

        /// <summary>
        /// Shared per-request state filled by Initialize; the request parameters, SQL text and
        /// settings all accumulate in input.
        /// </summary>
        protected internal heX input = null;
        protected internal rlK context = null;
        protected internal gAT query = null;
        protected internal string logFile = null;
        protected internal IJ logger = null;
        protected internal string queryId = null;
        protected internal string connectionId = null;
        protected internal string auxiliaryText = null;
        /// <summary>
        /// Set in Initialize through OK.At with false as its fallback. When true, PrepareQuery
        /// sends the query text as written instead of regenerating it.
        /// </summary>
        protected internal bool queryPassthrough = false;
        protected internal Af connection = null;
    }

    /// <summary>
    /// Hands out per-key counters; the lock keeps concurrent requests on one connection from
    /// reading and rewriting the same count.
    /// </summary>
    internal sealed class SequenceIds {
        private static object SyncRoot = new object();
        private static rVp<string, int> Counters = new rVp<string, int>();

        /// <summary>
        /// The first call for a key stores 0 and returns 0. Later calls return the stored value and
        /// store that value plus one, with a stored int.MaxValue treated as 0. Traced: the calls
        /// return 0, 0, 1, 2 while the stored value goes 0, 1, 2, 3.
        /// </summary>
        public static int Next(string key) {
            lock (SyncRoot) {
                if (!Counters.ContainsKey(key)) {
                    Counters.nk(key, 0);
                    return 0;
                }

                int current = Counters.V(key);
                if (current >= int.MaxValue) {
                    current = 0;
                }

                Counters.J(key);
                Counters.nk(key, current + 1);
                return current;
            }
        }
    }

    internal class SnowflakeQueryExecutor : SnowflakeExecutorBase, pp, ggr {
        public string pY() {
            return null;
        }

        /// <summary>
        /// Entry point: initializes from the context, then prepares and submits the query. IT
        /// exceptions pass through unchanged; any other exception is wrapped as CoreException.
        /// </summary>
        public void nC(rlK b) {
            Initialize(b);
            try {
                this.PrepareQuery();
            }
            catch (IT) {
                throw;
            }
            catch (Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }

        /// <summary>
        /// Ignores its argument and only calls the context's gY.
        /// </summary>
        public void pv(heX b) {
            context.gY();
        }

        /// <summary>
        /// Only Update and Insert queries fill statement, which the insert and update paths then
        /// read for parameters. In passthrough mode the raw query text is sent as is, without any
        /// parameters added. Otherwise insert and update SQL is regenerated with the hbO.R option.
        /// An Execute query is rewritten into a CALL statement, which is parsed and regenerated. In
        /// every case the input and this executor are handed to the context last, after sqltext and
        /// parameters are in place.
        /// </summary>
        private void PrepareQuery() {
            gYb statement = null;
            gmV queryType = query.IY();
            if (queryType == gmV.Update) {
                statement = query.jr();
            }
            else if (queryType == gmV.Insert) {
                statement = query.jq();
            }

            if (this.queryPassthrough) {
                input.qr("sqltext", OK.iM(query.It(), false));
            }
            else {
                try {
                    gYX writer = new hbV();
                    if (queryType == gmV.Insert) {
                        // Only insert rendering gets the hAf handler, attached before the option
                        // is set and the SQL is written.
                        writer.B(new hAf(writer));
                        writer.KO(hbO.R);
                        input.qr("sqltext", OK.iM(writer.KE(query.Ij()), false));
                        AddInsertParameters(statement);
                    }
                    else if (queryType == gmV.Update) {
                        writer.KO(hbO.R);
                        input.qr("sqltext", OK.iM(writer.KE(query.Ij()), false));
                        AddParameters(input, statement.K());
                    }
                    else if (queryType == gmV.Execute) {
                        string callText = BuildCallStatement(query.It());
                        gAT callQuery = gAT.O(callText);
                        input.qr("sqltext", OK.iM(writer.KE(callQuery.Ij()), false));
                    }
                }
                catch (Exception ex) {
                    throw new IT("CoreException", OK.pz(ex), ex);
                }
            }

            context.LY((pp) new hXb(), input, (ggr) this);
        }

        /// <summary>
        /// Builds CALL name(?, ...) from the procedure's parameter metadata, adding input values as
        /// it goes. Only parameters whose direction is 1 or 2 get a placeholder and a type/value
        /// pair. The value is read from the context by parameter name. For example, three
        /// parameters of which two qualify give CALL proc(?, ?) with pairs at indices 0 and 1.
        /// </summary>
        private string BuildCallStatement(string procedureName) {
            gAX procedure = gUd.f(new gAZ(procedureName));
            gVA procedureParameters = mp.c(connection, procedure.G(), procedure.O(), procedure.B());
            hhb placeholders = new hhb();
            hhb call = new hhb();
            call.kE("CALL ").kE(procedureName).kE("(");
            int parameterIndex = 0;
            for (int i = 0; i < procedureParameters.y(); i++) {
                reb parameter = procedureParameters.u(i);
                int direction = parameter.jU();
                if (direction == 1 || direction == 2) {
                    if (placeholders.W() > 0) {
                        placeholders.kE(", ");
                    }

                    placeholders.kE("?");
                    string type = this.GetParameterType(parameter.jL());
                    string value = context.sk(parameter.jh());
                    input.LC("parametertype", type, parameterIndex);
                    input.LC("parametervalue", value, parameterIndex);
                    parameterIndex++;
                }
            }

            call.kE(placeholders).kE(")");
            return call.ToString();
        }

        /// <summary>
        /// Writes one type/value pair per inserted column, with the column position as the pair
        /// index. Every column's value must be a bound gmT for this to work. Types come only from
        /// the value's type code, not from a schema.
        /// </summary>
        private void AddInsertParameters(gYb statement) {
            gfg<gfJ> columns = statement.ME();
            for (int i = 0; i < columns.m(); i++) {
                gmT value = columns.D(i).IX().IU();
                string type = this.GetParameterType(value.W());
                string formatted = FormatParameterValue(value, type);
                input.LC("parametertype", type, i);
                input.LC("parametervalue", formatted, i);
            }
        }
    }
}
