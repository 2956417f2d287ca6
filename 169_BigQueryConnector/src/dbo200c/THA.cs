/*
 * Turns record batches carried in incoming messages into rows of string cells, appends them to a
 * batch obtained from target, and hands full batches back through target.F. Yf decodes each
 * message with TJA against schema, then walks the columns in order while nodeIndex moves through
 * the skipCounts, leafCounts and leafFlags arrays, so b, x and T must be called before the first
 * message. Scalar kinds become one cell each, and kinds 12 and 13 become JSON text through
 * WriteJson; when flattenObjects is on, kind 13 is instead spread over one cell per leaf through
 * AppendValue. A failure, or a message that yields zero rows, sets stopped and reports to
 * target.J, after which later messages are ignored; Cl passes on a partly filled batch.
 */
using System;

namespace dbo200c
{
    internal sealed class THA : THI
    {
        /// <summary>
        /// -1 means no limit; otherwise Yf clamps each message's row count to maxRows minus
        /// rowCount.
        /// </summary>
        private int maxRows;

        /// <summary>
        /// Checked once per message: when batch.UK() is at least this value, the batch goes to
        /// target.F and the next message requests a fresh one. Defaults to 10000.
        /// </summary>
        private int batchSize;

        /// <summary>
        /// When true (the default), kind 13 columns are spread into separate cells by AppendValue
        /// instead of becoming one JSON cell.
        /// </summary>
        private bool flattenObjects;

        /// <summary>
        /// Per-entry jump added to nodeIndex when a column or member is emitted as nulls, so the
        /// entries of all its nested members are passed over in one step.
        /// </summary>
        private int[] skipCounts;

        /// <summary>
        /// Per-entry number of null cells added when that entry's value is missing or skipped;
        /// together with skipCounts it keeps each row at a fixed cell count.
        /// </summary>
        private int[] leafCounts;

        /// <summary>
        /// Per-entry switch read for kind 12: false forces null cells instead of JSON text.
        /// </summary>
        private bool[] leafFlags;

        private TcN target;

        private TJZ schema;

        /// <summary>
        /// Created lazily from target.v() and set back to null after target.F(), so rows from
        /// several messages can collect in one batch.
        /// </summary>
        private Nkw<fwx> batch;

        private THw jsonWriter;

        /// <summary>
        /// Rows accepted so far across all messages, counted after the maxRows clamp.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// Set by Fail; Yf returns at once while it is true.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// Reused by WriteJson for kind 5 text; J(0) is called on it before each use.
        /// </summary>
        private fJk buffer;

        /// <summary>
        /// Cursor into skipCounts, leafCounts and leafFlags; it restarts at 1 for each message, so
        /// index 0 of those arrays is never read here.
        /// </summary>
        private int nodeIndex;

        /// <summary>
        /// Only target and schema come from the caller; the three per-entry arrays stay null until
        /// b, x and T are called, and the limits can be changed through YQ, YN and YV.
        /// </summary>
        internal THA(TcN rowTarget, TJZ arrowSchema)

        {
            target = rowTarget;
            schema = arrowSchema;
            maxRows = -1;
            rowCount = 0;
            flattenObjects = true;
            stopped = false;
            jsonWriter = new THw();
            batchSize = 10000;
            buffer = new fJk();
        }

        /// <summary>
        /// Yf calls this with null when a message yields zero rows, so target.J receives null for
        /// that stop and the caught exception for any failure.
        /// </summary>
        private void Fail(System.Exception error)
        {
            stopped = true;
            target.J(error);
        }

        /// <summary>
        /// Sets maxRows; -1 leaves the row count unlimited.
        /// </summary>
        public void YQ(int value)
        {
            maxRows = value;
        }

        public void YN(int value)
        {
            batchSize = value;
        }

        public void YV(bool value)
        {
            flattenObjects = value;
        }

        public void b(int[] value)
        {
            skipCounts = value;
        }

        public void x(int[] value)
        {
            leafCounts = value;
        }

        public void T(bool[] value)
        {
            leafFlags = value;
        }

