/*
 * Holds helpers for reading and writing result data in chunks. ChunkDataParser is a
 * character-level state machine that turns a stream of JSON arrays into rows of strings and nulls.
 * It keeps its state between calls, so input may arrive in pieces. ChunkCompressor buffers row
 * bytes, compresses them in batches through a CompressionWriter, and moves to a new
 * CompressedChunk once the current one has reached the chunk size; CompressedChunk is the sink
 * that collects each chunk's compressed bytes. ValueMapper offers a shared lookup that replaces
 * values of the Value kind, and the two marker classes have no members.
 */
using System;
using System.Text;

namespace EvdeFen.ODBCm.Snowflake {
    /// <summary>
    /// Parses chunk data made of JSON arrays into rows of values.
    /// </summary>
    internal class ChunkDataParser {
        #region Fields
        /// <summary>
        /// Receives each completed row. The same RowValues instance is cleared right after onRow
        /// returns, so a handler that keeps a row must copy it.
        /// </summary>
        private IChunkRowHandler handler;
        /// <summary>
        /// Current state. It persists across parse calls, so a string or escape sequence cut
        /// between two input blocks continues correctly.
        /// </summary>
        private int state = 0;
        private RowValues tokenQueue = new RowValues();
        /// <summary>
        /// Text of the element being read; flush empties it.
        /// </summary>
        private StringBuilder buffer = new StringBuilder();
        private char[] charCache = new char[8];
        private int charCacheCount = 0;
        /// <summary>
        /// True when the current element began with a quote, so a quoted "null" stays the text null
        /// instead of becoming a null value.
        /// </summary>
        private bool quotaMarked = false;
        #endregion

        //JSON ARRAY->ELEMENT->VALUE, ARRAY END
        const int JsonArrayBegin = 0;
        const int JsonElementBegin = 1;
        const int JsonArrayEnding = 2;
        const int JsonStringBegin = 3;
        const int JsonStringEnding = 4;
        const int JsonEscapeBegin = 5;
        const int JsonValueBegin = 6;
        const int JsonUnicodeBegin = 8;
        /// <summary>
        /// Final state, reached when something other than a comma or whitespace follows a row's
        /// closing bracket, such as the outer array's closing bracket; every later character is
        /// ignored.
        /// </summary>
        const int ScanArrayElementFinished = -1;

        public ChunkDataParser(IChunkRowHandler handler) {
            this.handler = handler;
        }

        public void parse(char[] chars, int offset, int count) {
            push(chars, offset, count);
        }

