/*
 * Turns BigQuery result data into rows and JSON text, and sends a job cancel request.
 * JsonRowWriter walks field entries by type code, uses a flat column index kept in step with its
 * skip and type arrays, and builds a SchemaNode2 tree. JsonResultParser and JsonTableBuilder
 * receive JSON events in which the "f" and "v" keys arrive through OnStartContainer along with
 * brackets. Each keeps a state machine and a column index, and hands finished rows to a
 * ConnectionContext record or, when storage is set, to BufferPage cells. JsonResultParser hands
 * repeated columns to JsonTokenWriter, which rebuilds them as JSON array text. Their setters must
 * run before any event, because the handlers index the configured arrays directly.
 */
using System;
using System.Globalization;

namespace BigQueryConnector
{
    /// <summary>
    /// Writes one value tree per call to WriteValue, with its position in the flat column arrays
    /// held in columnIndex across the recursion.
    /// </summary>
    internal sealed class JsonRowWriter : IStreamOptions
    {
        /// <summary>
        /// batchSize starts at 10000 in the constructor and can be replaced through SetBatchSize.
        /// </summary>
        private int rowLimit, batchSize;
        private ConnectionProperties schema;
        /// <summary>
        /// Indexed by flat column position. Adding the entry to columnIndex jumps past a column and
        /// all of its descendant columns.
        /// </summary>
        private int[] skipCounts;
        /// <summary>
        /// Indexed by columnIndex. For type code 10, an entry of 4 selects FormatTimestamp instead
        /// of FormatLongValue.
        /// </summary>
        private int[] typeCodes;
        private BigQueryStreamReader reader;
        private SchemaTable schemaTable;
        private BufferPage page;
        private bool failed;
        /// <summary>
        /// Must stay aligned with the field being written, since skipCounts and typeCodes are read
        /// at this index.
        /// </summary>
        private int columnIndex;
        private SchemaNode2 node;

        internal JsonRowWriter(BigQueryStreamReader streamReader, SchemaTable table)
        {
            reader = streamReader;
            schemaTable = table;
            failed = false;
            batchSize = 10000;
        }

        /// <summary>
        /// Sets failed and hands the error to the reader, which finishes its stream with it.
        /// </summary>
        private void Fail(Exception error)
        {
            failed = true;
            reader.FinishWithError(error);
        }

        public void SetRowLimit(int value) { rowLimit = value; }

        public void SetBatchSize(int value) { batchSize = value; }

        public void SetEmitHeader(bool value) { }

        public void SetSkipCounts(int[] value) { skipCounts = value; }

        public void SetTypeCodes(int[] value) { typeCodes = value; }

        public void SetSchema(ConnectionProperties value) { schema = value; }

        /// <summary>
        /// Dispatches on the field's type code. 1 skips the column, 13 is a struct whose children
        /// recurse, 12 is a list whose elements each recurse into a child node, and any other code
        /// is a leaf attribute. inArray is true only for a list element, which suppresses the name
        /// on leaves and the path push on structs.
        /// </summary>
        private void WriteValue(FieldEntry field, object value, bool inArray)
        {
            int index;
            // The value is ignored, and the jump by skipCounts moves past the column and its
            // descendants as one block.
            if (field.ReadTypeCode() == 1)
                columnIndex += skipCounts[columnIndex];
            else if (field.ReadTypeCode() == 13)
            {
                // A struct that is itself a list element is not given a path, because the child
                // node created for the element already stands for it.
                if (!inArray)
                    node.PushPath(field.ReadName());
                // The struct takes its own column slot before its children are numbered.
                columnIndex++;
                ConditionBatch<object> children = (ConditionBatch<object>)value;
                index = 0;
                using (SetCursor<object> cursor = children.N())
                    while (cursor.MoveNext())
                    {
                        object item = cursor.Current;
                        // Child values are paired with child fields by position: the value at
                        // index n goes with ReadVectorOffset(n). Children get inArray false, so
                        // nested names are pushed normally.
                        WriteValue(field.ReadVectorOffset(index), item, false);
                        index++;
                    }
                if (!inArray)
                    node.PopPath();
            }
            else if (field.ReadTypeCode() == 12)
            {
                ConditionBatch<object> items = (ConditionBatch<object>)value;
                FieldEntry elementField = field.ReadVectorOffset(0);
                // Each element restarts at the list's own column. For example, a list at column 4
                // with skipCounts[4] equal to 3 writes every element from column 4 and ends at
                // column 7.
                int start = columnIndex;
                node.EnterField(field.ReadName());
                using (SetCursor<object> cursor = items.N())
                    while (cursor.MoveNext())
                    {
                        object item = cursor.Current;
                        // CreateChild opens a node for the element, and assigning CloseNode back
                        // to node returns to the parent before the next element.
                        node = node.CreateChild();
                        columnIndex = start;
                        WriteValue(elementField, item, true);
                        node = node.CloseNode();
                    }
                node.ClearCurrentField();
                columnIndex = start;
                // The jump is taken from start, not from wherever the elements left the index, so
                // an empty list and a full list both end at the same column.
                columnIndex += skipCounts[columnIndex];
            }
            else
            {
                // A leaf takes exactly one column. List elements get a null attribute name because
                // the enclosing field was already entered.
                node.SetAttribute(inArray ? null : field.ReadName(), FormatValue(field, value, false));
                columnIndex++;
            }
        }

