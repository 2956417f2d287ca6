/*
 * Writes one segment of an outgoing message into a shared PacketBuffer and keeps track of the
 * parts written after it. The constructor records the buffer length as the segment's start and
 * writes a header with zero placeholders. Each Add method then appends one part directly to the
 * same buffer and records it. Finish must run after the last part, because it patches the segment
 * length and part count into the header at the saved start offset. MessageBuilder creates these
 * objects in AddSegment and reads their parts back through GetPart and GetPartCount.
 */
using System;

namespace SapHanaConnector
{
    /// <summary>
    /// Represents a HANA DB segment that consists of a header and its parts.
    /// </summary>
    internal sealed class SegmentBuilder
    {
        private readonly int segmentNumber;
        private readonly int version;
        private readonly int kind;
        private readonly int flags;
        private readonly int padding;
        /// <summary>
        /// Buffer length when the segment began; Finish patches header fields relative to this
        /// offset.
        /// </summary>
        private readonly int startOffset;
        private readonly PacketBuffer output;
        private readonly ResultList<MessagePart> parts = new ResultList<MessagePart>();

        /// <summary>
        /// Initialize a new segment.
        /// </summary>
        /// <param name="number">The segment number.</param>
        /// <param name="kind">The segment kind.</param>
        /// <param name="outputStream">The output stream.</param>
        public SegmentBuilder(int number, int kind, PacketBuffer outputStream)
        {
            this.segmentNumber = number;
            this.version = 1;
            this.kind = kind;
            // Kinds 2, 13 and 71 get flags 1 and padding 8; every other kind gets 0 for both.
            if (kind == 2 || kind == 13 || kind == 71)
            {
                this.flags = 1;
            }
            else
            {
                this.flags = 0;
            }
            if (kind == 2 || kind == 13 || kind == 71)
            {
                this.padding = 8;
            }
            else
            {
                this.padding = 0;
            }
            this.output = outputStream;
            // Read before WriteHeader, so the offset points at the segment's own first header
            // byte.
            this.startOffset = outputStream.GetLength();
            WriteHeader();
        }
        /// <summary>
        /// Initialize the segment header.
        /// </summary>
        private void WriteHeader()
        {
            // Segment length placeholder, overwritten by Finish.
            WriteHelpers.WriteInt32(output, 0);
            // Offset relative to the end of the 32-byte message header; a segment starting right
            // after that header, at 32, writes 0.
            WriteHelpers.WriteInt32(output, this.startOffset - 32);
            // Part count placeholder at startOffset + 8, overwritten by Finish.
            WriteHelpers.WriteInt16(output, 0);
            WriteHelpers.WriteInt16(output, this.segmentNumber);
            WriteHelpers.WriteByte(output, this.version);
            WriteHelpers.WriteByte(output, this.kind);
            WriteHelpers.WriteByte(output, this.flags);
            WriteHelpers.WriteByte(output, this.padding);
            WriteHelpers.WriteInt64(output, 0L);
        }

        /// <summary>
        /// Each Add method builds a part on the shared buffer, writes its body, calls the part's
        /// Finish and adds it to parts, so the segment's part count includes it.
        /// </summary>
        public void AddQuery(string clientId)
        {
            var client = new ClientInfoRequest(clientId, output);
            client.WriteBody();
            parts.Add(client);
            client.Finish();
        }

        public void AddAuthentication(string databaseName, string username, LookupMap<string, AuthMethod> authFields)
        {
            var authentication = new ParameterRequest(output, databaseName, username, authFields);
            authentication.WriteBody();
            parts.Add(authentication);
            authentication.Finish();
        }

        public void AddLogin(string databaseName, string user, int finalVersion, AuthMethod authField)
        {
            var authentication = new AuthenticationRequest(output, user, databaseName, finalVersion, authField);
            authentication.WriteBody();
            parts.Add(authentication);
            authentication.Finish();
        }

        public void AddAuthContinue(string databaseName, string user, AuthMethod gss)
        {
            var authentication = new ExecuteRequest(output, databaseName, user, gss);
            authentication.WriteBody();
            parts.Add(authentication);
            authentication.Finish();
        }

        /// <summary>
        /// The second argument of each AddArgument uses the value type codes that OptionValueCodec
        /// handles, 29 string, 3 int and 28 boolean, and each value given here has the matching
        /// .NET type.
        /// </summary>
        public void AddClientInfo(ConnectionSettings hanaConfiguration)
        {
            var sessionContext = new ResultSetBatch(output);
            sessionContext.AddArgument(44, 29, "2.2.6-8c722062a23edf49f36f1af73a5a2c5e70910ee2");
            sessionContext.AddArgument(45, 29, hanaConfiguration.Database);
            sessionContext.AddArgument(46, 3, 14);
            sessionContext.AddArgument(23, 3, 7);
            sessionContext.AddArgument(15, 3, 2);
            sessionContext.AddArgument(17, 3, 5);
            sessionContext.AddArgument(42, 3, 0);
            sessionContext.AddArgument(2, 28, true);
            sessionContext.AddArgument(14, 28, true);
            sessionContext.AddArgument(36, 28, true);
            sessionContext.AddArgument(39, 28, true);
            sessionContext.AddArgument(43, 28, true);
            sessionContext.WriteBody();
            sessionContext.Finish();
            parts.Add(sessionContext);
        }

