/*
 * Decodes row values out of a ResponseStream according to column descriptors, and fetches the rest
 * of large objects from the server when needed. SetPacket and SetRowLimit must come before
 * NextRow, which reads one row's value descriptors per call. ReadColumn then turns one column of
 * the current row into an object, either by copying bytes already in the stream or by sending a
 * separate request through the connection. Close releases the packet's buffer.
 */
namespace SapHanaConnector {
    internal class ColumnReader {
        private readonly NameRecord[] columns;
        private ResponseStream stream;
        private readonly PartBase[] values;
        private readonly bool[] lobFlags;
        /// <summary>
        /// Per-row cache of assembled large-object bytes. NextRow replaces it with a fresh array,
        /// so a cached value never carries over to the next row.
        /// </summary>
        private byte[][] lobCache;
        private HanaConnection2 connection;
        private int rowLimit;
        private int rowIndex;
        /// <summary>
        /// Passed to every ReadValue call. It stays true when no connection is given.
        /// </summary>
        private bool valueOption = true;
        public ColumnReader(HanaConnection2 connection, NameRecord[] columns) {
            this.connection = connection;
            this.columns = columns;
            values = new PartBase[this.columns.Length];
            lobFlags = new bool[this.columns.Length];
            lobCache = new byte[this.columns.Length][];
            if (connection != null) {
                valueOption = connection.GetOptions().W;
            }
        }
        public void SetPacket(ResponseStream packet) {
            stream = packet;
        }
        public void SetRowLimit(int limit) {
            rowIndex = 0;
            rowLimit = limit;
        }
        public ResponseStream GetPacket() {
            return stream;
        }
        public bool NextRow() {
            // Returns false when there is no packet, the packet has nothing left, or rowLimit rows
            // have been read since the last SetRowLimit.
            if (!(stream != null && stream.HasMore() && rowIndex < rowLimit)) {
                return false;
            }
            for (int i = 0; i < columns.Length; i++) {
                // Column id 64 reads a collection of parts. Every other column reuses its
                // ValuePart from the previous row and records whether ReadElement flagged the
                // value as a large object.
                if (columns[i].Id == 64) {
                    values[i] = BsonConverter.ReadDocument(columns[i].Size, stream);
                } else {
                    PartBase value = values[i];
                    if (value == null) {
                        value = new ValuePart();
                    }
                    lobFlags[i] = BsonConverter.ReadElement(columns[i].Size, stream, (ValuePart)value);
                    values[i] = value;
                }
            }
            lobCache = new byte[columns.Length][];
            rowIndex++;
            return true;
        }
        public object ReadColumn(int index) {
            if (columns[index].Id == 64) {
                PartCollection parts = (PartCollection)values[index];
                int count = parts.Count();
                if (count <= 0) {
                    return null;
                }
                // The range starts 4 bytes before the first part's position and covers every
                // part's length plus one byte. For example, two parts of lengths 10 and 5, with
                // the first at position 100, give start 96 and length 4 + 11 + 6 = 21.
                int length = 4;
                int start = -4;
                for (int n = 0; n < count; n++) {
                    ValuePart part = parts.GetPart(n);
                    if (n == 0) {
                        start += part.GetSecondValue();
                    }
                    length += part.GetFirstValue() + 1;
                }
                byte[] data = new byte[length];
                stream.WaitForRange(start, length);
                BufferHelper.G(stream.GetBuffer(), start, data, 0, length);
                return data;
            }
            ValuePart value = (ValuePart)values[index];
            if (lobFlags[index]) {
                if (lobCache[index] != null) {
                    return BsonConverter.ReadValue(columns[index].Size, lobCache[index], -1, lobCache[index].Length, valueOption);
                }
                // Requests the bytes that follow the inline part. The offset is the inline length
                // plus one, and the count is GetThirdValue minus the inline length.
                int offset = value.GetFirstValue() + 1;
                byte[] rest = FetchLobData(value.GetData(), offset, value.GetThirdValue() - value.GetFirstValue());
                if (rest != null) {
                    // Inline bytes come first, copied from one past the stored position, because
                    // ResponseStream positions point one byte before the data. At most the
                    // expected remainder of the fetched bytes is copied after them, and decoding
                    // uses offset -1 for the same reason.
                    byte[] combined = new byte[value.GetFirstValue() + rest.Length];
                    stream.WaitForRange(value.GetSecondValue(), value.GetFirstValue());
                    BufferHelper.G(stream.GetBuffer(), value.GetSecondValue() + 1, combined, 0, value.GetFirstValue());
                    int copyLength = value.GetThirdValue() - value.GetFirstValue();
                    if (rest.Length < copyLength) {
                        copyLength = rest.Length;
                    }
                    BufferHelper.G(rest, 0, combined, value.GetFirstValue(), copyLength);
                    lobCache[index] = combined;
                    return BsonConverter.ReadValue(columns[index].Size, combined, -1, combined.Length, valueOption);
                }
            }
            // This line is also reached when the fetch returns no data chunk, and then only the
            // inline bytes are decoded.
            stream.WaitForRange(value.GetSecondValue(), value.GetFirstValue());
            return BsonConverter.ReadValue(columns[index].Size, stream.GetBuffer(), value.GetSecondValue(), value.GetFirstValue(), valueOption);
        }
        /// <summary>
        /// Sends a one-segment message (segment kind 16) holding the locator, offset and length,
        /// then scans the reply parts for kind 18 and returns its payload, or null if there is
        /// none. The using block gives the rented buffer back after dispatch. The rest of the reply
        /// is skipped in both cases.
        /// </summary>
        private byte[] FetchLobData(byte[] locator, long offset, int length) {
            IValueStream reply;
            using (PacketBuffer packet = connection.RentBuffer()) {
                MessageBuilder message = MessageBuilder.Create(connection, packet);
                SegmentBuilder segment = message.AddSegment(16);
                segment.AddLargeObject(locator, offset, length);
                segment.Finish();
                message.Finish();
                ReplyDispatcher dispatcher = connection.GetChannel();
                reply = dispatcher.Dispatch(packet.GetBuffer(), 0, packet.GetLength());
            }
            PartReader reader = new PartReader((ValueReader)reply);
            while (reader.ReadPart()) {
                MessagePart part = reader.GetLastPart();
                if (part.GetKind() == 18) {
                    reader.SkipRemaining();
                    return ((DataChunk)part).GetPayload();
                }
            }
            reader.SkipRemaining();
            return null;
        }
        public void Close() {
            if (stream != null) {
                stream.ReleaseBuffer();
                stream = null;
            }
        }
    }
}