        /// <summary>
        /// Returns null for a null value whatever its type. quoted selects the JSON literal form,
        /// where bytes, dates and intervals are wrapped in double quotes and strings go through
        /// StringUtils.ls.
        /// </summary>
        private string FormatValue(FieldEntry field, object value, bool quoted)
        {
            CacheableResult date;
            object[] parts;
            string interval, result;
            if (value == null)
                result = null;
            else
                switch (field.ReadTypeCode())
                {
                    case 2:
                        // Relies on the boxed value's own ToString conversion.
                        result = value + "";
                        break;
                    case 3:
                        // The invariant culture keeps "." as the decimal separator whatever the
                        // process locale.
                        result = ((double)value).ToString(CultureInfo.InvariantCulture);
                        break;
                    case 7:
                        result = ((DecimalValue)value).J(28).ToString(CultureInfo.InvariantCulture);
                        break;
                    case 4:
                        result = quoted ? "\"" + StringUtils.bz((byte[])value) + "\"" : StringUtils.bz((byte[])value);
                        break;
                    case 5:
                        result = quoted ? StringUtils.ls((string)value, true) : (string)value;
                        break;
                    case 6:
                        result = (bool)value ? "true" : "false";
                        break;
                    case 8:
                        if (quoted)
                        {
                            // The value counts days and is scaled to seconds, so 2 days becomes
                            // 172800.
                            date = CacheableResult.J((int)value * 86400, false);
                            result = "\"" + date.Rq("yyyy-MM-dd") + "\"";
                        }
                        else
                            result = ArrowJsonConverter.FormatDayNumber((int)value);
                        break;
                    case 9:
                        if (quoted)
                        {
                            // Microseconds are divided down to whole seconds, and the fraction is
                            // dropped: 1,500,000 becomes 1.
                            date = CacheableResult.J((long)value / 1000000L, false);
                            result = "\"" + date.Rq("") + "\"";
                        }
                        else
                            result = ArrowJsonConverter.FormatTruncated((long)value);
                        break;
                    case 10:
                        if (quoted)
                        {
                            date = CacheableResult.J((long)value / 1000000L, false);
                            result = "\"" + date.ToString() + "\"";
                        }
                        else
                            result = typeCodes[columnIndex] == 4 ? ArrowJsonConverter.FormatTimestamp((long)value) : ArrowJsonConverter.FormatLongValue((long)value);
                        break;
                    case 11:
                        parts = (object[])value;
                        // The value is a three-element array of longs. Only the third element is
                        // divided by 1000 before formatting, so 2,500,000 becomes 2500.
                        interval = BigQueryValueConverter.FormatInterval((long)parts[0], (long)parts[1], (long)parts[2] / 1000L);
                        result = quoted ? "\"" + interval + "\"" : interval;
                        break;
                    default:
                        // Any type code not listed, including 1, 12 and 13, which WriteValue
                        // handles before reaching here, throws.
                        throw new Exception("Unexpected Arrow type decode request " + field.ReadTypeCode());
                }
            return result;
        }

        public void ReleaseBuffer()
        {
            // The page goes to the reader only when it exists and its di() result is above zero.
            if (page != null && page.di() > 0)
                reader.EnqueuePage(page);
        }
    }

    /// <summary>
    /// A small JSON emitter that tracks whether the next item needs a separating comma.
    /// </summary>
    internal sealed class JsonWriter
    {
        private IndentBuilder builder;
        /// <summary>
        /// atStart is true right after an opening bracket. lastEmpty is true after a property that
        /// was written without a value.
        /// </summary>
        private bool atStart, lastEmpty;

        public JsonWriter()
        {
            builder = new IndentBuilder();
            atStart = true;
            lastEmpty = false;
        }

        public void Reset()
        {
            // Restores the start flags together with the builder, so the first item after a reset
            // gets no leading comma.
            builder.m(0);
            atStart = true;
            lastEmpty = false;
        }

        public string ToJsonString()
        {
            return builder.ToString();
        }

        public void BeginObject()
        {
            // A comma is passed only between siblings. It is skipped after an opening bracket and
            // after a name-only property, so WriteProperty("a", null) followed by BeginObject
            // gives "a":{ with the object as that property's value.
            if (!(atStart || lastEmpty))
                builder.YH(",");
            builder.YH("{");
            atStart = true;
            lastEmpty = false;
        }

        public void EndObject()
        {
            builder.YH("}");
            // Clearing atStart after a close makes the next sibling get its comma.
            atStart = false;
            lastEmpty = false;
        }

        public void BeginArray()
        {
            if (!(atStart || lastEmpty))
                builder.YH(",");
            builder.YH("[");
            atStart = true;
            lastEmpty = false;
        }

        public void EndArray()
        {
            builder.YH("]");
            atStart = false;
            lastEmpty = false;
        }