        /// <summary>
        /// Trace for the input ["a",null,1]: '[' opens a row. The quoted a is buffered and flushed
        /// as "a" at the comma, and the unquoted null is flushed as a null value. At ']' the 1 is
        /// flushed as "1", which hands the row ["a", null, "1"] to the handler. The parser then
        /// waits for a comma that starts the next row.
        /// </summary>
        void push(char[] chars, int offset, int count) {
            for (int i = offset; i < count; i++) {
                char ch = chars[i];
                switch (state) {
                    case JsonArrayBegin:
                        if (ch == '[') state = JsonElementBegin;
                        break;
                    case JsonElementBegin:
                        if (ch == ']') {
                            flush();
                            handler.onRow(tokenQueue);
                            tokenQueue.Clear();
                            state = JsonArrayEnding;
                        }
                        else if (ch == ',') {
                            flush();
                        }
                        else if (ch == '"') {
                            quotaMarked = true;
                            state = JsonStringBegin;
                        }
                        else if (!char.IsWhiteSpace(ch)) {
                            quotaMarked = false;
                            buffer.Append(ch);
                            state = JsonValueBegin;
                        }
                        break;
                    case JsonStringBegin:
                        if (ch == '"') {
                            state = JsonStringEnding;
                        }
                        else if (ch == '\\') {
                            state = JsonEscapeBegin;
                        }
                        else {
                            buffer.Append(ch);
                        }
                        break;
                    // After the closing quote only a comma or ']' has an effect; other characters
                    // are skipped.
                    case JsonStringEnding:
                        if (ch == ',') {
                            flush();
                            state = JsonElementBegin;
                        }
                        else if (ch == ']') {
                            flush();
                            handler.onRow(tokenQueue);
                            tokenQueue.Clear();
                            state = JsonArrayEnding;
                        }
                        break;
                    case JsonArrayEnding:
                        if (ch == ',') state = JsonArrayBegin;
                        else if (!char.IsWhiteSpace(ch)) state = ScanArrayElementFinished;
                        break;
                    // Whitespace inside an unquoted value is dropped rather than kept.
                    case JsonValueBegin:
                        if (ch == ',') {
                            flush();
                            state = JsonElementBegin;
                        }
                        else if (ch == ']') {
                            flush();
                            handler.onRow(tokenQueue);
                            tokenQueue.Clear();
                            state = JsonArrayEnding;
                        }
                        else if (!char.IsWhiteSpace(ch)) {
                            buffer.Append(ch);
                        }
                        break;
                    // Recognized escapes are translated; any other escaped character is kept as
                    // itself, so \x becomes x.
                    case JsonEscapeBegin:
                        if (ch == '"') buffer.Append("\"");
                        else if (ch == '\\') buffer.Append("\\");
                        else if (ch == '/') buffer.Append("/");
                        else if (ch == 'b') buffer.Append("\b");
                        else if (ch == 'f') buffer.Append("\f");
                        else if (ch == 'n') buffer.Append("\n");
                        else if (ch == 'r') buffer.Append("\r");
                        else if (ch == 't') buffer.Append("\t");
                        else if (ch == 'u') {
                            state = JsonUnicodeBegin;
                            charCacheCount = 0;
                            // continue skips the state reset below, so the next four characters
                            // are read as hex digits.
                            continue;
                        }
                        else buffer.Append(ch);
                        state = JsonStringBegin;
                        break;
                    case JsonUnicodeBegin:
                        if (!isHexDigit(ch))
                            throw new CoreException("ChunkDataParser", "Invalid unicode escape sequence found.");
                        charCache[charCacheCount++] = ch;
                        if (charCacheCount == 4)
                            escape();
                        break;
                    case ScanArrayElementFinished:
                        return;
                }
            }
        }
        bool isHexDigit(char ch) {
            return char.IsDigit(ch) || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
        }
        /// <summary>
        /// Converts the four collected hex digits to one UTF-16 character, for example 0041 becomes
        /// 'A', then returns to reading the string.
        /// </summary>
        void escape() {
            string unicode = new string(charCache, 0, charCacheCount);
            buffer.Append((char)int.Parse(unicode, System.Globalization.NumberStyles.HexNumber));
            state = JsonStringBegin;
        }
        /// <summary>
        /// Adds the buffered element to the row, as null when isNull matches, then empties the
        /// buffer. quotaMarked is not reset here but by the next element's first character.
        /// </summary>
        void flush() {
            string element;
            if (isNull(buffer, quotaMarked)) {
                tokenQueue.Add(null);
            }
            else {
                element = buffer.ToString();
                tokenQueue.Add(element);
            }
            buffer.Length = 0;
        }
        /// <summary>
        /// Only an unquoted element of exactly the four characters n, u, l, l counts as null. The
        /// check is case-sensitive, so NULL stays text.
        /// </summary>
        bool isNull(StringBuilder element, bool quotaMarked) {
            if (!quotaMarked && element.Length == 4) {
                char ch0 = element[0];
                char ch1 = element[1];
                char ch2 = element[2];
                char ch3 = element[3];
                return ch0 == 'n' && ch1 == 'u' && ch2 == 'l' && ch3 == 'l';
            }
            return false;
        }
    }

    /// <summary>
    /// Compresses buffered data into chunks of a given size.
    /// </summary>
    internal class ChunkCompressor {
        /// <summary>
        /// Size a chunk must already have before a write for it to be closed after that write, so a
        /// chunk can exceed it by up to one batch.
        /// </summary>
        private int chunkSize;
        /// <summary>
        /// Number of chunks created; next reads chunks up to this count.
        /// </summary>
        private int chunkCount;
        private int readIndex;
        private CompressionWriter writer;
        private DriverConnection connection;
        private CompressedChunk current;
        /// <summary>
        /// Bytes written since the last compression batch.
        /// </summary>
        private ByteBuffer pending;
        private ItemList<CompressedChunk> chunks;

        /// <summary>
        /// The constructor creates the first chunk at once, so writing can start immediately.
        /// </summary>
        public ChunkCompressor(int chunkSize, DriverConnection connection) {
            readIndex = 0;
            chunkCount = 0;
            this.chunkSize = chunkSize;
            this.connection = connection;
            pending = new ByteBuffer();
            chunks = new ItemList<CompressedChunk>();
            current = this.newChunk();
            writer = new CompressionWriter(current);
            writer.setFormat(4);
            writer.setLevel(2);
        }

