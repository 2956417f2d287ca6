/*
 * Exposes the row changes for one table, read from a MySQL binlog, as a result set of the table's
 * columns plus a trailing position column and, optionally, a deleted flag. MoveNext runs a state
 * machine. State 1 asks dataAccess to run SYS_COM_BINLOG_DUMP into a per-run folder and opens a
 * BinlogReader on the file. State 2 scans events until a rows event for the target table, state 3
 * steps through that event's rows, and state 4 means the log is exhausted. SetPosition supplies
 * the server id, file and offset the first MoveNext uses. GetValue, GetEventTime and GetOperation
 * describe the row MoveNext last landed on.
 */
namespace DataProvider {
    internal class CdcResultSet : ResultSet {
        private int serverId;

        private string binlogFile;

        private int binlogPosition;

        private string downloadFolder;

        /// <summary>
        /// Builds the position string returned for the log_pos column, e.g. file "a" and position
        /// "120" give "mysql_cdc,a,120".
        /// </summary>
        public static string BuildSource(string fileName, string position) {
            string source = "mysql_cdc," + fileName + "," + position;
            return source;
        }

        /// <summary>
        /// Hands a source string and the same "," separator BuildSource joins with to
        /// StringSlicer.U.
        /// </summary>
        public static string[] SplitFields(string source) {
            string[] fields = StringSlicer.U(source, ",");
            return fields;
        }

        private readonly string tempRoot = StringUtil.U();

        private BinlogReader reader;

        private RecordList2<object[]> rows;

        /// <summary>
        /// Current step of MoveNext: 1 = dump and open the file, 2 = scan events, 3 = iterate rows
        /// of the matched event, 4 = end of log. It starts at 1, so the first MoveNext performs the
        /// download.
        /// </summary>
        private int state = 1;

        /// <summary>
        /// Index into rows of the row currently exposed; reset to 0 each time a new rows event is
        /// matched.
        /// </summary>
        private int rowIndex;

        private DataAccessBase dataAccess;

        private QualifiedName tableName;

        /// <summary>
        /// Set in the constructor when any source column's AllowBatch() is true. It adds the
        /// deleted-flag column and makes delete events produce rows instead of being passed over.
        /// </summary>
        private bool includeDeleted = false;

        private SqlDialect dialect = new MySqlAuthenticator();

        private ValueConverter2 converter = new ValueConverter2();

        private ExtendedSettings[] columns;

        /// <summary>
        /// Position string for the current event, rebuilt for each matched rows event from the
        /// reader's end position.
        /// </summary>
        private string source;

        private bool isDeleted;

        /// <summary>
        /// Count of rows for which MoveNext has returned true, across all events and files.
        /// </summary>
        private int rowsMatched;

        /// <summary>
        /// For each defined result column, the index of the matching source column inside each raw
        /// row array; a column with no match keeps 0.
        /// </summary>
        private int[] columnMap;

        private object eventTime;

        private string operation;