        public void WriteProperty(string name, string value)
        {
            // Only atStart is checked here, so a property after a name-only property is still
            // separated by a comma.
            if (!atStart)
                builder.YH(",");
            // The name and colon are skipped when StringUtils.bJ(name) holds. This lets nameless
            // array elements reuse this method.
            if (!StringUtils.bJ(name))
            {
                StringUtils.Di(name, true, builder);
                builder.YH(":");
            }
            if (!StringUtils.bJ(value))
            {
                lastEmpty = false;
                builder.YH(value);
            }
            else
                lastEmpty = true;
            atStart = false;
        }
    }

    /// <summary>
    /// Consumes the "f"/"v" row JSON as events. state 0 is outside a row, 1 is inside a row's field
    /// list, 2 follows a "v" key, 3 captures a repeated column into tokenWriter, and 4 skips the
    /// contents of a non-repeated array. Each finished row goes to a connection record, or, when
    /// storage is set, into page cells as it is read.
    /// </summary>
    internal sealed class JsonResultParser : IListWriter, IJsonHandler
    {
        private BigQueryException error = null;
        private ConnectionContext connection;
        /// <summary>
        /// A rowLimit of -1 means no limit.
        /// </summary>
        private int columnIndex = 0, rowCount = 0, rowLimit = -1;
        /// <summary>
        /// childCounts, repeatCounts, repeatedFlags and columnTypes are all indexed by columnIndex.
        /// childCounts is the jump past a column's descendants, repeatCounts is how many null cells
        /// stand in for a missing value, and repeatedFlags selects capture mode.
        /// </summary>
        private int[] childCounts;
        private int[] repeatCounts;
        private bool[] repeatedFlags;
        private int[] columnTypes;
        /// <summary>
        /// depth counts the open brackets. recordDepth and arrayDepth record the depth where the
        /// current row and the current array value began, so the matching close can be detected.
        /// </summary>
        private int state = 0, depth = 0, recordDepth = -1, arrayDepth = -1;
        private ConnectionProperties schema;
        /// <summary>
        /// Holds the previous bracket, so that consecutive bracket pairs can move currentField
        /// through the schema tree.
        /// </summary>
        private string lastBracket = "";
        private RowValues row;
        private BufferPage page;
        /// <summary>
        /// Next cell position in the current page row. It is reset to 0 at each row start.
        /// </summary>
        private int cellIndex;
        private bool limitReached;
        private SchemaField2 currentField;
        private JsonTokenWriter tokenWriter = new JsonTokenWriter();
        private IndentBuilder textBuffer = new IndentBuilder();
        private PageBuffer storage;
        private bool emptyArraysAsNull;

        public void SetCurrentField(SchemaField2 field) { currentField = field; }

        public int GetRowCount() { return rowCount; }

        /// <summary>
        /// Hands over the last, partly filled page. A failure is stored rather than thrown, and
        /// ThrowIfFailed raises it later.
        /// </summary>
        public void FinishRows()
        {
            if (storage != null && page != null)
                try
                {
                    storage.BV(page);
                    connection.YF();
                }
                catch (BigQueryException ex)
                {
                    error = ex;
                }
        }

        public void SetRowCount(int value) { rowCount = value; }

        public void SetRowLimit(int value) { rowLimit = value; }

        public void SetConnection(ConnectionContext value)
        {
            connection = value;
            try
            {
                // The option defaults to true, and a failing lookup also falls back to true.
                emptyArraysAsNull = StringUtils.Bv(value.qd("EmptyArraysAsNull"), true);
            }
            catch (BigQueryException)
            {
                emptyArraysAsNull = true;
            }
        }

        public void SetSchema(ConnectionProperties value) { schema = value; }

        public void SetChildCounts(int[] value) { childCounts = value; }

        public void SetRepeatCounts(int[] value) { repeatCounts = value; }

        public void SetRepeatedFlags(bool[] value) { repeatedFlags = value; }

        public void SetColumnNames(string[] value) { }

        public void SetColumnTypes(int[] value) { columnTypes = value; }

        public void SetStorage(PageBuffer value) { storage = value; }

        /// <summary>
        /// True only between rows with no brackets open.
        /// </summary>
        public bool IsAtTopLevel() { return state == 0 && depth == 0; }

        public void ThrowIfFailed()
        {
            if (error != null)
                throw error;
        }

        public static string UnquoteString(string text)
        {
            // Returns null for null or the literal null. Text enclosed in double quotes goes
            // through StringHelper.m with 1 and Length-1, and any other text is returned as is.
            return text == null || text.Equals("null") ? null : text[0] == '"' && text[text.Length - 1] == '"' ? StringHelper.m(text, 1, text.Length - 1) : text;
        }