        public void AddDatabase(string sql)
        {
            var statement = new SchemaRequest(output, sql);
            statement.WriteBody();
            parts.Add(statement);
            statement.Finish();
        }

        /// <summary>
        /// Records a part the caller has already written; nothing is written to the buffer here.
        /// </summary>
        public void AddPart(ObjectRecord preparedStatement)
        {
            parts.Add(preparedStatement);
        }
        /// <summary>
        /// Adds a part holding one row of parameter values.
        /// </summary>
        /// <param name="row">one row data, which is bind to each column.</param>
        /// <param name="fields">Array of fields' metadata. each entry records the metadata of one column.</param>
        public void AddParameterRow(object[] row, RecordEntry[] fields)
        {
            //constructor
            var preparedStatement = new ObjectRecord(output, fields);
            // Arguments are converted and measured first, so a row too large for the buffer is
            // rejected before SetValues and WriteBody run.
            preparedStatement.ConvertArguments(row);
            var full = preparedStatement.FitsWithin(row);

            if (!full)
            {
                var header = "";
                var sqlEx = "Parameters for row exceed MaxPacketSize ({0}) bytes";
                // The message gives the whole buffer length as the size limit.
                throw ResourceLocalizer.CreateException(header, sqlEx, output.GetBuffer().Length);
            }
            //generate the header metaData and the body part
            preparedStatement.SetValues(row);
            preparedStatement.WriteBody();
            parts.Add(preparedStatement);
            preparedStatement.Finish();
        }

        public void AddBlob(byte[] session)
        {
            var optionsPart = new ByteBlob(output, session);
            optionsPart.WriteBody();
            parts.Add(optionsPart);
            optionsPart.Finish();
        }

        /// <summary>
        /// Fields are written in parameter order: a flag int, a string, an offset int, a count int,
        /// then a second string and offset int pair.
        /// </summary>
        public void AddStatementInfo(int commit, string earlySchemaName, int earlyScriptReused, int rows,
            string scriptSchemaName, int scriptReused)
        {
            var transaction = new PrimitiveWriter(output);
            transaction.WriteFlagInt(commit);
            transaction.WriteString(earlySchemaName);
            transaction.WriteOffsetInt(earlyScriptReused);
            transaction.WriteCountInt(rows);
            transaction.WriteString(scriptSchemaName);
            transaction.WriteOffsetInt(scriptReused);
            transaction.WriteBody();
            parts.Add(transaction);
            transaction.Finish();
        }

        public void AddRawBytes(byte[] session)
        {
            var xaStart = new EntryList(output);
            xaStart.WriteBlob(session);
            xaStart.WriteBody();
            parts.Add(xaStart);
            xaStart.Finish();
        }

        public void AddBinaryData(byte[] session)
        {
            var transactionId = new BinaryBlock(output, session);
            transactionId.WriteBody();
            transactionId.Finish();
            parts.Add(transactionId);
        }

        public void AddCount(int senddataLength)
        {
            var outputLobflags = new IntegerValue(output, senddataLength);
            outputLobflags.WriteBody();
            outputLobflags.Finish();
            parts.Add(outputLobflags);
        }

        public void AddStringList(ResultList<string> senddata)
        {
            // A null list adds no part, so the segment's part count stays unchanged.
            if(senddata == null)
            {
                return;
            }
            var encoding = new StringListBlock(output, senddata);
            encoding.WriteBody();
            encoding.Finish();
            parts.Add(encoding);
        }

        public void AddLargeObject(byte[] locatorId, long offset, int senddataLength)
        {
            // Writes a PayloadHeader part from the locator id, offset and length.
            var readLobRequest = new PayloadHeader(output, locatorId, offset, senddataLength);
            readLobRequest.WriteBody();
            readLobRequest.Finish();
            parts.Add(readLobRequest);
        }
        /// <summary>
        /// Writes the segment length and the part count into the segment header.
        /// </summary>
        public void Finish()
        {
            // change the pakcet header
            var pb = output.GetBuffer();
            // The length covers the segment header and every part written since startOffset; for
            // example, a start of 32 and a buffer length of 120 give 88. The part count then goes
            // into the 16-bit field at startOffset + 8.
            var byteLength = output.GetLength() - this.startOffset;
            WriteHelpers.PutInt32LE(pb, this.startOffset, byteLength);
            //change the message header
            WriteHelpers.PutInt16LE(pb, this.startOffset + 8, parts.PA());
        }

        /// <summary>
        /// MessageBuilder.Finish walks the parts by position through this method and GetPartCount.
        /// </summary>
        public MessagePart GetPart(int position)
        {
            var part = parts.qP(position);
            return part;
        }

        public int GetPartCount()
        {
            var size = parts.PA();
            return size;
        }
    }
}