        /// <summary>
        /// Handles one message: reads a header with reader.v and a record batch with reader.c, adds
        /// the new rows to batch, and then fills them column by column, not row by row. Each
        /// column's loop reaches the new rows through batch.th(k + offset).
        /// </summary>
        public void Yf(THH message)
        {
            // Messages arriving after a failure or after the row limit are dropped.
            if (stopped)
            {
                return;
            }
            try
            {
                TLH response = message.r<TLH>();
                byte[] array = response.W.T.H();
                TJA reader = new TJA(array);
                TJq header = reader.v();
                TJm recordBatch = reader.c(header.F(), header.d(), header.H(), schema);
                // The value read from column 0 serves as the row count for every column.
                int rows = recordBatch.o(0).v();
                // Example: maxRows 25 and rowCount 20 clamp a 10-row batch to 5; the next message
                // then computes 0 and stops.
                if (maxRows != -1)
                {
                    rows = Math.Min(rows, maxRows - rowCount);
                }
                // Zero rows, from an empty batch or an exhausted limit, end the stream through
                // Fail(null).
                if (rows == 0)
                {
                    this.Fail(null);
                }
                else
                {
                    // The batch stays open across messages until the size check below hands it on.
                    if (batch == null)
                    {
                        batch = target.v();
                    }
                    int columns = recordBatch.F();
                    // offset is batch.UK() before this message's rows are added, so k + offset
                    // addresses only the rows added here. Example: with 3 rows left from earlier
                    // messages, row k of this message is batch.th(k + 3).
                    int offset = batch.UK();
                    for (int i = 0; i < rows; i++)
                    {
                        fwx newRow = new fwx(columns);
                        batch.Add(newRow);
                    }
                    // Every message starts again at the first column's entry.
                    nodeIndex = 1;
                    for (int column = 0; column < columns; column++)
                    {
                        TeZ vector = recordBatch.o(column);
                        TJL field = schema.r(column);
                        // Each case must move nodeIndex past exactly the entries it used, or later
                        // columns read the wrong counts and flags. Kinds not listed fall out of
                        // the switch with no cell added and nodeIndex unchanged.
                        switch (field.I())
                        {
                            case 1:
                                {
                                    // A whole column of kind 1 gives each row
                                    // leafCounts[nodeIndex] nulls, and nodeIndex then jumps by
                                    // skipCounts[nodeIndex].
                                    int nullCount = leafCounts[nodeIndex];
                                    for (int k = 0; k < rows; k++)
                                    {
                                        fwx row = batch.th(k + offset);
                                        for (int l = 0; l < nullCount; l++)
                                        {
                                            row.Add(null);
                                        }
                                    }
                                    nodeIndex += skipCounts[nodeIndex];
                                    break;
                                }
                            case 2:
                            case 3:
                            case 7:
                                {
                                    // A null cell stays null; any other value is stored through
                                    // ToString.
                                    for (int k = 0; k < rows; k++)
                                    {
                                        object cell = vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (cell == null)
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            row.Add(cell.ToString());
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 4:
                                // Kind 4 adds no cell but still uses up one entry.
                                nodeIndex++;
                                break;
                            case 5:
                                {
                                    for (int k = 0; k < rows; k++)
                                    {
                                        // The value is cast straight to string; a value of another
                                        // type throws and ends the stream through Fail.
                                        string text = (string)vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (text == null)
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            row.Add(text);
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 6:
                                {
                                    // Booleans are stored as the lowercase text "true" or "false".
                                    for (int k = 0; k < rows; k++)
                                    {
                                        object cell = vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (cell == null)
                                        {
                                            row.Add(null);
                                        }
                                        else if ((bool)cell)
                                        {
                                            row.Add("true");
                                        }
                                        else
                                        {
                                            row.Add("false");
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 8:
                                {
                                    for (int k = 0; k < rows; k++)
                                    {
                                        object cell = vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (cell == null)
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            // Example: 3 becomes "259200"; the multiplication is
                                            // done in int.
                                            row.Add((86400 * (int)cell).ToString());
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 9:
                                {
                                    for (int k = 0; k < rows; k++)
                                    {
                                        object cell = vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (cell == null)
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            // Example: 7 becomes "70".
                                            row.Add((10 * (long)cell).ToString());
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 10:
                                {
                                    for (int k = 0; k < rows; k++)
                                    {
                                        object cell = vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        if (cell == null)
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            // Integer division truncates toward zero: 2500000
                                            // gives "2" and -1500000 gives "-1".
                                            row.Add(((long)cell / 1000000L).ToString());
                                        }
                                    }
                                    nodeIndex++;
                                    break;
                                }
                            case 12:
                                {
                                    // Each row restarts at the column's entry, so every row reads
                                    // the same flags and counts.
                                    int start = nodeIndex;
                                    for (int k = 0; k < rows; k++)
                                    {
                                        nodeIndex = start;
                                        Nkw<object> items = (Nkw<object>)vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        // A false leafFlags entry or a null value gives leafCounts
                                        // nulls and skips the subtree's entries; otherwise the
                                        // value becomes one JSON cell and uses one entry.
                                        if (!leafFlags[nodeIndex] || items == null)
                                        {
                                            int nullCount = leafCounts[nodeIndex];
                                            nodeIndex += skipCounts[nodeIndex];
                                            for (int l = 0; l < nullCount; l++)
                                            {
                                                row.Add(null);
                                            }
                                        }
                                        else
                                        {
                                            // Each row's JSON is produced between jsonWriter.a()
                                            // and jsonWriter.v(), so no text carries over from the
                                            // previous row.
                                            jsonWriter.a();
                                            this.WriteJson(field, false, items);
                                            string json = jsonWriter.v();
                                            // An output of exactly "[]" is stored as null rather
                                            // than as text.
                                            if (json.Equals("[]"))
                                            {
                                                row.Add(null);
                                            }
                                            else
                                            {
                                                row.Add(json);
                                            }
                                            nodeIndex++;
                                        }
                                    }
                                    break;
                                }
                            case 13:
                                {
                                    int start = nodeIndex;
                                    for (int k = 0; k < rows; k++)
                                    {
                                        nodeIndex = start;
                                        Nkw<object> members = (Nkw<object>)vector.sN(k);
                                        fwx row = batch.th(k + offset);
                                        // Flattened: nodeIndex first steps past the record's own
                                        // entry. AppendValue then adds cells for each member,
                                        // matching each one to the child field at the same
                                        // position through field.r(memberIndex).
                                        if (flattenObjects)
                                        {
                                            nodeIndex++;
                                            int memberIndex = 0;
                                            fwL<object> enumerator = members.d();
                                            try
                                            {
                                                while (enumerator.MoveNext())
                                                {
                                                    object member = enumerator.Current;
                                                    this.AppendValue(field.r(memberIndex), member, row);
                                                    memberIndex++;
                                                }
                                            }
                                            finally
                                            {
                                                if (enumerator != null)
                                                {
                                                    ((IDisposable)enumerator).Dispose();
                                                }
                                            }
                                            // continue skips the JSON branch for this row.
                                            continue;
                                        }
                                        // Not flattened: the whole value becomes one JSON cell,
                                        // and "{}" is stored as null.
                                        jsonWriter.a();
                                        this.WriteJson(field, false, members);
                                        string json = jsonWriter.v();
                                        if (json.Equals("{}"))
                                        {
                                            row.Add(null);
                                        }
                                        else
                                        {
                                            row.Add(json);
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                    rowCount += rows;
                    // The check runs once per message, so a batch can go past batchSize by up to
                    // one message's rows. Example: batchSize 10000 with 6000-row messages hands on
                    // a 12000-row batch.
                    if (batch.UK() >= batchSize)
                    {
                        target.F();
                        // Dropping the reference makes the next message request a new batch from
                        // target.v().
                        batch = null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a failed cast of an unexpected cell value, stops
                // processing and is reported through Fail.
                this.Fail(ex);
            }
        }

        /// <summary>
        /// Hands on the last partly filled batch; nothing is sent when no batch exists or
        /// batch.UK() is zero.
        /// </summary>
        public void Cl()
        {
            if (batch != null && batch.UK() > 0)
            {
                target.F();
            }
        }

        /// <summary>
        /// Adds the cells for one member of a flattened kind 13 value and moves nodeIndex past that
        /// member's entries. Nested kind 13 members recurse, so a row's cells come out in leaf
        /// order.
        /// </summary>
        private void AppendValue(TJL field, object value, fwx row)
        {
            // A null member, or a kind 1 field, adds leafCounts nulls and skips the member's whole
            // subtree. Example: with leafCounts 3 and skipCounts 4 at nodeIndex, three nulls are
            // added and nodeIndex moves forward by 4.
            if (value == null || field.I() == 1)
            {
                int num = leafCounts[nodeIndex];
                nodeIndex += skipCounts[nodeIndex];
                for (int i = 0; i < num; i++)
                {
                    row.Add(null);
                }
                return;
            }
            switch (field.I())
            {
                case 2:
                case 3:
                case 7:
                    row.Add(value.ToString());
                    nodeIndex++;
                    break;
                // Uses up one entry without adding a cell, as in Yf.
                case 4:
                    nodeIndex++;
                    break;
                case 5:
                    row.Add((string)value);
                    nodeIndex++;
                    break;
                case 6:
                    if ((bool)value)
                    {
                        row.Add("true");
                    }
                    else
                    {
                        row.Add("false");
                    }
                    nodeIndex++;
                    break;
                case 8:
                    row.Add((86400 * (int)value).ToString());
                    nodeIndex++;
                    break;
                case 9:
                    row.Add((10 * (long)value).ToString());
                    nodeIndex++;
                    break;
                case 10:
                    row.Add(((long)value / 1000000L).ToString());
                    nodeIndex++;
                    break;
                case 12:
                    {
                        // As in Yf, a false leafFlags entry gives null cells; otherwise the value
                        // becomes one JSON cell, and "[]" is stored as null.
                        int num = leafCounts[nodeIndex];
                        if (!leafFlags[nodeIndex])
                        {
                            nodeIndex += skipCounts[nodeIndex];
                            for (int i = 0; i < num; i++)
                            {
                                row.Add(null);
                            }
                            break;
                        }
                        jsonWriter.a();
                        this.WriteJson(field, false, value);
                        string text = jsonWriter.v();
                        if (text.Equals("[]"))
                        {
                            row.Add(null);
                        }
                        else
                        {
                            row.Add(text);
                        }
                        nodeIndex++;
                        break;
                    }
                case 13:
                    {
                        // Steps past the nested record's own entry before its members are handled.
                        nodeIndex++;
                        Nkw<object> members = (Nkw<object>)value;
                        int memberIndex = 0;
                        fwL<object> enumerator = members.d();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                object member = enumerator.Current;
                                this.AppendValue(field.r(memberIndex), member, row);
                                memberIndex++;
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        break;
                    }
                // Unlike Yf, an unlisted kind throws Bu here, and Yf catches it and passes it to
                // Fail.
                default:
                    throw new Bu
                    (
                        "BigQuery",
                        "Arrow type " + field.I() + " is not supported"
                    );
            }
        }

        /// <summary>
        /// Writes value into jsonWriter according to field.I(), recursing through kinds 12 and 13.
        /// named decides whether field.w() or null is passed as the key: members inside kind 13 are
        /// written named, and items inside kind 12 unnamed.
        /// </summary>
        private void WriteJson(TJL field, bool named, object value)
        {
            switch (field.I())
            {
                case 1:
                    {
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, "null");
                        break;
                    }
                case 2:
                case 3:
                case 7:
                    {
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, ((value == null) ? "null" : value.ToString()));
                        break;
                    }
                case 4:
                    {
                        // Kind 4 writes nothing at all, not even a key.
                        break;
                    }
                case 5:
                    {
                        string key = named ? field.w() : null;
                        if (value != null)
                        {
                            // The shared buffer goes through J(0) and is then filled by DZ.iq; its
                            // ToString becomes the written value.
                            buffer.J(0);
                            DZ.iq((string)value, true, buffer);
                        }
                        jsonWriter.v(key, ((value == null) ? "null" : buffer.ToString()));
                        break;
                    }
                case 6:
                    {
                        string targetString;
                        if (value == null)
                        {
                            targetString = "null";
                        }
                        else if ((bool)value)
                        {
                            targetString = "true";
                        }
                        else
                        {
                            targetString = "false";
                        }
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, targetString);
                        break;
                    }
                case 8:
                    {
                        // The value is multiplied by 86400 before BA.I, and the result is written
                        // in quotes with the format "yyyy-MM-dd".
                        BA date = BA.I((long)(86400 * (int)value), false);
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, "\"" + date.Ae("yyyy-MM-dd") + "\"");
                        break;
                    }
                case 9:
                    {
                        // The value is divided by 1000000 before BA.I, and the result is written
                        // in quotes as formatted by Ae("").
                        BA date = BA.I((long)value / 1000000L, false);
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, "\"" + date.Ae("") + "\"");
                        break;
                    }
                case 10:
                    {
                        // Uses the same division as kind 9, but the text comes from BA's ToString.
                        BA date = BA.I((long)value / 1000000L, false);
                        string key = named ? field.w() : null;
                        jsonWriter.v(key, "\"" + date.ToString() + "\"");
                        break;
                    }
                case 12:
                    {
                        // When named, the key is written first through jsonWriter.v with a null
                        // value, and the items follow between n() and F().
                        if (named)
                        {
                            jsonWriter.v(field.w(), null);
                        }
                        jsonWriter.n();
                        Nkw<object> items = (Nkw<object>)value;
                        fwL<object> enumerator = items.d();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                object item = enumerator.Current;
                                // Every item uses the first child field, field.r(0).
                                TJL itemField = field.r(0);
                                this.WriteJson(itemField, false, item);
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        jsonWriter.F();
                        break;
                    }
                case 13:
                    {
                        // When named, the key is written first; the members follow between b() and
                        // d(), each under its own key and taking the child field at the same
                        // position.
                        if (named)
                        {
                            jsonWriter.v(field.w(), null);
                        }
                        jsonWriter.b();
                        Nkw<object> members = (Nkw<object>)value;
                        int memberIndex = 0;
                        fwL<object> enumerator = members.d();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                object member = enumerator.Current;
                                TJL memberField = field.r(memberIndex);
                                this.WriteJson(memberField, true, member);
                                memberIndex++;
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        jsonWriter.d();
                        break;
                    }
                default:
                    throw new Bu
                    (
                        "BigQuery",
                        "Arrow type " + field.I() + " is not supported"
                    );
            }
        }
    }
}