        public static string ParseNumeric(string text)
        {
            // For example, "-12.345" has dot 3 and start 1, so digits are "12" plus "345", which
            // gives "12345", and the scale is 7 - 3 - 1, which is 3. The result is
            // DecimalValue("12345", -3, false), where the third argument is true only for
            // non-negative input.
            int dot = text.IndexOf('.');
            bool negative = text.StartsWith("-");
            int start = negative ? 1 : 0;
            string digits;
            int scale;
            if (dot == -1)
            {
                digits = text.Substring(start);
                scale = 0;
            }
            else
            {
                digits = text.Substring(start, dot - start) + text.Substring(dot + 1);
                scale = text.Length - dot - 1;
            }
            DecimalValue number = new DecimalValue(digits, -scale, !negative);
            string result = number.J(28).ToString(CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Every primitive is also forwarded to tokenWriter. That writer is reset when capture
        /// begins, so only output from state 3 is later read.
        /// </summary>
        public void OnPrimitive(string value)
        {
            bool notRepeatedLeaf;
            if (error != null)
                return;
            if (limitReached)
                return;
            // A REPEATED field with no children is a repeated leaf. Its values get a "name":
            // prefix, and currentField stays on it, because further items belong to the same
            // field.
            notRepeatedLeaf = !currentField.GetMode().Equals("REPEATED") || currentField.GetFirstChild() != null;
            if (!notRepeatedLeaf)
                tokenWriter.OnPrimitive("\"" + currentField.GetName() + "\":" + value);
            else
                tokenWriter.OnPrimitive(value);
            if (currentField.GetNextSibling() != null && notRepeatedLeaf)
                currentField = currentField.GetNextSibling();
            // While capturing, primitives only feed tokenWriter and never become cells.
            if (state == 3)
                return;
            // In state 4 the primitives of a skipped array are dropped.
            if (state != 4)
            {
                string text = UnquoteString(value);
                int columnType = columnTypes[columnIndex];
                if (text != null)
                {
                    textBuffer.m(0);
                    StringUtils.DF(text, false, textBuffer);
                    text = textBuffer.ToString();
                }
                // A null value stands for the column and all of its descendants. For example,
                // repeatCounts 3 and childCounts 4 at column 2 add three null cells and move
                // columnIndex to 6.
                if (text == null)
                {
                    int count = repeatCounts[columnIndex];
                    columnIndex += childCounts[columnIndex];
                    for (int n = 0; n < count; n++)
                        if (storage == null)
                            row.Add(null);
                        else
                            AppendCell((string)null);
                }
                else
                {
                    // Type 1 goes through the datetime converter, types 5 and 6 through
                    // ParseNumeric, and any other type is kept as text.
                    if (columnType == 1)
                        if (storage == null)
                            row.Add(BigQueryValueConverter.ConvertDateTimeString(text));
                        else
                            AppendCell(BigQueryValueConverter.ConvertDateTimeString(text));
                    else if (columnType == 5 || columnType == 6)
                        if (storage == null)
                            row.Add(ParseNumeric(text));
                        else
                            AppendCell(ParseNumeric(text));
                    else if (storage == null)
                        row.Add(text);
                    else
                        AppendCell(text);
                    columnIndex++;
                }
            }
        }

        /// <summary>
        /// Receives opening brackets and also the key tokens "f" and "v".
        /// </summary>
        public void OnStartContainer(string token)
        {
            bool isContainer, repeated;
            int count, n;
            if (error != null)
                return;
            // A second "[" in a row descends to the field's first child. A "[" after "]" restarts
            // at the first child of the parent. A lone "[" is remembered for the next bracket.
            if (token.Equals("["))
            {
                if (lastBracket.Equals("["))
                {
                    if (currentField.GetFirstChild() != null)
                        currentField = currentField.GetFirstChild();
                    lastBracket = "";
                }
                else if (lastBracket.Equals("]"))
                {
                    currentField = currentField.GetParent();
                    currentField = currentField.GetFirstChild();
                    lastBracket = "";
                }
                else
                    lastBracket = token;
            }
            if (state == 3)
            {
                // Inside capture, a nested array of a field whose parent has no full path is given
                // a "name": key, so the rebuilt JSON keeps the field name.
                if (token.Equals("[") && lastBracket.Equals("[") && currentField.GetFullPath() != null && currentField.GetParent().GetFullPath() == null)
                    tokenWriter.OnKey("\"" + currentField.GetName() + "\":", false);
                tokenWriter.OnStartContainer(token);
                return;
            }
            isContainer = token.Equals("{") || token.Equals("[");
            // Key tokens do not change depth, and only brackets are counted.
            if (isContainer)
                depth++;
            // After the limit is reached, depth is still tracked so that brackets stay balanced,
            // but no rows are built.
            if (limitReached)
                return;
            switch (state)
            {
                case 0:
                    if (token.Equals("f"))
                    {
                        // Saved so that OnEndContainer ends the row when depth drops below it.
                        recordDepth = depth;
                        if (storage == null)
                            row = new RowValues(schema.f());
                        else
                        {
                            try
                            {
                                // The first row takes a page from storage.dg. When page.dM()
                                // holds, the page goes to storage.BV, connection.YF runs, and a
                                // new page is taken before page.dH() starts the row.
                                if (page == null)
                                    page = storage.dg();
                                else if (page.dM())
                                {
                                    storage.BV(page);
                                    connection.YF();
                                    page = storage.dg();
                                }
                                page.dH();
                                cellIndex = 0;
                            }
                            catch (BigQueryException ex)
                            {
                                error = ex;
                                // Leaves state at 0. The stored error then makes every later event
                                // return at once.
                                break;
                            }
                        }
                        // Column arrays are read from position 1 for the first field of a row.
                        columnIndex = 1;
                        state = 1;
                    }
                    break;
                case 1:
                    if (token.Equals("v"))
                        state = 2;
                    break;
                case 2:
                    // A repeated column's array is captured whole as one cell. A non-repeated
                    // array is replaced with null cells for the column and its descendants, and
                    // its contents are skipped.
                    repeated = repeatedFlags[columnIndex];
                    if (token.Equals("["))
                    {
                        arrayDepth = depth;
                        if (repeated)
                        {
                            state = 3;
                            tokenWriter.Reset();
                        }
                        else
                        {
                            state = 4;
                            count = repeatCounts[columnIndex];
                            columnIndex += childCounts[columnIndex];
                            for (n = 0; n < count; n++)
                                if (storage == null)
                                    row.Add(null);
                                else
                                    AppendCell((string)null);
                        }
                    }
                    else if (token.Equals("{"))
                    {
                        if (repeated)
                        {
                            arrayDepth = depth;
                            state = 3;
                            tokenWriter.Reset();
                        }
                        else
                        {
                            // A non-repeated record takes its own column slot and returns to state
                            // 1. Its inner "v" keys are then read as the following flat columns.
                            columnIndex++;
                            state = 1;
                        }
                    }
                    else
                        state = 1;
                    break;
            }
        }

        public void OnEndContainer(string token)
        {
            bool isContainer;
            if (error != null)
                return;
            if (token.Equals("]"))
            {
                // "]]" climbs to the parent and moves to the parent's next sibling unless the
                // parent is the root. "[]" moves to the next leaf.
                if (lastBracket.Equals("]"))
                {
                    currentField = currentField.GetParent();
                    if (currentField.GetParent() != null && currentField.GetNextSibling() != null)
                        currentField = currentField.GetNextSibling();
                    lastBracket = "";
                }
                else if (lastBracket.Equals("["))
                {
                    if (currentField.GetNextLeaf() != null)
                        currentField = currentField.GetNextLeaf();
                    lastBracket = "";
                }
                else
                    lastBracket = token;
            }
            if (state == 3)
            {
                tokenWriter.OnEndContainer(token);
                // Capture ends when tokenWriter's depth is back to zero. The decrement here
                // balances the "[" or "{" that was counted when capture began.
                if (tokenWriter.IsComplete())
                {
                    state = 1;
                    if (storage == null)
                        row.Add(tokenWriter.GetJson(emptyArraysAsNull));
                    else
                        AppendCell(tokenWriter.GetJson(emptyArraysAsNull));
                    columnIndex++;
                    depth--;
                }
                return;
            }
            isContainer = token.Equals("]") || token.Equals("}");
            if (isContainer)
                depth--;
            if (limitReached)
                return;
            switch (state)
            {
                case 1:
                    // The row ends when its enclosing bracket closes. Without storage it is
                    // written as a connection record; with storage its cells are already in the
                    // page.
                    if (depth < recordDepth)
                    {
                        state = 0;
                        rowCount++;
                        try
                        {
                            if (storage == null)
                            {
                                ConfigRecord record = connection.Yu();
                                record.Yj(true);
                                record.YR(schema);
                                record.YP(row);
                                connection.YF();
                            }
                        }
                        catch (BigQueryException ex)
                        {
                            error = ex;
                        }
                        // Checked after counting, so the row that reaches the limit is kept.
                        if (rowLimit != -1 && rowCount == rowLimit)
                            limitReached = true;
                        state = 0;
                    }
                    break;
                case 2:
                    state = 1;
                    break;
                case 4:
                    // The skip state ends only when the array's own bracket closes.
                    if (depth < arrayDepth)
                        state = 1;
                    break;
            }
        }

        public void OnUnusedNumber(int kind, string value) { }

        public void OnUnusedString(string value) { }

        public void OnUnusedKey(string value) { }

        public void OnUnusedNull() { }

        public void OnUnusedEnd() { }

        /// <summary>
        /// Writes at cellIndex and advances it only on success. A failure is stored in error.
        /// </summary>
        private void AppendCell(string value)
        {
            try
            {
                page.an(cellIndex, value);
                cellIndex++;
            }
            catch (BigQueryException ex)
            {
                error = ex;
            }
        }
    }

    /// <summary>
    /// Rebuilds a captured repeated column as plain JSON array text and drops the "f"/"v" wrappers.
    /// Reset sets depth to 1 because the opening bracket was counted by the parser before capture
    /// began.
    /// </summary>
    internal sealed class JsonTokenWriter : IJsonHandler
    {
        private string pendingBrace = "", lastCloser = "";
        /// <summary>
        /// 0 is the default, 1 is just inside an object and awaiting a key, and 2 follows a "v"
        /// key.
        /// </summary>
        private int state;
        private int depth;
        private bool hasValue;
        private bool needsComma;
        /// <summary>
        /// Each wrapped value adds a bracket pair that is not written out. Closers are therefore
        /// written only on alternate occurrences, which this flag tracks.
        /// </summary>
        private bool closedOnce = false;
        private IndentBuilder buffer = new IndentBuilder();

        public void Reset()
        {
            buffer.m(0);
            hasValue = false;
            needsComma = false;
            pendingBrace = "";
            closedOnce = false;
            state = 0;
            depth = 1;
        }

        public string GetJson(bool emptyAsNull)
        {
            // Gives null when no primitive was seen and emptyAsNull is set; otherwise the buffer
            // is wrapped in brackets, for example "[]" for an empty capture.
            return !hasValue && emptyAsNull ? null : "[" + buffer.ToString() + "]";
        }

        public bool IsComplete()
        {
            return state == 0 && depth == 0;
        }

        public void OnPrimitive(string value)
        {
            state = 0;
            hasValue = true;
            needsComma = true;
            buffer.YH(value);
        }

        public void OnKey(string text, bool comma)
        {
            state = 0;
            if (comma)
                needsComma = true;
            else
                needsComma = false;
            buffer.YH(text);
        }

        public void OnStartContainer(string token)
        {
            bool isObject = token.Equals("{"), isContainer = isObject || token.Equals("[");
            if (isContainer)
                depth++;
            if (isObject)
                closedOnce = false;
            switch (state)
            {
                case 0:
                    // The "{" of a value wrapper is not written. The state only waits for its key.
                    if (isObject)
                        state = 1;
                    else if (isContainer)
                    {
                        // A "[" directly after an object value is the record's "f" list, and
                        // pendingBrace swallows it.
                        if (pendingBrace.Equals("{"))
                            pendingBrace = "";
                        else
                            buffer.YH(token);
                    }
                    break;
                case 1:
                    if (token.Equals("v"))
                    {
                        state = 2;
                        // The comma between array items is placed when a new "v" key appears after
                        // an earlier value.
                        if (needsComma)
                            buffer.YH(",");
                    }
                    else if (isContainer)
                    {
                        state = 0;
                        buffer.YH(token);
                    }
                    else
                    {
                        state = 0;
                        // Any other key is written as "key": unless it is empty.
                        if (!token.Equals(""))
                            buffer.YH("\"").YH(token).YH("\": ");
                    }
                    break;
                case 2:
                    state = 0;
                    needsComma = false;
                    if (isContainer)
                    {
                        // An object value is written and marks pendingBrace, so the record's
                        // following "[" is not written.
                        if (token.Equals("{"))
                            pendingBrace = "{";
                        buffer.YH(token);
                    }
                    else if (!token.Equals(""))
                        buffer.YH("\"").YH(token).YH("\": ");
                    break;
            }
        }

        public void OnEndContainer(string token)
        {
            // At depth above zero, only the second of two consecutive closers writes to the
            // buffer. A "]" pair writes nothing and sets lastCloser to "]", while a "}" pair
            // writes "}" or "]" depending on lastCloser.
            bool isArray = token.Equals("]"), isContainer = isArray || token.Equals("}");
            state = 0;
            if (isContainer)
            {
                depth--;
                if (depth > 0)
                {
                    if (isArray)
                    {
                        if (closedOnce)
                        {
                            if (lastCloser.Equals("}"))
                                lastCloser = "]";
                            else
                                lastCloser = "]";
                            closedOnce = false;
                        }
                        else
                            closedOnce = true;
                    }
                    else if (closedOnce)
                    {
                        if (lastCloser.Equals("]"))
                        {
                            buffer.YH(token);
                            lastCloser = "}";
                        }
                        else if (lastCloser.Equals("}"))
                        {
                            buffer.YH("]");
                            lastCloser = "]";
                        }
                        closedOnce = false;
                    }
                    else
                        closedOnce = true;
                }
                // After any closer, a following "v" value needs a comma.
                needsComma = true;
            }
        }

        public void OnUnusedEnd() { }

        public void OnUnusedNumber(int kind, string value) { }

        public void OnUnusedString(string value) { }

        public void OnUnusedKey(string value) { }

        public void OnUnusedNull() { }
    }

    /// <summary>
    /// Builds a SchemaNode2 tree for each row from "f"/"v" events, then expands it with FillRows
    /// into one or more rows. States form a stack: 0 is top level, 1 is inside the rows array, 2 is
    /// inside an "f" list, 3 follows a "v" key, and 4 is inside an array value.
    /// </summary>
    internal sealed class JsonTableBuilder : IListWriter, IJsonHandler
    {
        private BigQueryException error = null;
        private int rowCount = 0, rowLimit = -1, state = 0;
        private ConnectionContext connection;
        private int[] childCounts;
        private int[] columnTypes;
        /// <summary>
        /// stateStack restores the enclosing state when a container or value ends. indexStack holds
        /// column indices saved when array values and array elements begin.
        /// </summary>
        private JsonScopeStack stateStack = new JsonScopeStack();
        private string[] columnNames;
        private int columnIndex = 0;
        private ConnectionProperties schema;
        private JsonScopeStack indexStack = new JsonScopeStack();
        private bool limitReached;
        private IndentBuilder textBuffer = new IndentBuilder();
        private SchemaNode2 node;
        private SchemaField2 currentField;
        private PageBuffer storage;
        private BufferPage page;

        public void SetCurrentField(SchemaField2 field) { currentField = field; }

        public int GetRowCount() { return rowCount; }

        public void SetRowCount(int value) { rowCount = value; }

        public void SetRowLimit(int value) { rowLimit = value; }

        public void SetConnection(ConnectionContext value) { connection = value; }

        public void SetSchema(ConnectionProperties value) { schema = value; }

        public void SetChildCounts(int[] value) { childCounts = value; }

        public void SetRepeatCounts(int[] value) { }

        public void SetRepeatedFlags(bool[] value) { }

        public void SetColumnNames(string[] value) { columnNames = value; }

        public void SetColumnTypes(int[] value) { columnTypes = value; }

        public void SetStorage(PageBuffer value) { storage = value; }

        /// <summary>
        /// True only before the rows array opens, or after it has been popped back to the top
        /// level.
        /// </summary>
        public bool IsAtTopLevel() { return state == 0; }

        /// <summary>
        /// Hands over the last page. A failure is stored for ThrowIfFailed.
        /// </summary>
        public void FinishRows()
        {
            if (storage != null && page != null)
                try
                {
                    storage.BV(page);
                }
                catch (BigQueryException ex)
                {
                    error = ex;
                }
        }

        public void ThrowIfFailed()
        {
            if (error != null)
                throw error;
        }

        private void PushState(int value)
        {
            stateStack.O(state);
            state = value;
        }

        private void PopState()
        {
            state = stateStack.N();
        }

        public void OnPrimitive(string value)
        {
            string text, name;
            int type;
            if (error != null)
                return;
            // A primitive completes the "v" that introduced it, so the state before that key is
            // restored first.
            if (state == 3)
                PopState();
            if (limitReached)
                return;
            if ((text = JsonResultParser.UnquoteString(value)) != null)
            {
                textBuffer.m(0);
                StringUtils.DF(text, false, textBuffer);
                text = textBuffer.ToString();
            }
            // Inside an array each primitive becomes its own child node with an unnamed attribute.
            // The node is then closed and columnIndex is reset from indexStack.b().
            if (state == 4)
                node = node.CreateChild();
            if (text == null)
            {
                if (state == 4)
                {
                    node = node.CloseNode();
                    columnIndex = indexStack.b();
                }
                else
                    columnIndex += childCounts[columnIndex];
            }
            else
            {
                name = state == 4 ? null : columnNames[columnIndex];
                switch (type = columnTypes[columnIndex])
                {
                    case 1:
                        node.SetAttribute(name, BigQueryValueConverter.ConvertDateTimeString(text));
                        break;
                    case 5:
                    case 6:
                        node.SetAttribute(name, JsonResultParser.ParseNumeric(text));
                        break;
                    default:
                        node.SetAttribute(name, text);
                        break;
                }
                if (state == 4)
                {
                    node = node.CloseNode();
                    columnIndex = indexStack.b();
                }
                else
                    columnIndex++;
            }
        }

        public void OnStartContainer(string token)
        {
            if (error != null)
                return;
            switch (state)
            {
                case 0:
                    if (token.Equals("["))
                    {
                        // The page is taken once, when the rows array opens.
                        if (storage != null && page == null)
                            try
                            {
                                page = storage.dg();
                            }
                            catch (BigQueryException ex)
                            {
                                error = ex;
                                return;
                            }
                        PushState(1);
                    }
                    return;
                case 1:
                    if (token.Equals("f"))
                    {
                        PushState(2);
                        if (limitReached)
                            return;
                        // Each row starts a fresh root node, with column arrays read from position
                        // 1.
                        node = SchemaNode2.CreateRoot();
                        columnIndex = 1;
                    }
                    return;
                case 2:
                    if (token.Equals("f"))
                    {
                        PushState(2);
                        if (limitReached)
                            return;
                        // A nested record's "f" list pushes its column name as a path and takes
                        // its column slot.
                        node.PushPath(columnNames[columnIndex]);
                        columnIndex++;
                    }
                    else if (token.Equals("v"))
                        PushState(3);
                    return;
                case 4:
                    if (token.Equals("f"))
                    {
                        PushState(2);
                        if (limitReached)
                            return;
                        // Each array element's nested columns start just after the array's own
                        // column. The index is pushed so that the element's end can restore it.
                        columnIndex = indexStack.b() + 1;
                        indexStack.O(columnIndex);
                        node = node.CreateChild();
                    }
                    else if (token.Equals("v"))
                        PushState(3);
                    return;
                // Falls through only from state 3. A "[" after "v" replaces that state with 4
                // without pushing, and any other token pops back.
                case 3:
                    break;
                default:
                    return;
            }
            if (token.Equals("["))
            {
                state = 4;
                if (limitReached)
                    return;
                node.EnterField(columnNames[columnIndex]);
                indexStack.O(columnIndex);
            }
            else
                PopState();
        }

        public void OnEndContainer(string token)
        {
            bool wasField;
            if (error != null)
                return;
            // Only array closers drive this handler. Object closers are ignored.
            if (!token.Equals("]"))
                return;
            // Only the closing of an "f" list triggers the actions below, and which action runs
            // depends on the state it returns to.
            wasField = state == 2;
            if (!limitReached && state == 4)
            {
                // Leaving an array value clears the entered field, pops the index pushed at entry,
                // and jumps past the array's descendant columns.
                node.ClearCurrentField();
                columnIndex = indexStack.N();
                columnIndex += childCounts[columnIndex];
            }
            PopState();
            if (limitReached)
                return;
            if (!wasField)
                return;
            switch (state)
            {
                case 1:
                    ConditionBatch<RowValues> rows = new ConditionBatch<RowValues>();
                    node.CloseNode();
                    // The remaining limit is passed to FillRows. For example, a limit of 100 with
                    // 97 rows already counted allows at most 3 more rows.
                    rowCount += node.FillRows(rows, schema, 0, rowLimit == -1 ? -1 : rowLimit - rowCount);
                    if (storage == null)
                    {
                        SetCursor<RowValues> cursor = rows.N();
                        try
                        {
                            while (cursor.MoveNext())
                            {
                                RowValues values = cursor.Current;
                                ConfigRecord record = connection.Yu();
                                record.Yj(true);
                                try
                                {
                                    record.YR(schema);
                                    record.YP(values);
                                    connection.YF();
                                }
                                catch (BigQueryException ex)
                                {
                                    error = ex;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (cursor != null)
                                ((IDisposable)cursor).Dispose();
                        }
                    }
                    else
                    {
                        try
                        {
                            // Each expanded row starts a page row with page.dH(), and its values
                            // are cast to string into positions from 0. A full page is handed to
                            // storage first.
                            for (int n = 0; n < rows.oo(); n++)
                            {
                                if (page.dM())
                                {
                                    storage.BV(page);
                                    connection.YF();
                                    page = storage.dg();
                                }
                                page.dH();
                                for (int o = 0; o < rows.dC(n).A(); o++)
                                    page.an(o, (string)rows.dC(n).m(o));
                            }
                        }
                        catch (BigQueryException ex)
                        {
                            error = ex;
                        }
                    }
                    if (rowLimit != -1 && rowCount == rowLimit)
                        limitReached = true;
                    break;
                // A nested record's field list closed, so its path is popped.
                case 2:
                    node.PopPath();
                    break;
                // An array element's field list closed, so its node is closed and the index pushed
                // at the element's start is popped.
                case 4:
                    node = node.CloseNode();
                    columnIndex = indexStack.N();
                    break;
            }
        }

        public void OnUnusedNumber(int kind, string value) { }

        public void OnUnusedString(string value) { }

        public void OnUnusedKey(string value) { }

        public void OnUnusedNull() { }

        public void OnUnusedEnd() { }
    }

    /// <summary>
    /// Posts a cancel request for the job named by the connection's JobId and maps the returned job
    /// reference back onto connection properties.
    /// </summary>
    internal class JobCancelCommand : QueryResponseHandler, IBigQueryActivity
    {
        public string Description()
        {
            string description = "";
            return description;
        }

        public void Execute(ConnectionContext context)
        {
            Connection = context;
            RequireBillingProject();
            // BillingProjectId, JobId and Region are read from the connection after
            // RequireBillingProject.
            string billingProjectId = Connection.qd("BillingProjectId"), jobId = Connection.qd("JobId"), region = Connection.qd("Region");
            if (StringUtils.bJ(jobId))
                throw new BigQueryException("BigQuery", "A JobId must be provided when using CancelJob");
            // The path is billing project, "/jobs/", job id and "/cancel", with each value passed
            // through StringUtils.bM. A location query is added only when a region is set.
            IndentBuilder url = new IndentBuilder().YH(StringUtils.bM(billingProjectId)).YH("/jobs/").YH(StringUtils.bM(jobId)).YH("/cancel");
            if (!StringUtils.bJ(region))
                url.YH("?location=").YH(StringUtils.bM(region));
            WebRequestInfo request = CreateApiRequest(url.ToString(), null);
            HttpClientSession session = new HttpClientSession(request);
            JobRequestSender sender = new JobRequestSender();
            string response = "";
            JsonResponseParser parser = new JsonResponseParser(Connection);
            parser.h(false);
            ConnectionProperties mappings = new ConnectionProperties();
            // Maps the jobReference jobId and location in the response onto the JobId and Region
            // names.
            mappings.h("/json/job/jobReference/jobId", "JobId");
            mappings.h("/json/job/jobReference/location", "Region");
            try
            {
                response = sender.r(session, "POST");
                parser.f(response, mappings, "/job", true);
            }
            finally
            {
                // The session is closed even if sending or parsing throws.
                session.Z();
            }
        }
    }
}