        public CdcResultSet(DataAccessBase dataAccess, QualifiedName table, ConnectionSettings5[] columnDefs, ConnectionSettings5[] sourceColumns) {
            int index = 0;
            // Delete handling is switched on by the first source column whose AllowBatch() is
            // true, and the scan stops there.
            while (index < sourceColumns.Length) {
                ConnectionSettings5 sourceColumn = sourceColumns[index];
                if (sourceColumn.AllowBatch()) {
                    includeDeleted = true;
                    break;
                }

                index++;
            }

            // One descriptor per defined column plus log_pos, plus _cdatasync_deleted when deletes
            // are included; e.g. 4 defined columns give 5 or 6 descriptors.
            int columnCount = includeDeleted ? columnDefs.Length + 2 : columnDefs.Length + 1;
            ExtendedSettings[] descriptors = new ExtendedSettings[columnCount];
            // columnDefs must not be empty, since its first element seeds maxId and supplies host,
            // database and user for the added columns. maxId ends as the highest id, so the added
            // columns get maxId+1 and maxId+2 without colliding.
            int maxId = columnDefs[0].GetId();
            columnMap = new int[columnDefs.Length];
            int col = 0;
            while (col < columnDefs.Length) {
                int dataType = columnDefs[col].GetPort();
                int size = columnDefs[col].GetRetryCount();
                // A column whose GetPort() is 3 is described with type code 12 and takes its size
                // from GetRetryDelay instead of GetRetryCount, so ConvertValue later sees 12 for
                // it.
                if (dataType == 3) {
                    dataType = 12;
                    size = columnDefs[col].GetRetryDelay();
                }

                descriptors[col] = new ExtendedSettings(columnDefs[col].GetId(), columnDefs[col].GetHost(), columnDefs[col].GetDatabase(), columnDefs[col].GetUsername(), columnDefs[col].GetUsername(), columnDefs[col].GetPassword(), columnDefs[col].GetPassword(), dataType, columnDefs[col].GetTimeout(), size, columnDefs[col].GetRetryDelay(), columnDefs[col].GetPoolSize(), false, false, false, true, false, false, false, columnDefs[col].GetCharset(), columnDefs[col].GetCollation(), OptionListHelpers.GetOptionsOf(columnDefs[col]));
                maxId = columnDefs[col].GetId() > maxId ? columnDefs[col].GetId() : maxId;
                int k = 0;
                // Links the result column to the first source column for which StringUtil.tA,
                // given both GetPassword() values, returns true.
                while (k < sourceColumns.Length) {
                    if (StringUtil.tA(sourceColumns[k].GetPassword(), columnDefs[col].GetPassword())) {
                        columnMap[col] = k;
                        break;
                    }

                    k++;
                }

                col++;
            }

            // The position column sits right after the defined columns, so ConvertValue finds it
            // at the last or second-to-last index. Its values come from source, not from row data.
            descriptors[columnDefs.Length] = new ExtendedSettings(maxId + 1, columnDefs[0].GetHost(), columnDefs[0].GetDatabase(), columnDefs[0].GetUsername(), columnDefs[0].GetUsername(), "log_pos", "log_pos", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
            if (includeDeleted) {
                // The deleted flag is always the last column; ConvertValue answers it with
                // isDeleted.
                descriptors[columnDefs.Length + 1] = new ExtendedSettings(maxId + 2, columnDefs[0].GetHost(), columnDefs[0].GetDatabase(), columnDefs[0].GetUsername(), columnDefs[0].GetUsername(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
            }

            columns = descriptors;
            this.dataAccess = dataAccess;
            tableName = table;
        }

        /// <summary>
        /// Records where the dump starts. MoveNext passes the offset to the reader only when it is
        /// greater than 4; otherwise it passes -1.
        /// </summary>
        public void SetPosition(int serverId, string fileName, int position) {
            this.serverId = serverId;
            binlogFile = fileName;
            this.binlogPosition = position;
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        public bool IsFinished() {
            bool finished = false;
            return finished;
        }

        /// <summary>
        /// Returns whether a row is available. States fall through within one call, so a first call
        /// runs state 1, then state 2, and may return a row. The method calls itself after a
        /// rotation and after an event's last row.
        /// </summary>
        public bool MoveNext() {
            bool hasRow;
            if (state == 1) {
                // Only offsets past 4 are passed to the reader. A rotation sets the offset back to
                // 4, so the next file is opened with -1.
                bool resume = this.binlogPosition > 4;
                // Each download gets its own folder under tempRoot, built from the table name,
                // "_", StringUtil.H() and a backslash.
                this.downloadFolder = StringUtil.F(tempRoot, tableName.GetName() + "_" + StringUtil.H() + "\\");
                StringUtil.A(this.downloadFolder);
                // The dump is issued as a statement named SYS_COM_BINLOG_DUMP, with server id,
                // file name, offset and folder as parameters. The returned result set is never
                // read; the finally block only closes it.
                NamedItem item = new NamedItem(ParsedStatement.ParseSingle("SYS_COM_BINLOG_DUMP"), 4);
                EvdeFenStatement statement = new QueryHandleBase(null, item);
                TypedValueList parameters = new TypedValueList();
                parameters.Add(new TypedValue("server_id", 11, (object)this.serverId));
                parameters.Add(new TypedValue("binlog_filename", 16, (object)binlogFile));
                parameters.Add(new TypedValue("binlog_pos", 11, (object)this.binlogPosition));
                parameters.Add(new TypedValue("download_folder", 16, (object)this.downloadFolder));
                ResultSet result = null;
                try {
                    try {
                        result = dataAccess.CreateTable(statement, parameters, 0);
                    } catch (System.Exception ex) {
                        string tag = "[MySQLCDCResultSet]";
                        string format = "Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.";
                        string[] args = new string[5];
                        args[0] = StringUtil.xB(ex);
                        args[1] = string.Join("", this.serverId);
                        args[2] = binlogFile;
                        args[3] = string.Join("", this.binlogPosition);
                        args[4] = this.downloadFolder;
                        throw new DetailedException(tag, StringUtil.rb(format, args), ex);
                    }
                } finally {
                    if (result != null) {
                        result.Close();
                    }
                }

                // After SetSkipEventBody(true), each rows event below is followed by either
                // ReadRowsBody or SkipEventTail.
                reader = new BinlogReader();
                reader.Open(StringUtil.F(this.downloadFolder, binlogFile), resume ? this.binlogPosition : -1);
                reader.SetSkipEventBody(true);
                state = 2;
            }

            if (state == 2) {
                BinlogEvent evt;
                // Events that are neither rows nor rotate events are passed over.
                while ((evt = reader.ReadEvent()) != null) {
                    if (evt is RowsEvent) {
                        TableMapEvent tableMap = reader.GetTableMap(((RowsEvent)evt).TableId);
                        // Rows events for other tables are skipped through SkipEventTail. Both
                        // table and schema names must match by string Equals, which compares
                        // case-sensitively.
                        if (!tableMap.TableName.Equals(tableName.GetName()) || !tableMap.SchemaName.Equals(tableName.GetSchema())) {
                            reader.SkipEventTail();
                            continue;
                        }

                        reader.ReadRowsBody();
                        RowsEvent rowsEvent = (RowsEvent)evt;
                        int eventType = rowsEvent.EventType;
                        // Event type codes are grouped by the operation they set. The first group
                        // gives "I" with Rows, the second "U" with ChangedRows, and the third "D"
                        // with Rows and isDeleted set; any other code throws.
                        switch (eventType) {
                            case 20:
                            case 23:
                            case 30:
                                isDeleted = false;
                                rows = rowsEvent.Rows;
                                // Timestamp is in seconds and is scaled to milliseconds, then
                                // passed as text with the "UNIXMILIS" format; e.g. Timestamp 5
                                // becomes "5000".
                                eventTime = DateTimeParser.T(string.Join("", (rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                                this.operation = "I";
                                break;
                            case 21:
                            case 24:
                            case 31:
                                isDeleted = false;
                                rows = rowsEvent.ChangedRows;
                                eventTime = DateTimeParser.T(string.Join("", (rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                                this.operation = "U";
                                break;
                            case 22:
                            case 25:
                            case 32:
                                // Without the deleted column, delete events are dropped. This
                                // continue applies to the while loop, so scanning moves to the
                                // next event after the body was already read.
                                if (!includeDeleted) {
                                    continue;
                                }

                                isDeleted = true;
                                rows = rowsEvent.Rows;
                                eventTime = DateTimeParser.T(string.Join("", (rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                                this.operation = "D";
                                break;
                            default:
                                throw new DetailedException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
                        }

                        // Events with no rows are passed over, so state 3 never works on an empty
                        // list.
                        if (rows == null || rows.Length() == 0) {
                            continue;
                        }

                        // The position string uses the reader's end position for this event, so
                        // all rows of one event share the same source value.
                        source = BuildSource(binlogFile, StringUtil.vx(reader.GetEndPosition()));
                        rowIndex = 0;
                        // The event's first row is returned right away, so it is counted here and
                        // rowIndex starts at 0.
                        rowsMatched++;
                        state = 3;
                        hasRow = true;
                        return hasRow;
                    } else if (evt is RotateEvent) {
                        reader.Close();
                        StringUtil.SH(StringUtil.F(this.downloadFolder, binlogFile));
                        StringUtil.SE(this.downloadFolder);
                        RotateEvent rotate = (RotateEvent)evt;
                        binlogFile = rotate.NextFileName;
                        this.binlogPosition = 4;
                        state = 1;
                        dataAccess.x("This is a ROTATE_EVENT, will download the next binlog file: " + rotate.NextFileName, 1);
                        hasRow = MoveNext();
                        return hasRow;
                    }
                }

                // ReadEvent returned null, so the same calls as on rotation run. State 4 then
                // makes this call and every later one return false.
                reader.Close();
                StringUtil.SH(StringUtil.F(this.downloadFolder, binlogFile));
                StringUtil.SE(this.downloadFolder);
                state = 4;
                dataAccess.x("All events have been read", 1);
            }

            // Example: an event with 3 rows returns row 0 when matched, then rows 1 and 2 on the
            // next two calls. The fourth call finds rowIndex 2 equal to Length()-1 and goes back
            // to state 2 for the next event.
            if (state == 3) {
                if (rowIndex == rows.Length() - 1) {
                    state = 2;
                    hasRow = MoveNext();
                } else {
                    rowIndex++;
                    rowsMatched++;
                    hasRow = true;
                }
            } else {
                // Reached in state 4, including right after state 2 runs out; it passes the
                // running row count to dataAccess.x and reports no row.
                dataAccess.x("Rows matched: [" + rowsMatched + "], binlog: " + binlogFile, 1);
                hasRow = false;
            }

            return hasRow;
        }

        /// <summary>
        /// Always returns false, whatever the count.
        /// </summary>
        public bool CanSkip(int count) {
            bool canSkip = false;
            return canSkip;
        }

        /// <summary>
        /// Runs only once a reader exists; StringUtil.SH gets the current file's path.
        /// </summary>
        public void Close() {
            if (reader != null) {
                reader.Close();
                StringUtil.SH(StringUtil.F(this.downloadFolder, binlogFile));
            }
        }

        public ConnectionSettings5[] GetColumns() {
            ConnectionSettings5[] result = columns;
            return result;
        }

        /// <summary>
        /// The type code stored on the column descriptor, read through GetPort, picks the
        /// conversion.
        /// </summary>
        public object GetValue(int index) {
            object value = ConvertValue(index, columns[index].GetPort());
            return value;
        }

        /// <summary>
        /// Trailing added columns are answered first from isDeleted and source. Other indexes go
        /// through columnMap into the current raw row, and the raw value is converted according to
        /// dataType. A null raw value stays null.
        /// </summary>
        public object ConvertValue(int index, int dataType) {
            object value;
            // With deletes included, the last index is the flag and the one before it is the
            // position; without them, the last index is the position.
            if (includeDeleted) {
                if (index == columns.Length - 1) {
                    return isDeleted;
                } else if (index == columns.Length - 2) {
                    return source;
                }
            } else {
                if (index == columns.Length - 1) {
                    return source;
                }
            }

            // Compares the result index, before it is mapped through columnMap, with the current
            // raw row's length and returns null when the index lies beyond it.
            if (index >= rows.GetAt(rowIndex).Length) {
                return null;
            }

            index = columnMap[index];
            value = rows.GetAt(rowIndex)[index];
            if (value == null) {
                return null;
            }

            int kind = dataType;
            switch (kind) {
                case 14:
                    return converter.ReadByte(value, 0);
                case 10:
                    return (short)converter.ReadInt(value, 0);
                case 11:
                    return converter.ReadInt(value, 0);
                case 12:
                    // A byte array is read as an unsigned big-endian number: bytes {0x01, 0x02}
                    // give 2 + (1 << 8) = 258.
                    if (value is byte[]) {
                        byte[] bytes = (byte[])value;
                        long number = 0;
                        int pos = bytes.Length - 1;
                        int shift = 0;
                        while (pos >= 0) {
                            number += (long)bytes[pos] << shift * 8;
                            pos--;
                            shift++;
                        }

                        return number;
                    }

                    return converter.ReadLong(value, 0);
                case 7:
                case 21:
                    return converter.ToDecimal(value, new decimal(0));
                case 15:
                    return converter.ToSingle(value, 0);
                case 8:
                    return converter.ReadDouble(value, 0);
                case 16:
                case 23:
                    // Byte arrays go through StringUtil.xk; other values go through the converter
                    // with null as the fallback.
                    if (value is byte[]) {
                        return StringUtil.xk((byte[])value);
                    }

                    return converter.ReadString(value, null);
                case 1:
                    // Byte arrays pass through unchanged and strings go through StringUtil.xI;
                    // other values go to ToBinary.
                    if (value is byte[]) {
                        return value;
                    } else if (value is string) {
                        return StringUtil.xI((string)value);
                    }

                    return converter.ToBinary(value, null);
                case 17:
                    // The cast expects a TimeValue. Only hours, minutes, seconds and fraction
                    // reach the TimeOfDay; Days and IsNegative are not used.
                    TimeValue time = (TimeValue)value;
                    TimeOfDay timeOfDay = TimeOfDay.FromHmsMilliseconds(time.Hours, time.Minutes, time.Seconds, time.Fraction);
                    return timeOfDay;
                case 5:
                    // A DateTimeValue keeps only year, month and day. An int is treated as a year
                    // with month 1 and day 1, e.g. 7 gives year 7, month 1, day 1.
                    if (value is DateTimeValue) {
                        DateTimeValue dateParts = (DateTimeValue)value;
                        DateTimeParser date = new DateTimeParser(dateParts.Year, dateParts.Month, dateParts.Day);
                        date.ql(1);
                        return date;
                    }

                    if (value is int) {
                        DateTimeParser yearDate = new DateTimeParser((int)value, 1, 1);
                        yearDate.ql(1);
                        return yearDate;
                    }

                    return converter.ToDate(value, null);
                case 6:
                    // A DateTimeValue supplies all seven parts, including microseconds. A
                    // TimeStampValue takes the tick path below.
                    if (value is DateTimeValue) {
                        DateTimeValue dateTime = (DateTimeValue)value;
                        DateTimeParser timestamp = new DateTimeParser(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Microsecond);
                        timestamp.K(timestamp.Ep());
                        return timestamp;
                    }

                    if (value is TimeStampValue) {
                        TimeStampValue stamp = (TimeStampValue)value;
                        // 621355968000000000 is the tick count of the Unix epoch in .NET; the
                        // fraction holds microseconds, 10 ticks each, so seconds 10 with fraction 5
                        // gives 100,000,050 ticks past it, i.e. 10.000005 seconds.
                        long epochTicks = 621355968000000000;
                        long ticksPerMillisecond = 10000;
                        return new DateTimeParser(epochTicks + stamp.Seconds * 1000L * ticksPerMillisecond + stamp.Fraction * 10L);
                    }

                    return converter.ToDate(value, null);
                case 3:
                    // A byte array is reduced to its first byte, or to false when empty, before
                    // ReadBool with false as the fallback.
                    if (value is byte[]) {
                        byte[] flagBytes = (byte[])value;
                        if (flagBytes.Length > 0) {
                            value = flagBytes[0];
                        } else {
                            value = false;
                        }
                    }

                    return converter.ReadBool(value, false);
            }

            // Type codes not listed above return the raw row value unchanged.
            return value;
        }

        public int GetColumnCount() {
            int count = columns.Length;
            return count;
        }

        /// <summary>
        /// Counts every row MoveNext has returned, across events and files.
        /// </summary>
        public int GetRowsMatched() {
            int count = rowsMatched;
            return count;
        }

        /// <summary>
        /// Accepts a handler but does nothing with it.
        /// </summary>
        public void SetOptions(IConnectionHandler handler) {

        }

        /// <summary>
        /// Time of the rows event the current row came from, as produced by DateTimeParser.T; null
        /// before the first match.
        /// </summary>
        public object GetEventTime() {
            object time = eventTime;
            return time;
        }

        /// <summary>
        /// "I", "U" or "D" for the current row's event, set together with eventTime in MoveNext.
        /// </summary>
        public object GetOperation() {
            object result = this.operation;
            return result;
        }
    }
}