        /// <summary>
        /// Buffers data and compresses only at a row end, and only once more than 65536 bytes are
        /// pending, so a batch always ends on a row boundary. The size check uses the chunk's size
        /// from before the write. With chunkSize 1000 and a chunk already at 1200 bytes, this batch
        /// still goes into that chunk, which is then finished, closed and replaced by a new chunk
        /// with its own writer. Below the limit the writer is flushed with false and the chunk
        /// stays open.
        /// </summary>
        public void write(byte[] data, bool rowEnd) {
            pending.append(data);
            if (rowEnd) {
                if (pending.length() > 65536) {
                    int size = current.size();
                    writer.write(pending.getBytes(), 0, pending.length());
                    if (size < chunkSize) {
                        writer.flush(false);
                    } else {
                        writer.flush(true);
                        writer.close();
                        current = this.newChunk();
                        writer = new CompressionWriter(current);
                        writer.setFormat(4);
                        writer.setLevel(2);
                        writer.setSink(current);
                    }
                    pending.reset();
                }
            }
        }

        /// <summary>
        /// Resets the read cursor only; the chunks are kept.
        /// </summary>
        public void rewind() {
            readIndex = 0;
        }

        /// <summary>
        /// Drops the chunks and the pending buffer. write and finish both use pending, so neither
        /// can follow this call.
        /// </summary>
        public void release() {
            readIndex = 0;
            chunks.Clear();
            if (current != null) {
                current = null;
            }
            if (pending != null) {
                pending.reset();
                pending = null;
            }
        }

        /// <summary>
        /// Returns the chunks' buffers in creation order, then null once all have been read; rewind
        /// starts over.
        /// </summary>
        public ByteBuffer next() {
            ByteBuffer result = null;
            if (readIndex < chunkCount) {
                CompressedChunk chunk = chunks.get(readIndex);
                result = chunk.getBuffer();
                readIndex++;
            }
            return result;
        }

        /// <summary>
        /// Compresses whatever is still pending, then finishes and closes the current writer, so
        /// the last chunk holds all data only after this call.
        /// </summary>
        public void finish() {
            if (pending.length() > 0) {
                writer.write(pending.getBytes(), 0, pending.length());
            }
            writer.flush(true);
            writer.close();
            pending.reset();
        }

        /// <summary>
        /// Each chunk is added to the list when it is created, which keeps chunkCount equal to the
        /// list size until release.
        /// </summary>
        private CompressedChunk newChunk() {
            chunkCount++;
            CompressedChunk chunk = new CompressedChunk(connection);
            chunks.Add(chunk);
            return chunk;
        }
    }

    /// <summary>
    /// Sink that appends the writer's output to its own buffer; header and error callbacks are
    /// ignored.
    /// </summary>
    internal sealed class CompressedChunk : ICompressionSink {
        private DriverConnection connection;
        private ByteBuffer buffer;

        public CompressedChunk(DriverConnection connection) {
            this.connection = connection;
            buffer = new ByteBuffer();
        }

        public ByteBuffer getBuffer() {
            return buffer;
        }

        public int size() {
            return buffer.length();
        }

        /// <summary>
        /// A CoreException while appending is logged at level 2 and not rethrown, so writing goes
        /// on without those bytes.
        /// </summary>
        public void onData(byte[] data) {
            try {
                buffer.append(data);
            } catch (CoreException ex) {
                Logger.write(connection, 2, "Compress failed. Error: {0}", Utilities.getExceptionMessage(ex));
            }
        }

        public void onHeader(byte[] data) {
        }

        public void onError(int code, string message) {
        }
    }

    internal class ValueMapper : ValueMapperBase {
        private PropertyMap<string, string> values = null;

        protected internal ValueMapper() {
            values = new PropertyMap<string, string>();
        }

        /// <summary>
        /// Only the Value kind is looked up; other kinds, and values with no entry, come back
        /// unchanged.
        /// </summary>
        public string Map(string kind, string value) {
            string result = value;
            if (kind.Equals(MappingKinds.Value)) {
                string mapped = values.get(value);
                if (mapped != null) {
                    result = mapped;
                }
            }
            return result;
        }

        /// <summary>
        /// Shared instance used as the single mapping table.
        /// </summary>
        public static ValueMapper Instance = new ValueMapper();
    }

    internal class AuthenticationMarker {
        public AuthenticationMarker() {
        }
    }

    internal class ChunkMarker {
        public ChunkMarker() {
        }
    }
}
