/*
 * Builds and sequences the frontend messages a database client sends over its wire protocol.
 * Handler classes (ObW, ObG, Obb) pick the next message from the one just sent and the one just
 * received, and Obl picks the first message for a bind-and-execute. OFH subclasses each serialize
 * one message body in bK, which OFH.BuildMessage frames with a length and optionally a type byte.
 * Bulk-load classes (OFu, OFV and ObG's static formatters) turn rows of values into text, either
 * as comma-separated SQL literals or as CSV lines queued for a COPY FROM STDIN command.
 * Authentication messages derive their bodies from connection settings, a server salt or nonce, or
 * a YJz command.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace frp240r
{
    /// <summary>
    /// Handles a prepare for a YTu command: it sends an OFG first, then chooses an optional OFF and
    /// finally an OFW depending on the last message sent.
    /// </summary>
    internal sealed class ObW : Obi<YTu>
    {
        protected internal override OFH Dm(YTu command)
        {
            // The OFG constructor takes query text, parameters and statement name in that order,
            // so k() supplies the text, h() the parameters and O() the name that later messages
            // refer to.
            OFH message = new OFG(command.k(), command.h(), command.O());
            return message;
        }
        protected internal override OFH Fo(YTu command, OFH sent, OGr received)
        {
            OFH next;
            // A backend message of type C ends the exchange with the shared OFH.R, whose TH
            // returns null, so no bytes are produced. Every other reply goes to the base handler.
            if (received.AK().W(BackendMessageType.C))
            {
                next = OFH.R;
            }
            else
            {
                next = base.Fo(command, sent, received);
            }
            return next;
        }
        protected internal override OFH Tp(YTu command, OFH sent)
        {
            OFH next;
            // After the OFG is sent, an OFF for the statement (isPortal false, named O()) is
            // inserted only when command.a() or command.n().ew() holds. So the sequence is either
            // OFG, OFF, OFW or OFG, OFW.
            if (sent.AK().W(FrontendMessageType.l))
            {
                if (command.a() || command.n().ew())
                {
                    next = new OFF(false, command.O());
                }
                else
                {
                    next = new OFW();
                }
            }
            else if (sent.AK().W(FrontendMessageType.X))
            {
                // This matches only messages typed X. OFz also derives from OFF but reports type
                // b, so it does not reach this branch.
                next = new OFW();
            }
            else
            {
                next = base.Tp(command, sent);
            }
            return next;
        }

        public override string ToString()
        {
            string text = "Prepare query";
            return text;
        }
    }

    /// <summary>
    /// Chooses the first message of a bind-and-execute. When u() is false it sends an OFb built
    /// from portal I(), statement O() and parameters h(). Otherwise it sends only an OFS for portal
    /// I().
    /// </summary>
    internal sealed class Obl : ObN
    {
        protected internal override OFH DS(YTu command)
        {
            OFH message;
            if (!u())
            {
                message = new OFb(command.I(), command.O(), command.h());
            }
            else
            {
                message = new OFS(command.I());
            }
            return message;
        }

        public override string ToString()
        {
            string text = "Bind and exec with parameters";
            return text;
        }
    }

    /// <summary>
    /// Streams copy data for a YTK command as string chunks. Each chunk becomes an OSJ, and one OST
    /// follows when the command runs out of data. The static helpers format a row of values into
    /// SQL literal text or a CSV line.
    /// </summary>
    internal sealed class ObG : Obi<YTK>
    {
        /// <summary>
        /// This is a one-way flag. Once it is set, NextMessage returns null, so each instance sends
        /// its OST at most once.
        /// </summary>
        private bool copyDone;
        private OFH NextMessage(YTK command)
        {
            OFH message;
            if (copyDone)
            {
                message = null;
            }
            else
            {
                // A null from eU() marks the end of data. The flag is raised before the OST is
                // returned, so the next call yields null instead of a second terminator.
                string data = command.eU();
                if (data != null)
                {
                    message = new OSJ(data);
                }
                else
                {
                    copyDone = true;
                    message = new OST();
                }
            }
            return message;
        }

        /// <summary>
        /// Formats values as SQL literals: single quotes are doubled, items are joined with commas,
        /// null is written as the word null, and no format string is applied. Backslash doubling
        /// stays possible, and TOu values are numbered through the supplied collector.
        /// </summary>
        public static OKc n(ObG.uN parameters, OGV formatter, OKc builder, JMJ<object> values)
        {
            OKc result = x(parameters, formatter, builder, values, "'", "''", ",", null, false, "null");
            return result;
        }
        /// <summary>
        /// Formats a CSV line: no parameter collector is passed and backslashes are never doubled.
        /// The caller chooses the format string, the text for null and the separator.
        /// </summary>
        public static OKc t(OGV formatter, OKc builder, JMJ<object> values, string format, string nullText, string separator)
        {
            OKc result = x(null, formatter, builder, values, "'", "''", separator, format, true, nullText);
            return result;
        }
        /// <summary>
        /// Writes each value in order, with the separator before every item except the first. A TOu
        /// is registered with parameters and written as $ followed by the number f returns. A null
        /// writes nullText. OTV and byte[] values go to formatter.R with no quoting. Any other
        /// value is formatted, escaped, and then quoted only when OGV.k(value) holds. The builder
        /// passed in is returned.
        /// </summary>
        public static OKc x(ObG.uN parameters, OGV formatter, OKc builder, JMJ<object> values, string quote, string escapedQuote, string separator, string format, bool skipBackslashEscape, string nullText)
        {
            bool written = false;
            // This is read once before the loop and applies only to quoted values. NUL characters
            // in unquoted text are left in place.
            bool stripNulls = formatter.ev();
            OHz<object> items = values.B();
            try
            {
                while (items.MoveNext())
                {
                    object value = items.Current;
                    if (written)
                    {
                        builder.NH(separator);
                    }
                    written = true;
                    if (value is TOu)
                    {
                        int index = parameters.f((TOu)value);
                        builder.NH("$").NH((object)index);
                    }
                    else if (value == null)
                    {
                        builder.NH(nullText);
                    }
                    else if (value is OTV || value is byte[])
                    {
                        formatter.R(value, builder);
                    }
                    else
                    {
                        string text = formatter.M(value, (OKc)null, format);
                        // Quote escaping runs before backslash doubling. For example, with both
                        // active, a'b\c becomes a''b\\c: the added quote is not affected, and each
                        // backslash is doubled exactly once.
                        text = text.Replace(quote, escapedQuote);
                        if (Olc.K && !skipBackslashEscape)
                        {
                            text = text.Replace("\\", "\\\\");
                        }
                        // Only values that OGV.k accepts are wrapped in the quote string. Other
                        // formatted values, such as those k rejects, are written bare after the
                        // same escaping.
                        if (OGV.k(value))
                        {
                            builder.NH(quote);
                            if (stripNulls)
                            {
                                text = text.Replace("\0", "");
                            }
                            builder.NH(text);
                            builder.NH(quote);
                        }
                        else
                        {
                            builder.NH(text);
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed in finally, so it is released even when a formatter
                // call throws partway through a row.
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }
            return builder;
        }
        protected internal override OFH Tp(YTK command, OFH sent)
        {
            // After a message of type G is sent, this returns null so nothing more goes out until
            // a reply arrives. After any other message it sends the next chunk, or the OST, or
            // null once done.
            OFH next = (sent.AK().W(FrontendMessageType.G) ? null : NextMessage(command));
            return next;
        }
        protected internal override OFH Fo(YTK command, OFH sent, OGr received)
        {
            // Each backend message of type S pulls the next chunk. Any other reply is handled by
            // the base class.
            OFH next = (received.AK().W(BackendMessageType.S) ? NextMessage(command) : base.Fo(command, sent, received));
            return next;
        }
        public override string ToString()
        {
            string text = "Run bulk query";
            return text;
        }

        /// <summary>
        /// Collects the parameters met while formatting, in order of appearance.
        /// </summary>
        public sealed class uN
        {
            public int f(TOu parameter)
            {
                // Nothing is deduplicated: the same TOu met twice is added twice and gets two
                // different numbers.
                parameters.Add(parameter);
                int count = parameters.Ty();
                return count;
            }
            public JMJ<TOu> t()
            {
                // This returns the collector's own list instance, so later calls to f keep
                // changing what the caller holds.
                JMJ<TOu> result = parameters;
                return result;
            }

            private JMJ<TOu> parameters = new JMJ<TOu>();
        }
    }

    /// <summary>
    /// Streams copy data for a YTM command as byte chunks, using the same pattern as ObG: one OSd
    /// per chunk from a(), then one OST, then null.
    /// </summary>
    internal sealed class Obb : Obi<YTM>
    {
        /// <summary>
        /// This is internal, so other code in the assembly can read or preset it. When it is true
        /// before the first call, no data or OST is sent at all.
        /// </summary>
        internal bool dto;
        private OFH NextMessage(YTM command)
        {
            OFH message;
            if (dto)
            {
                message = null;
            }
            else
            {
                byte[] data = command.a();
                if (data != null)
                {
                    // OSd sends the chunk bytes unchanged as its body, with message type C.
                    message = new OSd(data);
                }
                else
                {
                    dto = true;
                    message = new OST();
                }
            }
            return message;
        }
        protected internal override OFH Tp(YTM command, OFH sent)
        {
            OFH next = (sent.AK().W(FrontendMessageType.G) ? null : NextMessage(command));
            return next;
        }
        protected internal override OFH Fo(YTM command, OFH sent, OGr received)
        {
            OFH next = (received.AK().W(BackendMessageType.S) ? NextMessage(command) : base.Fo(command, sent, received));
            return next;
        }
        public override string ToString()
        {
            string text = "Run Copy From";
            return text;
        }
    }

    /// <summary>
    /// A bulk handler that differs from its base only in building YdT batches.
    /// </summary>
    internal sealed class ObF : Oll
    {
        protected internal ObF(OSW connection) : base(connection)
        {
        }
        protected internal override OGd GD(int batchSize, JMJ<JMJ<object>> rows, OGV formatter, OSW connection)
        {
            OGd batch = new YdT(batchSize, rows, formatter, connection);
            return batch;
        }
    }

    /// <summary>
    /// A bulk handler that builds YdO batches, always passes true as FT's flag, and runs each batch
    /// through its own Ozz statement.
    /// </summary>
    internal sealed class ObS : Oll
    {
        protected internal ObS(OSW connection) : base(connection)
        {
        }
        protected internal override OGd GD(int batchSize, JMJ<JMJ<object>> rows, OGV formatter, OSW connection)
        {
            OGd batch = new YdO(batchSize, rows, formatter, connection);
            return batch;
        }
        protected internal override void FT(JbN table, TOV parameters, bool flag)
        {
            // The caller's flag is ignored, so rows built through this handler always take the
            // base path with flag set to true.
            base.FT(table, parameters, true);
        }
        protected internal override void Tm(OGd batch, OGV formatter)
        {
            // A new Ozz is created per batch from batch.x(), the formatter and a(). It is then
            // given batch.W() through a and run through JA, in that order.
            Ozz statement = new Ozz(batch.x(), false, formatter, a());
            statement.a(batch.W(), 0, false);
            statement.JA();
        }
    }

    /// <summary>
    /// A first-in first-out list of strings. W reads the head without removing it, k removes the
    /// head without returning it, and V returns the count. Queue.Peek and Queue.Dequeue throw
    /// InvalidOperationException when the queue is empty.
    /// </summary>
    internal class Obz
    {
        public void B(string item)
        {
            this.items.Enqueue(item);
        }
        public void k()
        {
            this.items.Dequeue();
        }
        public string W()
        {
            string item = this.items.Peek();
            return item;
        }
        public int V()
        {
            int count = this.items.Count;
            return count;
        }

        private System.Collections.Generic.Queue<string> items = new System.Collections.Generic.Queue<string>();
    }

    /// <summary>
    /// A bulk handler that turns each set of column values into a row object and builds YdY batches
    /// over the same columns.
    /// </summary>
    internal sealed class OFY : OlP<Olz>
    {
        private JFY<JbG> columns;
        private JFY<Tdc> values;
        /// <summary>
        /// The same columns list goes to the base class and to this field, and the values list
        /// drives FT row building.
        /// </summary>
        protected internal OFY(OSW connection, JFY<JbG> columns, JFY<Tdc> values) : base(connection, columns)
        {
            this.columns = columns;
            this.values = values;
        }
        protected internal override Olz GH(int batchSize, JMJ<JMJ<object>> rows, OGV formatter, OSW connection)
        {
            Olz batch = new YdY(batchSize, columns, rows, formatter, connection);
            return batch;
        }
        /// <summary>
        /// Builds one row with exactly one entry per Tdc, in the order of values. Entries for which
        /// L() holds are resolved through Y with the given parameters and flag. The others take the
        /// literal from Cw(), or null when Cw() is null. The finished row is handed to B once.
        /// </summary>
        protected internal override void FT(JbN table, TOV parameters, bool flag)
        {
            JMJ<object> row = new JMJ<object>();
            JFV<Tdc> items = values.P();
            try
            {
                while (items.MoveNext())
                {
                    Tdc item = items.Current;
                    object value;
                    if (item.L())
                    {
                        value = this.Y(item, parameters, flag);
                    }
                    else
                    {
                        TdM literal = item.Cw();
                        // A missing literal becomes a null entry rather than being skipped, so the
                        // row keeps its length aligned with the columns.
                        value = literal == null ? null : literal.n();
                    }
                    row.Add(value);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }
            B(row);
        }
        protected internal override JFY<JbG> He(JbN table)
        {
            // This returns null for every table.
            JFY<JbG> result = null;
            return result;
        }
    }

    /// <summary>
    /// A bulk handler that keeps no per-row results. TU does nothing, To always returns false, and
    /// one stored exception decides the result reported for every index.
    /// </summary>
    internal sealed class OFu : OlG
    {
        private Exception error;
        public OFu(OSW connection) : base(connection)
        {
            // connection.De(cJ.c()) runs once, when the handler is constructed.
            connection.De(cJ.c());
        }
        protected internal override OGd GD(int batchSize, JMJ<JMJ<object>> rows, OGV formatter, OSW connection)
        {
            OGd batch = new OFV(batchSize, rows, formatter, connection);
            return batch;
        }
        protected internal override void TU(OGd batch, OGV formatter)
        {
        }
        protected internal override bool To(OGd batch, OGV formatter)
        {
            bool result = false;
            return result;
        }
        protected internal override void Fb(int start, int count, Exception exception)
        {
            // start and count are ignored, and a later call overwrites an earlier exception, so
            // only the last one is kept.
            error = exception;
        }
        public override int Hv(int index)
        {
            // This gives 1 for any index until an exception has been recorded, and 0 for every
            // index after that. HA returns that same exception for all indexes.
            int affected = (error != null ? 0 : 1);
            return affected;
        }
        public override Exception HA(int index)
        {
            Exception result = error;
            return result;
        }
    }

    /// <summary>
    /// Builds a COPY ... FROM STDIN command in CSV mode. While building it, the batch's rows are
    /// turned into text lines and queued for the YTK command it creates.
    /// </summary>
    internal sealed class OFV : OGd
    {
        /// <summary>
        /// A new queue is created on each Z call. It stays null until Z runs, so FC should follow
        /// Z.
        /// </summary>
        private Queue<string> pendingRows;
        public OFV(int batchSize, JMJ<JMJ<object>> rows, OGV formatter, OSW connection) : base(batchSize, rows, formatter, connection)
        {
        }
        protected internal override string vU()
        {
            string text = base.vU();
            return text;
        }
        protected internal override string vH()
        {
            string text = "COPY ";
            return text;
        }
        protected internal override string vD()
        {
            // In SQL, QUOTE '''' names a single quote character, which matches the quote string
            // ObG.t escapes with. The delimiter is the same comma that is passed to QueueRows.
            string text = " FROM STDIN WITH DELIMITER '" + Delimiter + "' QUOTE '''' CSV";
            return text;
        }
        protected internal override OKc Z(int batchSize, JMJ<JMJ<object>> rows, string table, JFY<JbG> columns, OGV formatter)
        {
            OKc sql = base.Z(batchSize, rows, table, columns, formatter);
            // The null marker is the first ten characters of vo() with any hyphens removed. For
            // example, an input starting 1a2b-3c4d- gives 1a2b3c4d. Substring throws
            // ArgumentOutOfRangeException if vo() is shorter than ten characters.
            string nullMarker = vo().Substring(0, 10).Replace("-", "");
            // The same marker is written for null values in QueueRows, so the server reads those
            // fields back as NULL rather than as text.
            sql.NH(" NULL AS '").NH(nullMarker).NH("'");
            pendingRows = new Queue<string>();
            QueueRows(rows, formatter, nullMarker, Delimiter);
            return sql;
        }
        private void QueueRows(JMJ<JMJ<object>> rows, OGV formatter, string nullText, string separator)
        {
            OKc line = new OKc();
            for (int index = 0; index < rows.Ty(); index++)
            {
                JMJ<object> row = rows.XC(index);
                // ObG.t writes a null as the marker without quotes, doubles quotes in text values,
                // and applies TimestampFormat to values that take a format.
                line = ObG.t(formatter, line, row, TimestampFormat, nullText, separator);
                line.NH(RowTerminator);
                // Each row becomes its own queued string ending in RowTerminator, so a single
                // queue entry never holds more than one row.
                pendingRows.Enqueue(line.ToString());
                line.j(0);
                // The row's slot is set to null and the row is cleared once its line is queued,
                // and the whole list is cleared at the end. The caller's rows collection is empty
                // after this returns.
                rows.W(index, (JMJ<object>)null);
                row.Clear();
            }
            rows.Clear();
            // After the loop, the builder's text is queued once more only when line.O() is
            // positive.
            if (line.O() > 0)
            {
                pendingRows.Enqueue(line.ToString());
            }
        }
        protected internal override YJS FC(YTX statement, bool first, bool last)
        {
            // The queued lines are handed to the new YTK command together with x(), V() and this
            // batch.
            YJS command = new YTK(first, last, x(), pendingRows, V(), this);
            return command;
        }

        private static char RowTerminator = '\n';
        private static string Delimiter = ",";
        /// <summary>
        /// This gives three fractional-second digits and an offset written as hours and minutes
        /// with a sign, for example +02:00.
        /// </summary>
        private static string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
    }

    /// <summary>
    /// Base class for frontend messages. Subclasses report their type through AK and add body parts
    /// in bK, and BuildMessage frames those parts. TH ignores the buffer it receives.
    /// </summary>
    internal abstract class OFH : OGc
    {
        /// <summary>
        /// Implementations append their body parts and return the total number of bytes they added.
        /// BuildMessage sizes the output array from this count, so it has to match the bytes
        /// actually added.
        /// </summary>
        protected internal abstract int bK(JMJ<byte[]> parts, YJS command);
        protected internal override byte[] TH(byte[] buffer, YJS command)
        {
            byte[] message = BuildMessage(command);
            return message;
        }
        private bool HasTypeByte()
        {
            // The type byte is written whenever AK().f(0) is false.
            bool result = !(this.AK()).f(0);
            return result;
        }
        private byte[] BuildMessage(YJS command)
        {
            JMJ<byte[]> parts = new JMJ<byte[]>();
            int length = this.bK(parts, command);
            // The length value counts its own four bytes plus the body, but not the type byte. For
            // an OFW, whose body is 0, this gives 4, and the array has 5 bytes when a type byte
            // leads.
            length += 4;
            Y(parts, t(length));
            int offset = 0;
            byte[] message;
            // The type byte goes at index 0, and the parts are then copied from offset 1. Without
            // a type byte, copying starts at 0.
            if (HasTypeByte())
            {
                message = new byte[length + 1];
                message[0] = this.AK().d();
                offset = 1;
            }
            else
            {
                message = new byte[length];
            }
            OHz<byte[]> items = parts.B();
            try
            {
                // Parts are copied back to back in list order, with no gaps.
                while (items.MoveNext())
                {
                    byte[] part = items.Current;
                    OHr.a(part, 0, message, offset, part.Length);
                    offset += part.Length;
                }
            }
            finally
            {
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }
            return message;
        }
        protected internal int s(JMJ<byte[]> parts, string text)
        {
            // This is n with terminate set to true, so x is always appended after the text.
            int length = n(parts, text, true);
            return length;
        }
        /// <summary>
        /// No text bytes are added when cJ.vm(text) holds. Otherwise the bytes come from q(text),
        /// or are x for a null text. When terminate is true, x is appended afterwards. The return
        /// value is the sum of what u reports.
        /// </summary>
        protected internal int n(JMJ<byte[]> parts, string text, bool terminate)
        {
            int length = 0;
            if (!cJ.vm(text))
            {
                byte[] bytes = (text == null ? x : q(text));
                length += u(parts, bytes);
            }
            if (terminate)
            {
                length += u(parts, x);
            }
            return length;
        }
        protected internal override string Dy(YJS command)
        {
            string text = command.q();
            return text;
        }

        /// <summary>
        /// A shared OFK instance. Its TH returns null, and ObW returns it to signal that nothing
        /// more is to be sent.
        /// </summary>
        public static OFH R = new OFK();
    }

    /// <summary>
    /// A message of type K with an empty body. TH is overridden to return null, so BuildMessage
    /// never runs for it.
    /// </summary>
    internal sealed class OFK : OFH
    {
        protected internal OFK()
        {
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.K;
            return type;
        }
        protected internal override byte[] TH(byte[] buffer, YJS command)
        {
            byte[] message = null;
            return message;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            return length;
        }
    }

    /// <summary>
    /// A message of type F whose body is a single fixed integer passed through t and added with Y.
    /// Nothing from the command is used.
    /// </summary>
    internal sealed class OFM : OFH
    {
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.F;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = Y(parts, t(80877103));
            return length;
        }
    }

    /// <summary>
    /// Sends connection settings as name/value pairs, followed by a protocol version that defaults
    /// to the constant passed by the parameterless constructor.
    /// </summary>
    internal sealed class OFc : OFH
    {
        private int protocolVersion;
        public OFc() : this(196608)
        {
        }
        protected internal OFc(int protocolVersion)
        {
            this.protocolVersion = protocolVersion;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.r;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            length += this.AddParameter("user", command.n().AS(), parts);
            string database = command.n().AN();
            string catalog = command.n().AH();
            // The database name is qualified with the catalog when one is set. For example,
            // catalog c1 and database db give c1.db. When cJ.vm(catalog) holds, db is sent alone.
            length += this.AddParameter("database", cJ.vm(catalog) ? database : catalog + "." + database, parts);
            length += this.AddParameter("client_encoding", command.n().AD(), parts);
            // Only when Olc.K holds, the scheme from settings.Fy("") is compared with two names
            // through cJ.DE, and idp_type is added on a match. The compression pair is added when
            // the lz4compression setting is true, which defaults to false.
            if (Olc.K)
            {
                qY settings = command.n().ep();
                string authScheme = settings.Fy("");
                if (cJ.DE(authScheme, "AzureAD") || cJ.DE(authScheme, "AzureADPKCE"))
                {
                    length += this.AddParameter("idp_type", "AzureAD", parts);
                }
                if (settings.lG("lz4compression", false))
                {
                    length += this.AddParameter("_pq_.compression", "lz4", parts);
                }
            }
            // Each extra entry supplies the name at index 0 and the value at index 1. An entry
            // with fewer than two elements throws IndexOutOfRangeException.
            JMJ<string[]> extraParameters = command.n().Av();
            if (extraParameters != null)
            {
                OHz<string[]> items = extraParameters.B();
                try
                {
                    while (items.MoveNext())
                    {
                        string[] pair = items.Current;
                        length += this.AddParameter(pair[0], pair[1], parts);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }
            // The pair list is closed with x. The protocol version is then added through Y rather
            // than u.
            length += u(parts, x);
            length += Y(parts, t(this.protocolVersion));
            return length;
        }
        /// <summary>
        /// A null or empty value drops the whole pair, including its name, and counts as 0 bytes.
        /// </summary>
        private int AddParameter(string name, string value, JMJ<byte[]> parts)
        {
            int length;
            if (value != null && !string.IsNullOrEmpty(value))
            {
                length = 0;
                length += this.s(parts, name);
                length += this.s(parts, value);
            }
            else
            {
                length = 0;
            }
            return length;
        }
    }

    /// <summary>
    /// A message of type w whose body is a fixed integer code, then the process id, then the key
    /// given at construction, each passed through t and then u.
    /// </summary>
    internal sealed class OFr : OFH
    {
        private int processId;
        private int secretKey;
        public OFr(int processId, int secretKey)
        {
            this.processId = processId;
            this.secretKey = secretKey;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.w;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            length += u(parts, t(80877102));
            length += u(parts, t(processId));
            length += u(parts, t(secretKey));
            return length;
        }
    }

    /// <summary>
    /// A message of type J whose body is the bytes from Dw followed by x. By default Dw encodes
    /// command.n().Aw() through q, and subclasses override Dw to supply other bytes.
    /// </summary>
    internal class OFE : OFH
    {
        protected internal virtual byte[] Dw(YJS command)
        {
            byte[] password = q(command.n().Aw());
            return password;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.J;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            byte[] password = this.Dw(command);
            int length = 0;
            length += u(parts, password);
            length += u(parts, x);
            return length;
        }
    }

    internal sealed class OFA : OFE
    {
        private byte[] salt;
        public OFA(byte[] salt)
        {
            this.salt = salt;
        }
        /// <summary>
        /// The bytes come from the connection's eC() hasher, given the user AS(), Aw(), the salt
        /// from construction and E().
        /// </summary>
        protected internal override byte[] Dw(YJS command)
        {
            OSP hasher = command.n().eC();
            byte[] password = hasher.lK((command.n()).AS(), (command.n()).Aw(), salt, this.E());
            return password;
        }
    }

    /// <summary>
    /// Reads a salt and a server nonce from length-prefixed fields in data. It then sends a
    /// two-round digest together with a client nonce.
    /// </summary>
    internal sealed class OFX : OFE
    {
        private byte[] salt;
        private byte[] serverNonce;
        public OFX(byte[] data)
        {
            // Parsing skips the first four bytes. The salt length is read at offset 4 and the salt
            // starts at 8. For a salt of n bytes, the nonce length is at 8+n and the nonce starts
            // at 12+n. Data shorter than these fields throws IndexOutOfRangeException.
            int offset = 4;
            int saltLength = t(data, offset);
            offset += 4;
            this.salt = new byte[saltLength];
            for (int index = 0; index < saltLength; index++)
            {
                this.salt[index] = data[offset++];
            }
            int nonceLength = t(data, offset);
            offset += 4;
            this.serverNonce = new byte[nonceLength];
            for (int index = 0; index < nonceLength; index++)
            {
                this.serverNonce[index] = data[offset++];
            }
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.C;
            return type;
        }
        /// <summary>
        /// Dw is not overridden here, so the password bytes are OFE's default q(command.n().Aw()).
        /// </summary>
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            byte[] password = this.Dw(command);
            byte[] buffer = new byte[password.Length + this.salt.Length];
            int offset = 0;
            for (int index = 0; index < password.Length; index++)
            {
                buffer[offset++] = password[index];
            }
            for (int index = 0; index < this.salt.Length; index++)
            {
                buffer[offset++] = this.salt[index];
            }
            // First round: the password bytes followed by the salt are passed to lz.z with the
            // name SHA256.
            byte[] hash = lz.z("SHA256", buffer);
            // A new 16-byte client nonce is taken from lz.PD on every call, so building the same
            // message twice gives different bodies.
            byte[] clientNonce = lz.PD(16);
            buffer = new byte[hash.Length + this.serverNonce.Length + clientNonce.Length];
            offset = 0;
            for (int index = 0; index < hash.Length; index++)
            {
                buffer[offset++] = hash[index];
            }
            for (int index = 0; index < this.serverNonce.Length; index++)
            {
                buffer[offset++] = this.serverNonce[index];
            }
            for (int index = 0; index < clientNonce.Length; index++)
            {
                buffer[offset++] = clientNonce[index];
            }
            // Second round: the first result, then the server nonce, then the client nonce, in
            // that order.
            hash = lz.z("SHA256", buffer);
            // The body is the final hash length, the hash, the client nonce length and the client
            // nonce.
            int length = parts.Ty();
            length += u(parts, t(hash.Length));
            length += u(parts, hash);
            length += u(parts, t(clientNonce.Length));
            length += u(parts, clientNonce);
            return length;
        }
    }

    /// <summary>
    /// A message of type J whose body is whatever the YJz command returns from n when given the
    /// stored bytes.
    /// </summary>
    internal class OFi : OFH
    {
        protected internal byte[] n;
        public OFi(byte[] data)
        {
            this.n = data;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.J;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            // The cast throws InvalidCastException when the command is not a YJz.
            YJz authCommand = (YJz)command;
            byte[] response = authCommand.n(this.n);
            int length = u(parts, response);
            return length;
        }
    }

    /// <summary>
    /// Splits the stored bytes into names ended by zero bytes. It then sends the name chosen by the
    /// YJz command, followed by the length-prefixed response R gives for that set.
    /// </summary>
    internal sealed class OFq : OFi
    {
        public OFq(byte[] data) : base(data)
        {
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            HashSet<string> mechanisms = new HashSet<string>();
            int start = 0;
            for (int index = 0; index < this.n.Length; index++)
            {
                // Scanning stops at the first empty name, which is a zero byte right at a segment
                // start. For example, the bytes A,0,B,0,0 give {A, B}. Bytes after the last zero
                // are ignored, and repeated names collapse in the set.
                if (this.n[index] == 0)
                {
                    if (index == start)
                    {
                        break;
                    }
                    string mechanism = this.P(this.n, start, index - start);
                    mechanisms.Add(mechanism);
                    start = index + 1;
                }
            }
            YJz authCommand = (YJz)command;
            byte[] response = authCommand.R(mechanisms);
            byte[] mechanismName = q(authCommand.h());
            // The chosen name is written as q(h()) followed by x, and then the response length and
            // the response bytes.
            int length = u(parts, mechanismName);
            length += u(parts, x);
            length += u(parts, t(response.Length));
            length += u(parts, response);
            return length;
        }
    }

    /// <summary>
    /// A message of type J whose body is the YJz command's M result for the stored bytes. Casting a
    /// non-YJz command throws.
    /// </summary>
    internal sealed class OFN : OFH
    {
        private byte[] data;
        public OFN(byte[] data)
        {
            this.data = data;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.J;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            byte[] response = ((YJz)command).M(data);
            int length = u(parts, response);
            return length;
        }
    }

    /// <summary>
    /// A message of type S whose body is the oauthaccesstoken setting encoded by q, with no
    /// terminator added.
    /// </summary>
    internal sealed class OFP : OFH
    {
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.S;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            string token = (command.n()).ep().Fy("oauthaccesstoken");
            byte[] tokenBytes = q(token);
            int length = u(parts, tokenBytes);
            return length;
        }
    }

    /// <summary>
    /// A message of type Q with an empty body. The framed message is 4 bytes, or 5 when a type byte
    /// leads.
    /// </summary>
    internal sealed class OFW : OFH
    {
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.Q;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            return length;
        }
    }

    /// <summary>
    /// A message of type G whose body is the query text followed by x.
    /// </summary>
    internal sealed class OFl : OFH
    {
        private string query;
        public OFl(string query)
        {
            this.query = query;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.G;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = s(parts, query);
            return length;
        }
        public override string ToString()
        {
            // A null query shows a placeholder. Text longer than 20 characters is shortened
            // through OKV.Y(text, 0, 19) with " ..." appended.
            string text = this.query == null ? "null query !!!" : this.query;
            if (text.Length > 20)
            {
                text = (OKV.Y(text, 0, 19) + " ...");
            }
            string result = base.ToString() + " : " + text;
            return result;
        }
    }

    /// <summary>
    /// A message of type l whose body is the statement name, the query text, a parameter count, and
    /// then one type number per counted parameter.
    /// </summary>
    internal sealed class OFG : OFH
    {
        private string query;
        private string statementName;
        private TOV parameters;
        public OFG(string query, TOV parameters, string statementName)
        {
            this.query = query;
            this.statementName = statementName;
            this.parameters = parameters;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.l;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            length += this.s(parts, this.statementName);
            length += this.s(parts, this.query);
            int count;
            if (parameters == null)
            {
                count = 0;
            }
            else
            {
                count = parameters.q();
                // For a YTu command with a() true, any null entry forces the count to 0, and then
                // no type numbers are written.
                if (command is YTu && ((YTu)command).a())
                {
                    JFV<TOu> items = parameters.P();
                    try
                    {
                        while (items.MoveNext())
                        {
                            TOu parameter = items.Current;
                            if (parameter == null)
                            {
                                count = 0;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((System.IDisposable)items).Dispose();
                        }
                    }
                }
            }
            // The count is narrowed to short, so a count above 32767 wraps to a negative value.
            length += u(parts, V((short)count));
            if (count > 0)
            {
                JFV<TOu> items = parameters.P();
                try
                {
                    while (items.MoveNext())
                    {
                        TOu parameter = items.Current;
                        // GetTypeOid receives command.n() as the formatter that maps parameter
                        // types.
                        length += u(parts, t(this.GetTypeOid(parameter, command.n())));
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }
            return length;
        }
        private int GetTypeOid(TOu parameter, OGV formatter)
        {
            int oid;
            // A parameter whose mo() equals 2 gets formatter.PH(mU()), and any other parameter
            // gets 0.
            if (parameter.mo() == 2)
            {
                oid = formatter.PH(parameter.mU());
            }
            else
            {
                oid = 0;
            }
            return oid;
        }
    }

    /// <summary>
    /// A message of type y that binds parameter values to a portal. Each parameter is sent in
    /// binary or text form, and the result column formats are chosen and recorded on command.P().
    /// </summary>
    internal sealed class OFb : OFH
    {
        private string portalName;
        private string statementName;
        private TOV parameters;

        static OFb()
        {
            // The table is indexed by type plus 100 (see IsBinaryType). The entries set here make
            // types 1, 3, 8, 10, 11, 13 and 15 binary.
            OFb.binaryTypes = new bool[2200];
            byte[] trueValue = new byte[1];
            trueValue[0] = 1;
            OFb.trueBytes = trueValue;
            byte[] falseValue = new byte[1];
            OFb.falseBytes = falseValue;
            OFb.binaryTypes[101] = true;
            OFb.binaryTypes[101] = true;
            OFb.binaryTypes[101] = true;
            OFb.binaryTypes[101] = true;
            OFb.binaryTypes[113] = true;
            OFb.binaryTypes[111] = true;
            OFb.binaryTypes[110] = true;
            OFb.binaryTypes[103] = true;
            OFb.binaryTypes[115] = true;
            OFb.binaryTypes[108] = true;
        }
        private static bool IsAlwaysBinary(int type)
        {
            // Types 1 and 13 are sent in binary whether or not the described types are known.
            bool result = type == 1 || type == 1 || type == 1 || type == 1 || type == 13;
            return result;
        }
        private static bool IsBinaryType(int type)
        {
            // This shifts the type by 100 before the lookup. For example, type 3 reads index 103,
            // which is true, and type -100 reads index 0, which is false. Indexes outside the
            // table give false rather than throwing.
            type += 100;
            bool result = type >= 0 && type < OFb.binaryTypes.Length && OFb.binaryTypes[type];
            return result;
        }
        private byte[] EncodeParameter(TOu parameter, bool binary, YJS command)
        {
            object value = parameter.mw();
            byte[] bytes;
            if (value == null)
            {
                // A null value produces no bytes, so bK writes a length of -1 with no data for it.
                bytes = null;
            }
            else if (binary)
            {
                // In binary form, numbers go through t, V or L, a bool becomes one byte of 1 or 0,
                // and a Guid goes through Y. An OTV is read into a buffer sized by HQ(). Any other
                // type yields null and is sent like a null value.
                if (value is byte[])
                {
                    bytes = (byte[])value;
                }
                else if (value is int)
                {
                    bytes = t((int)value);
                }
                else if (value is short)
                {
                    bytes = V((short)value);
                }
                else if (value is long)
                {
                    bytes = L((long)value);
                }
                else if (value is double)
                {
                    bytes = this.DoubleToBytes((double)value);
                }
                else if (value is float)
                {
                    bytes = this.FloatToBytes((float)value);
                }
                else if (value is bool)
                {
                    bytes = ((bool)value ? OFb.trueBytes : OFb.falseBytes);
                }
                else if (value is Guid)
                {
                    bytes = Y((Guid)value);
                }
                else if (value is OTV)
                {
                    OTV stream = (OTV)value;
                    byte[] buffer = new byte[stream.HQ()];
                    int offset = 0;
                    int read = 0;
                    while (stream.HQ() > 0 && read >= 0)
                    {
                        read = stream.JA(buffer, offset, stream.HQ());
                        offset += read;
                    }
                    bytes = buffer;
                }
                else
                {
                    bytes = null;
                }
            }
            else
            {
                // For an HX value, bg is called with 2 when mU() is 17 and with 1 when mU() is 5,
                // before the value is turned into text.
                if (value is HX)
                {
                    if (parameter.mU() == 17)
                    {
                        (value as HX).bg(2);
                    }
                    else if (parameter.mU() == 5)
                    {
                        (value as HX).bg(1);
                    }
                }
                string text;
                if (value is string)
                {
                    text = (string)value;
                }
                else if (value is bool)
                {
                    // In text form a bool is sent as 1 or 0. A string is sent as it is, and any
                    // other value goes through command.n().R before q encodes it.
                    text = ((bool)value ? "1" : "0");
                }
                else
                {
                    text = command.n().R(value, (OKc)null);
                }
                bytes = q(text);
            }
            return bytes;
        }
        private byte[] FloatToBytes(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            // On little-endian platforms, the four bytes from BitConverter pass through u(bytes,
            // 0, 4) before use.
            if (BitConverter.IsLittleEndian)
            {
                u(bytes, 0, 4);
            }
            return bytes;
        }
        private byte[] DoubleToBytes(double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                u(bytes, 0, 8);
            }
            return bytes;
        }
        public OFb(string portalName, string statementName, TOV parameters)
        {
            this.portalName = portalName;
            this.statementName = statementName;
            this.parameters = parameters;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.y;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int[] describedTypes = command.P().I();
            // Described types are trusted only when both sides exist and the counts match.
            // Otherwise only IsAlwaysBinary can make a parameter binary, and no result formats are
            // sent.
            bool typesKnown = describedTypes != null && this.parameters != null && describedTypes.Length == this.parameters.q();
            int length = 0;
            length += this.s(parts, portalName);
            length += this.s(parts, this.statementName);
            // The count is written twice: once before the format codes and once before the values.
            short count = (this.parameters == null) ? (short)0 : (short)this.parameters.q();
            length += u(parts, V(count));
            if (this.parameters != null)
            {
                for (int index = 0; index < this.parameters.q(); index++)
                {
                    TOu parameter = this.parameters.O(index);
                    // The same binary decision is repeated in the value loop below. The two
                    // expressions have to stay identical so each format code matches how its value
                    // is encoded.
                    bool binary = ((typesKnown && describedTypes[index] == parameter.mU() && OFb.IsBinaryType(describedTypes[index])) || OFb.IsAlwaysBinary(parameter.mU()));
                    length += u(parts, V(binary ? (short)1 : (short)0));
                }
            }
            length += u(parts, V(count));
            if (this.parameters != null)
            {
                for (int index = 0; index < this.parameters.q(); index++)
                {
                    TOu parameter = this.parameters.O(index);
                    bool binary = ((typesKnown && describedTypes[index] == parameter.mU() && OFb.IsBinaryType(describedTypes[index])) || OFb.IsAlwaysBinary(parameter.mU()));
                    byte[] value = this.EncodeParameter(parameter, binary, command);
                    // The length is -1 for null. A zero-length value writes only its length, and
                    // only positive lengths are followed by bytes.
                    int valueLength = (value == null ? -1 : value.Length);
                    length += u(parts, t(valueLength));
                    if (valueLength > 0)
                    {
                        length += u(parts, value);
                    }
                }
            }
            // When the types are unknown, or no columns are described, a result-format count of 0
            // is sent.
            if (!typesKnown)
            {
                length += u(parts, V(0));
            }
            else
            {
                TJz[] columns = command.P().Je();
                if (columns == null)
                {
                    length += u(parts, V(0));
                }
                else
                {
                    short[] formats = new short[columns.Length];
                    short columnCount = (short)columns.Length;
                    length += u(parts, V(columnCount));
                    for (int index = 0; index < columns.Length; index++)
                    {
                        TJz column = columns[index];
                        // Each result column asks for binary exactly when IsBinaryType accepts its
                        // W() type, using the same table as for parameters.
                        short format = OFb.IsBinaryType(column.W()) ? (short)1 : (short)0;
                        formats[index] = format;
                        length += u(parts, V(format));
                    }
                    if (YTc.K)
                    {
                        YTc.n(6, command.n(), "Portal: " + this.portalName + ", Statement: " + this.statementName);
                    }
                    // The chosen formats are recorded on command.P() together with the columns
                    // passed through OlF.s.
                    command.P().k(OlF.s(columns, false), formats);
                }
            }
            return length;
        }
        public override string ToString()
        {
            string text = base.ToString() + ((this.parameters == null) ? "" : (" (Parameters count: " + this.parameters.q() + ")"));
            return text;
        }

        private static bool[] binaryTypes;
        private static byte[] trueBytes;
        private static byte[] falseBytes;
    }

    /// <summary>
    /// A message of type X whose body is the letter P for a portal or S for a statement, written
    /// through E, followed by the name and x. A null name is sent as an empty string.
    /// </summary>
    internal class OFF : OFH
    {
        private bool isPortal;
        private string name;
        public OFF(bool isPortal, string name)
        {
            this.isPortal = isPortal;
            this.name = name;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.X;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            byte[] kind = this.E(this.isPortal ? "P" : "S");
            int length = 0;
            length += u(parts, kind);
            length += this.s(parts, this.name == null ? "" : this.name);
            return length;
        }
        public override string ToString()
        {
            string text = base.ToString() + " (" + ((this.isPortal) ? "Portal '" : "Statement '") + this.name + "')";
            return text;
        }
    }

    /// <summary>
    /// A message of type T whose body is the portal name and the count from command.eb().
    /// </summary>
    internal sealed class OFS : OFH
    {
        private string portalName;
        private int fetchCount;
        public OFS(string portalName)
        {
            this.portalName = portalName;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.T;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = 0;
            length += this.s(parts, this.portalName);
            int count = command.eb();
            // The count is stored so ToString can report it. It reads 0 until bK has run.
            this.fetchCount = count;
            length += u(parts, t(count));
            return length;
        }
        public override string ToString()
        {
            string text = base.ToString() + " (Fetch count = " + this.fetchCount + ")";
            return text;
        }
    }

    /// <summary>
    /// Has the same body as OFF but reports message type b.
    /// </summary>
    internal sealed class OFz : OFF
    {
        public OFz(bool isPortal, string name) : base(isPortal, name)
        {
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.b;
            return type;
        }
    }

    /// <summary>
    /// A message of type C whose body is the stored bytes, sent unchanged.
    /// </summary>
    internal sealed class OSd : OFH
    {
        private byte[] data;
        public OSd(byte[] data)
        {
            this.data = data;
        }
        public override MessageType AK()
        {
            MessageType type = FrontendMessageType.C;
            return type;
        }
        protected internal override int bK(JMJ<byte[]> parts, YJS command)
        {
            int length = u(parts, this.data);
            return length;
        }
    }
}
