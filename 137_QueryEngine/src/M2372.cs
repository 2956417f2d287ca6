/*
 * Provides the support types for a query and MIME-parsing engine. Two growable stacks track
 * nesting depth, and PathStack renders its levels as a path such as "/a/[2]". PathReader
 * classifies and splits path expressions into tokens. MessagePart and MimeDocument decode a packed
 * list of part records and find one by parent index and name. MultipartWriter length-prefixes
 * outgoing data and reassembles incoming frames per remote host and port. ParserSettings holds
 * named MIME options and copies one part's byte range, through LengthLimitedStream, into a
 * temporary file or into memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace QueryEngine {
    /// <summary>
    /// Array-backed stack of ints that starts at 16 slots and doubles when full. Clear only resets
    /// count, so the grown array is kept for reuse.
    /// </summary>
    internal sealed class IntStack {
        public void Clear() {
            count = 0;
        }
        /// <summary>
        /// Writes into the current array first and grows afterwards, as soon as the write fills the
        /// last slot, so a free slot exists before every later Push. Example: the 16th push makes
        /// count 16, which equals capacity, so the contents move into a 32-slot array.
        /// </summary>
        public void Push(int value) {
            int[] current = items;
            current[count++] = value;
            bool hasRoom = !(count == capacity);
            if (!hasRoom) {
                capacity *= 2;
                int[] grown = new int[capacity];
                ArrayCopy.r(items, 0, grown, 0, count);
                items = grown;
            }
        }
        /// <summary>
        /// Pop and Peek do no empty check; with count 0 they index -1 and throw
        /// IndexOutOfRangeException, so callers must test GetCount first.
        /// </summary>
        public int Pop() {
            int value = items[--count];
            return value;
        }
        public int Peek() {
            int value = items[count - 1];
            return value;
        }
        public int GetCount() {
            int value = count;
            return value;
        }
        private int[] items = new int[16];
        private int capacity = 16;
        private int count = 0;
    }
    /// <summary>
    /// Stack of path levels kept in three parallel arrays (name, per-level counter, occurrence
    /// number), which are always grown together so one index addresses all three.
    /// </summary>
    internal sealed class PathStack {
        /// <summary>
        /// Grows before writing, unlike IntStack, because the write goes to slot size. Doubling
        /// copies only the first size entries of each array, so the occurrence counter of the next
        /// deeper level restarts at zero in the new arrays.
        /// </summary>
        public void Push(string name) {
            bool hasRoom = !(size == capacity);
            if (!hasRoom) {
                capacity *= 2;
                var grownNames = new string[capacity];
                ArrayCopy.r(names, 0, grownNames, 0, size);
                names = grownNames;
                var grownCounts = new int[capacity];
                ArrayCopy.r(counts, 0, grownCounts, 0, size);
                counts = grownCounts;
                var grownOccurrences = new int[capacity];
                ArrayCopy.r(occurrences, 0, grownOccurrences, 0, size);
                occurrences = grownOccurrences;
            }
            // The occurrence counter at this depth is not reset on push. It keeps counting
            // siblings pushed at the same depth, which gives unnamed levels their "[n]" position.
            occurrences[size]++;
            names[size] = name;
            counts[size] = 0;
            ++size;
        }
        /// <summary>
        /// Clears the occurrence counter one level below the popped entry, so the popped entry's
        /// children are numbered from 1 again under the next sibling. Example: push "a", push "",
        /// pop, push "" leaves occurrences[1] at 2 and renders "/a/[2]".
        /// </summary>
        public void Pop() {
            // When size equals capacity there is no slot at index size, so the reset is skipped to
            // stay inside the arrays.
            bool outside = size >= capacity;
            if (!outside) {
                occurrences[size] = 0;
            }
            --size;
        }
        /// <summary>
        /// pendingIndex is only stored and returned here; nothing in this class reads it.
        /// </summary>
        public void SetPendingIndex(int index) {
            pendingIndex = index;
        }
        public int GetPendingIndex() {
            int index = pendingIndex;
            return index;
        }
        public string PeekName() {
            string name = names[size - 1];
            return name;
        }
        public string NameAt(int index) {
            string name = names[index];
            return name;
        }
        /// <summary>
        /// Despite its name, this sets the counter of the top entry only. The index-taking readers
        /// NameAt and CountAt accept any depth below size.
        /// </summary>
        public void SetCountAt(int value) {
            counts[size - 1] = value;
        }
        public int CountAt(int index) {
            int value = counts[index];
            return value;
        }
        public void IncrementTopCount() {
            counts[size - 1]++;
        }
        public int GetSize() {
            int value = size;
            return value;
        }
        /// <summary>
        /// Builds the path from the bottom level up, with one "/" segment per level. Named levels
        /// use their name; an empty name becomes "[n]" with that depth's occurrence number, e.g.
        /// levels "root", "" (2nd occurrence), "x" give "/root/[2]/x". An empty stack gives "".
        /// </summary>
        public string ToPathString() {
            string path = "";
            int index = 0;
            while (index < size) {
                bool unnamed = names[index].Length <= 0;
                if (!unnamed) {
                    path = path + "/" + names[index];
                } else {
                    path = path + "/[" + occurrences[index] + "]";
                }
                index++;
            }
            string result = path;
            return result;
        }
        private string[] names = new string[16];
        private int[] counts = new int[16];
        private int[] occurrences = new int[16];
        private int capacity = 16;
        private int size = 0;
        private int pendingIndex = 0;
    }
    /// <summary>
    /// Holds the tokens of one path expression and hands them out in order. Load replaces any
    /// previous token list and rewinds the position.
    /// </summary>
    internal sealed class PathReader {
        private List<string> tokens = null;
        private int position = 0;
        public void Load(string path) {
            this.tokens = Tokenize(path);
            position = 0;
        }
        /// <summary>
        /// Returns null both before any Load and once every token has been consumed, so null marks
        /// the end of the stream.
        /// </summary>
        public string Next() {
            string token;
            bool available = this.tokens != null && HasNext();
            if (!available) {
                token = null;
            } else {
                token = this.tokens[position++];
            }
            return token;
        }
        public bool HasNext() {
            bool available = this.tokens != null && position < this.tokens.Count;
            return available;
        }
        /// <summary>
        /// Decides from the text's shape alone whether it is a path expression. Tests run in order
        /// and the first match wins. A leading "$" means yes ("$.a"). A leading "/" means no
        /// ("/a/b"). Containing both "['" and "']" (the latter past position 0) means yes
        /// ("a['b']"). Otherwise yes only when the first dot is past position 0 and is followed by
        /// a character other than "." or "/": "a.b" is true, while "a..b", ".a" and "a." are false.
        /// </summary>
        public static bool IsPathExpression(string path) {
            // When ByteStringHelper.AN reports true for the text, no further test runs and the
            // result is false.
            bool flag = !ByteStringHelper.AN(path);
            int dot;
            bool result;
            if (!flag) {
                result = false;
            } else {
                flag = !(path[0] == '$');
                if (!flag) {
                    result = true;
                } else {
                    flag = !(path[0] == '/');
                    if (!flag) {
                        result = false;
                    } else {
                        flag = path.IndexOf("['", StringComparison.Ordinal) < 0 || !(path.IndexOf("']", StringComparison.Ordinal) > 0);
                        if (!flag) {
                            result = true;
                        } else {
                            // Only the first dot is examined; later dots do not affect the result.
                            dot = path.IndexOf('.');
                            flag = dot <= 0 || path.Length <= dot + 1 || path[dot + 1] == '.' || path[dot + 1] == '/';
                            if (!flag) {
                                result = true;
                            } else {
                                result = false;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Splits a path into tokens on ".", "[" and "]", while text inside single quotes is
        /// skipped over as one unit. start marks where the current token began. Each delimiter
        /// hands the span from start to the delimiter to ByteStringHelper.k and then moves start
        /// past it. Empty spans between adjacent delimiters are dropped. An empty path yields an
        /// empty list.
        /// </summary>
        private static List<string> Tokenize(string path) {
            var parts = new List<string>();
            int start = 0;
            int length = path.Length;
            bool flag;
            List<string> result;
            if (length <= 0) {
                result = parts;
            } else {
                // Seeded with a character that is neither "." nor "'", so the first character
                // never looks like part of ".." or a closing quote.
                char previous = '0';
                for (int index = 0; index < length; index++) {
                    char current = path[index];
                    switch (current) {
                        // A second consecutive dot emits the literal token ".." in place of a
                        // span, which keeps the recursive-descent marker in "a..b". A single dot
                        // emits the span before it, e.g. "a.b" calls k with bounds 0 and 1, then
                        // start becomes 2.
                        case '.':
                            flag = previous == '.';
                            if (!flag) {
                                flag = index - start <= 0;
                                if (!flag) {
                                    parts.Add(ByteStringHelper.k(path, start, index));
                                }
                            } else {
                                parts.Add("..");
                            }
                            start = index + 1;
                            break;
                        // start is left on the "[" itself rather than past it, so an unquoted
                        // bracket token keeps both brackets when "]" is reached.
                        case '[':
                            flag = index - start <= 0;
                            if (!flag) {
                                parts.Add(ByteStringHelper.k(path, start, index));
                            }
                            start = index;
                            break;
                        // If the character before "]" is a quote, the bounds start+2 and index-1
                        // step over the leading "['" and the trailing "'" of a quoted name.
                        // Otherwise the span runs from "[" through "]" inclusive. Example: in
                        // "x[0]", "[" at 1 and "]" at 3 give bounds 1 and 4.
                        case ']':
                            flag = previous == '\'';
                            if (!flag) {
                                parts.Add(ByteStringHelper.k(path, start, index + 1));
                            } else {
                                parts.Add(ByteStringHelper.k(path, start + 2, index - 1));
                            }
                            start = index + 1;
                            break;
                        // Jumps index to the matching closing quote so that dots and brackets
                        // inside quotes are not treated as delimiters. previous then holds the
                        // quote, which the following "]" relies on. Without a closing quote, index
                        // stays put and scanning resumes normally.
                        case '\'':
                            int scan;
                            for (scan = index + 1; scan < length; ++scan) {
                                flag = path[scan] == '\'';
                                if (flag) {
                                    index = scan;
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    previous = current;
                }
                // Whatever follows the last delimiter is passed to ByteStringHelper.CU from start
                // as the final token; nothing is added when the path ends on a delimiter.
                flag = start >= length;
                if (!flag) {
                    parts.Add(ByteStringHelper.CU(path, start));
                }
                result = parts;
            }
            return result;
        }
    }
    /// <summary>
    /// One record of the packed part list: a header, a name table, entryCount values, optional
    /// fields, and an opaque extra block.
    /// </summary>
    internal sealed class MessagePart {
        public int totalLength;
        public int entryCount;
        public int altOffset;
        public int kind;
        public int flags;
        public int trailerLength;
        public int parentIndex;
        public PemLineBuffer nameTable = new PemLineBuffer();
        public StringList valueTable = new StringList();
        public BufferWriter extraTable = new BufferWriter();
        public MessagePart() {
            totalLength = 0;
            entryCount = 0;
            altOffset = 0;
            kind = 0;
            flags = 0;
            trailerLength = 0;
            parentIndex = 0;
        }
        /// <summary>
        /// Fields are read in a fixed order that must match the writer: length, entry count, name
        /// table, the values, altOffset (absent when version is 1), kind, flags, parent index,
        /// extra block, then an optional trailer. The reader's W() value is captured first so the
        /// bytes consumed by this record can be measured against totalLength.
        /// </summary>
        public void ReadFrom(int version, IBufferCursor reader) {
            totalLength = reader.k();
            int start = reader.W();
            entryCount = reader.x();
            nameTable.T(reader.Wv(reader.x()));
            int index;
            for (index = 0; index < entryCount; index++) {
                valueTable.AddItem(ByteStringHelper.Ag(reader.Wv(reader.x())));
            }
            bool flag = version == 1;
            if (!flag) {
                altOffset = reader.k();
            }
            kind = reader.k();
            flags = reader.B();
            parentIndex = reader.x();
            int extraLength = reader.x();
            extraTable.WriteBytes(reader.Wv(extraLength), extraLength);
            // The trailer is read only when totalLength minus the growth of W() since the record
            // began is 4 or more. Example: totalLength 40 with W() moving from 10 to 46 leaves 4,
            // so it is read; moving to 47 leaves 3, so trailerLength stays 0.
            flag = totalLength - reader.W() + start < 4;
            if (!flag) {
                trailerLength = reader.k();
            }
        }
    }
    /// <summary>
    /// Decodes the part list held in buffer and answers lookups by parent index and name. Read must
    /// fill parts before FindParts can match anything. A successful lookup leaves its results in
    /// reserved, scratch and output.
    /// </summary>
    internal sealed class MimeDocument {
        public int formatVersion;
        public int rootLevel;
        public ExtensionList parts = new ExtensionList();
        public PemLineBuffer buffer = new PemLineBuffer();
        public PemLineBuffer reserved = new PemLineBuffer();
        public PemLineBuffer scratch = new PemLineBuffer();
        public PemLineBuffer output = new PemLineBuffer();
        /// <summary>
        /// The second header value, rootLevel, is what each MessagePart.ReadFrom receives as its
        /// version, so records carry altOffset unless that value is 1. Records are read until M()
        /// stops reporting a positive value.
        /// </summary>
        public void Read() {
            byte[] data = ChainValidator.ml(buffer.g());
            var reader = new IBufferCursor(data);
            formatVersion = reader.B();
            rootLevel = reader.B();
            while (reader.M() > 0) {
                var part = new MessagePart();
                part.ReadFrom(rootLevel, reader);
                parts.Add(part);
            }
        }
        /// <summary>
        /// Returns false without touching any output when buffer.V() is not positive or when no
        /// part has the given parent index. Otherwise it picks one matching part and copies its
        /// extra bytes, its name table, and its values joined by "/" into reserved, scratch and
        /// output.
        /// </summary>
        public bool FindParts(int parentIndex, string name) {
            bool flag = buffer.V() <= 0;
            if (!flag) {
                var matches = new ExtensionList();
                int index;
                for (index = 0; index < parts.Count; ++index) {
                    MessagePart part = (MessagePart)parts[index];
                    flag = !(parentIndex == part.parentIndex);
                    if (!flag) {
                        matches.Add(index);
                    }
                }
                // Narrowing by name happens only when several parts share the parent and
                // ByteStringHelper.AN does not report true for the name; a single candidate is
                // used as is.
                flag = matches.Count <= 1 || ByteStringHelper.AN(name);
                if (!flag) {
                    // Walks the candidates backwards and drops those whose name table does not
                    // report the name, but stops once one is left, so the list is never emptied.
                    // Example: candidates 2, 5, 7 where only 5 matches leaves 5; if none match, 7
                    // and 5 are dropped and 2 is used.
                    for (index = matches.Count - 1; index >= 0 && matches.Count > 1; --index) {
                        MessagePart part = (MessagePart)parts.I((int)matches[index]);
                        flag = part.nameTable.Y(name);
                        if (!flag) {
                            matches.RemoveAt(index);
                        }
                    }
                }
                flag = matches.Count <= 0;
                if (!flag) {
                    MessagePart part = (MessagePart)parts.I((int)matches[0]);
                    reserved.O(part.extraTable.GetBytes(), part.extraTable.Length());
                    scratch.dw(part.nameTable);
                    output.R();
                    int level;
                    // Values are joined in entry order with "/" only between them, e.g. "a", "b",
                    // "c" become "a/b/c"; with entryCount 0 nothing is appended after output.R().
                    for (level = 0; level < part.entryCount; level++) {
                        flag = level == 0;
                        if (!flag) {
                            output.d("/");
                        }
                        output.d(part.valueTable.GetItem(level));
                    }
                    return true;
                }
            }
            return false;
        }
    }
    internal sealed class AttachmentList {
        public ExtensionList items = new ExtensionList();
    }
    internal sealed class EncodedChunk {
        public int offset;
        public byte[] headerBytes;
        public byte[] bodyBytes;
    }
    /// <summary>
    /// Clone uses MemberwiseClone, a shallow copy: the clone shares the headers and children lists
    /// and every byte array with the original, so changing their contents affects both.
    /// </summary>
    internal sealed class ContentState : CertificateBase {
        public override object Clone() {
            object copy = MemberwiseClone();
            return copy;
        }
        public string charsetName = "";
        public string encodingName = "";
        public int lineLength = 0;
        public byte[] payload = ByteHelpers.y;
        public long startOffset = 0L;
        public long endOffset = 0L;
        public long bytesRead = 0L;
        public long bytesWritten = 0L;
        public ExtensionList headers = new ExtensionList();
        public ExtensionList children = new ExtensionList();
        public bool isComplete = false;
        public int sequence = 0;
        public byte[] encodedPayload = ByteHelpers.y;
        public byte[] decodedPayload = ByteHelpers.y;
    }
    /// <summary>
    /// Sends data as length-prefixed frames to the host and port given by sourceInfo, and rebuilds
    /// incoming frames in a separate buffer per "host:port" key. SetActive(true) must not be called
    /// twice in a row. Each SetActive call drops any partly received frames.
    /// </summary>
    internal sealed class MultipartWriter : Connection {
        /// <summary>
        /// sourceInfo must also be a ThreadedSession, because SetConnected casts it. A sink that is
        /// not an EventSink is ignored, and errors are then not forwarded.
        /// </summary>
        public MultipartWriter(object sink, object owner, SourceInfo source) : base(null, owner) {
            sourceInfo = source;
            bool notSink = !(sink is EventSink);
            if (!notSink) {
                eventSink = (EventSink)sink;
            }
        }
        public bool IsActive() {
            bool value = active;
            return value;
        }
        /// <summary>
        /// Throws code 104 only when turning on a writer that is already on. Each accepted call
        /// replaces the reassembly table, and turning off also disconnects.
        /// </summary>
        public void SetActive(bool value) {
            bool flag = !this.IsActive() || !value;
            if (!flag) {
                throw new CertificateException(104, "Control is already Active.");
            }
            active = value;
            buffers = new Hashtable();
            flag = value;
            if (!flag) {
                SetConnected(false);
            }
        }
        /// <summary>
        /// Null or zero-length input is ignored. Otherwise the data is combined with a prefix from
        /// ByteStringHelper.AO(length) and sent with W. When u() reports true and cW() and cM()
        /// already equal the target host and port, the current state is reused. A different target
        /// goes through SetConnected(false), the new host and port, and SetConnected(true). When
        /// u() is false, D and q are first set from sourceInfo.
        /// </summary>
        public void WriteData(byte[] data, int length) {
            bool flag = data != null && length != 0;
            if (!flag) {
            } else {
                byte[] prefix = ByteStringHelper.AO(length);
                data = ByteStringHelper.CT(prefix, data);
                // The count grows by 4 so that W sends the prefix together with the original
                // bytes.
                length += 4;
                string host = this.sourceInfo.Xj();
                int port = this.sourceInfo.XB();
                t(0);
                flag = !this.u();
                if (!flag) {
                    flag = this.cW().Equals(host) && cM() == port;
                    if (!flag) {
                        SetConnected(false);
                        this.lr(host);
                        this.lv(port);
                        SetConnected(true);
                    }
                } else {
                    D(this.sourceInfo.Xy());
                    q(this.sourceInfo.XR());
                    this.lr(host);
                    this.lv(port);
                    SetConnected(true);
                }
                W(data, 0, length);
            }
        }
        /// <summary>
        /// Wraps the change in u(connected) between h(60) and h with the MaxParts value of
        /// sourceInfo taken as a ThreadedSession.
        /// </summary>
        private void SetConnected(bool connected) {
            h(60);
            this.u(connected);
            h(((ThreadedSession)sourceInfo).GetDbcsFlag());
        }
        /// <summary>
        /// Accumulates bytes for one remote endpoint until a whole frame is present. The first 4
        /// bytes give the body length, and the body is handed to sourceInfo.u. At most one frame is
        /// delivered per call; bytes of a following frame stay buffered until more data arrives for
        /// that key. Example: 14 buffered bytes with length 10 deliver bytes 4 to 14 and empty the
        /// buffer.
        /// </summary>
        private void HandleIncoming(byte[] data, string host, int port) {
            string key = host + ":" + port;
            ByteBuffer pending;
            int frameLength;
            bool flag = !buffers.ContainsKey(key);
            if (!flag) {
                pending = (ByteBuffer)SystemUtils.SyncGet(buffers, key);
            } else {
                pending = new ByteBuffer();
                SystemUtils.SyncSet(buffers, key, pending);
            }
            pending.AppendBytes(data);
            flag = pending.Length() < 4;
            if (flag) {
                return;
            }
            frameLength = ByteStringHelper.Y(pending.ToArray(), 0, 4);
            // A negative length cannot be framed, so everything buffered for this endpoint is
            // discarded.
            flag = frameLength < 0;
            if (flag) {
                pending.RemoveRange(0, pending.Length());
                return;
            }
            flag = pending.Length() - 4 < frameLength;
            if (!flag) {
                this.sourceInfo.u(pending.Slice(4, frameLength + 4), host, port);
                pending.RemoveRange(0, frameLength + 4);
            }
        }
        public override void l(int code, string message) {
        }
        /// <summary>
        /// Incoming data is attributed to the endpoint currently set through cW() and cM(), so
        /// frames are keyed by that endpoint rather than by anything carried in the data.
        /// </summary>
        public override void y(byte[] data, bool last) {
            this.HandleIncoming(data, this.cW(), cM());
        }
        public override void s(int code, string message) {
        }
        public override void a(int code, string message) {
            this.ForwardError(code, message);
        }
        public override void K() {
        }
        public override void o(string message) {
        }
        public override void a(byte[] data, string source, string target, string text, bool[] flags) {
        }
        public void ForwardError(int code, string message) {
            bool noSink = this.eventSink == null;
            if (!noSink) {
                this.eventSink.F(code, message);
            }
        }
        private bool active = false;
        private SourceInfo sourceInfo = null;
        private EventSink eventSink = null;
        private Hashtable buffers = new Hashtable();
    }
    /// <summary>
    /// Holds the MIME parsing options and the list of parsed parts, and extracts a part's bytes on
    /// request. Options are read or written by name through ApplyConfig. The listener, when one is
    /// a BK, receives header and body notifications.
    /// </summary>
    internal sealed class ParserSettings : ThreadedSession {
        private HttpRequestSender decoder = null;
        private int parserState = 0;
        private int sourceKind = 0;
        private string boundary = "boundary";
        private int maxParts = 100;
        private bool dontQuoteBoundary = false;
        private bool includeHeaders = false;
        private bool allowBlankLine = false;
        private byte[] headerBytes = SessionBase.EmptyBytes;
        private byte[] sourceData = SessionBase.EmptyBytes;
        private long sourceOffset = 0L;
        private int partIndex = 0;
        private bool dontFoldHeaders = false;
        private bool ignoreInvalidQP = false;
        private bool atStart = true;
        private string tempFilePath = "";
        private ExtensionList parts = new ExtensionList();
        private MimePart bodyPart = null;
        private DataStream inputStream = null;
        private DataStream outputStream = null;
        private BK partListener = null;
        private bool requireVersionHeader = false;
        private bool autoJapaneseCharset = false;
        private bool allowMissingBoundary = false;
        private bool sanitizeFilename = false;
        private string alternateCharsetNames = "";
        public ParserSettings(object listener, object owner) : base(owner) {
            bool notListener = !(listener is BK);
            if (!notListener) {
                this.partListener = (BK)listener;
            }
            this.ResetState();
        }
        /// <summary>
        /// Restores every option to its default, starting with MaxParts 100 and the boundary text
        /// "boundary". It creates a fresh decoder, an empty part list and a new body part.
        /// partListener and alternateCharsetNames are left untouched.
        /// </summary>
        private void ResetState() {
            decoder = new HttpRequestSender(null, new object());
            parserState = 0;
            sourceKind = 0;
            boundary = "boundary";
            maxParts = 100;
            dontQuoteBoundary = false;
            includeHeaders = false;
            allowBlankLine = false;
            headerBytes = SessionBase.EmptyBytes;
            sourceData = SessionBase.EmptyBytes;
            sourceOffset = 0L;
            partIndex = 0;
            dontFoldHeaders = false;
            ignoreInvalidQP = false;
            atStart = true;
            tempFilePath = "";
            parts = new ExtensionList();
            inputStream = null;
            outputStream = null;
            requireVersionHeader = false;
            autoJapaneseCharset = false;
            allowMissingBoundary = false;
            sanitizeFilename = false;
            this.bodyPart = this.GetThreadCulture();
        }
        public void SetFoldHeaders(bool value) {
            dontFoldHeaders = value;
        }
        public bool GetSyncRoot() {
            bool value = dontFoldHeaders;
            return value;
        }
        public bool GetTimeoutSetting() {
            bool value = autoJapaneseCharset;
            return value;
        }
        public void SetAutoJapaneseCharset(bool value) {
            autoJapaneseCharset = value;
        }
        public bool GetAllowMissingBoundary() {
            bool value = allowMissingBoundary;
            return value;
        }
        public void SetStatusBit(bool value) {
            allowMissingBoundary = value;
        }
        public bool GetValueText() {
            bool value = sanitizeFilename;
            return value;
        }
        public void SetSynchronizeEvents(bool value) {
            sanitizeFilename = value;
        }
        /// <summary>
        /// Matches config against known option names in order. When config.I() is true, the current
        /// value is returned as text; otherwise the value is taken from config and "" is returned.
        /// Example: "MaxParts" with I() true returns "100" after a reset. Unknown names go to the
        /// base class.
        /// </summary>
        protected internal override string ApplyConfig(AttributeSource config) {
            bool flag = !config.A("TempFilePath");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetLabel();
                }
                this.SetTempFilePath(config.d());
                return "";
            }
            flag = !config.A("MaxParts");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetDbcsFlag() + "";
                }
                this.SetMaxParts(config.U());
                return "";
            }
            flag = !config.A("IncludeHeaders");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.includeHeaders + "";
                }
                this.includeHeaders = config.g();
                return "";
            }
            flag = !config.A("RequireVersionHeader");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.requireVersionHeader + "";
                }
                this.requireVersionHeader = config.g();
                return "";
            }
            flag = !config.A("DontFoldHeaders");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetSyncRoot() + "";
                }
                this.SetFoldHeaders(config.g());
                return "";
            }
            // FoldHeaders is the inverse view of the same field as DontFoldHeaders, so setting
            // FoldHeaders to true stores false.
            flag = !config.A("FoldHeaders");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return !this.GetSyncRoot() + "";
                }
                this.SetFoldHeaders(!config.g());
                return "";
            }
            flag = !config.A("DontQuoteBoundary");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetValueSlot() + "";
                }
                this.SetQuoteBoundary(config.g());
                return "";
            }
            flag = !config.A("AllowBlankLineBeforeHeaders");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.IsAbsoluteTimeout() + "";
                }
                this.SetAllowBlankLine(config.g());
                return "";
            }
            flag = !config.A("IgnoreInvalidQPEncoding");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.ignoreInvalidQP + "";
                }
                this.ignoreInvalidQP = config.g();
                return "";
            }
            flag = !config.A("AutoJapaneseCharset");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetTimeoutSetting() + "";
                }
                this.SetAutoJapaneseCharset(config.g());
                return "";
            }
            flag = !config.A("AllowMissingBoundary");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetAllowMissingBoundary() + "";
                }
                this.SetStatusBit(config.g());
                return "";
            }
            flag = !config.A("SanitizeFilename");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.GetValueText() + "";
                }
                this.SetSynchronizeEvents(config.g());
                return "";
            }
            flag = !config.A("AlternateCharsetNames");
            if (!flag) {
                flag = !config.I();
                if (!flag) {
                    return this.alternateCharsetNames;
                }
                this.alternateCharsetNames = config.H();
                return "";
            }
            // BodyOffset, PartsOffset and PartsLength can only be read. When I() is false they
            // fall through to the base class, and PartsOffset or PartsLength throws code 202 for a
            // bad index from config.F().
            flag = !config.A("BodyOffset") || !config.I();
            if (!flag) {
                return this.bodyPart != null ? this.bodyPart.q + "" : "";
            }
            flag = !config.A("PartsOffset") || !config.I();
            if (!flag) {
                MimePart part = this.GetPart(config.F());
                return part != null ? part.bbb + "" : "";
            }
            flag = !config.A("PartsLength") || !config.I();
            if (!flag) {
                MimePart part = this.GetPart(config.F());
                return part != null ? part.bbc + "" : "";
            }
            return base.ApplyConfig(config);
        }
        /// <summary>
        /// -1 means no limit. When the list already holds more parts than the new limit,
        /// parts.p(value) is called; e.g. 5 parts with limit 3 call p(3), while limit -1 leaves the
        /// list as is.
        /// </summary>
        public void SetMaxParts(int value) {
            maxParts = value;
            bool flag = parts.Count <= value || value == -1;
            if (!flag) {
                parts.p(value);
            }
        }
        public int GetDbcsFlag() {
            int value = maxParts;
            return value;
        }
        public void SetTempFilePath(string value) {
            tempFilePath = ByteStringHelper.C(value);
        }
        public string GetLabel() {
            string value = tempFilePath;
            return value;
        }
        public bool GetValueSlot() {
            bool value = dontQuoteBoundary;
            return value;
        }
        public void SetQuoteBoundary(bool value) {
            dontQuoteBoundary = value;
        }
        public bool IsAbsoluteTimeout() {
            bool value = allowBlankLine;
            return value;
        }
        public void SetAllowBlankLine(bool value) {
            allowBlankLine = value;
        }
        /// <summary>
        /// Throws code 202 for any index outside 0 to Count-1 instead of returning null.
        /// </summary>
        public MimePart GetPart(int index) {
            bool inRange = index >= 0 && index < this.parts.Count;
            if (!inRange) {
                throw new CertificateException(202, "MIMEPart index was outside the bounds of the array.");
            }
            MimePart part = (MimePart)this.parts[index];
            return part;
        }
        /// <summary>
        /// Copies one part's byte range from the parsed source into a temporary file (toFile true)
        /// or into memory. The range is read through LengthLimitedStream at part.q for part.bba
        /// bytes, and the decode step is chosen by part.U(). The decoder's input and output fields
        /// are set only for the length of this call and are cleared in finally.
        /// </summary>
        public void WriteToFile(MimePart part, bool toFile) {
            DataStream source = null;
            bool closeSource = true;
            int startPosition = 0;
            try {
                // sourceKind selects the source: 1 opens a file whose name is taken from
                // sourceData (through the CharsetUtil.x() charset when that is non-empty), 2 reads
                // sourceData as bytes, and 6 reuses inputStream. Any other value leaves source
                // null.
                switch (this.sourceKind) {
                    case 1:
                        try {
                            bool noCharset = CharsetUtil.x().Length <= 0;
                            string fileName;
                            if (!noCharset) {
                                fileName = ByteStringHelper.CS(this.sourceData, CharsetUtil.x());
                            } else {
                                fileName = ByteStringHelper.Ag(this.sourceData);
                            }
                            source = new BufferedStream(new FileChunkReader(fileName));
                        } catch (IOException e) {
                            throw new CertificateException(303, "Could not open file \"" + ByteStringHelper.Ag(this.bodyPart.bay) + "\".");
                        }
                        break;
                    case 2:
                        source = new ByteStreamReader(this.sourceData);
                        break;
                    // The caller's stream is borrowed: closeSource is false so the limited stream
                    // never closes it. Its lK() value is saved so the finally block can call la
                    // with how far it moved.
                    case 6:
                        source = this.inputStream;
                        try {
                            startPosition = this.inputStream.lK();
                        } catch (IOException e) {
                        }
                        closeSource = false;
                        break;
                    default:
                        break;
                }
                this.decoder.bhp = new LengthLimitedStream(source, part.q, part.bba, closeSource);
                LocalFileUtil localFile = null;
                // A temporary file is created through LocalFileUtil.e with tempFilePath; failure
                // to create it is reported as code 306.
                bool inMemory = !toFile;
                if (!inMemory) {
                    try {
                        localFile = LocalFileUtil.e(this.tempFilePath);
                        this.decoder.bhq = new BufferedOutput(new FileChunkWriter(localFile));
                    } catch (IOException e) {
                        throw new CertificateException(306, "Could not create temporary file.");
                    }
                } else {
                    this.decoder.bhq = new MemoryChunkWriter();
                }
                try {
                    int count;
                    // U() value 1 calls Hd with the IgnoreInvalidQPEncoding option, 2 calls Tb,
                    // and 5 calls Tr then Tl. Any other value copies the range unchanged in 64 KiB
                    // chunks until lE returns 0 or less. An IOException during this step becomes
                    // code 304.
                    switch (part.U()) {
                        case 1:
                            this.decoder.Hd(this.ignoreInvalidQP);
                            break;
                        case 2:
                            this.decoder.Tb();
                            break;
                        case 5:
                            this.decoder.Tr();
                            this.decoder.Tl();
                            break;
                        default:
                            byte[] chunk = new byte[65536];
                            while ((count = this.decoder.bhp.lE(chunk)) > 0) {
                                this.decoder.bhq.D(chunk, 0, count);
                            }
                            break;
                    }
                } catch (IOException e) {
                    throw new CertificateException(304, "Could not write to file.");
                }
                // A file result is recorded through Py with the file's g() value; a memory result
                // replaces part.bay with the collected bytes.
                inMemory = !toFile;
                if (!inMemory) {
                    part.Py(localFile.g());
                } else {
                    part.bay = ((MemoryChunkWriter)this.decoder.bhq).T();
                }
            } finally {
                // Cleanup runs even after an exception. The input is closed unless it is the
                // borrowed stream of kind 6, the output's lf() is called, and IOExceptions raised
                // here are swallowed so they cannot hide the original error.
                bool skip = this.decoder.bhp == null || 6 == this.sourceKind;
                if (!skip) {
                    try {
                        this.decoder.bhp.Close();
                    } catch (IOException e) {
                    }
                }
                skip = this.decoder.bhq == null;
                if (!skip) {
                    try {
                        this.decoder.bhq.lf();
                    } catch (IOException e) {
                    }
                }
                // For kind 6, inputStream.la is called with the distance lK() moved since the
                // start.
                skip = !(6 == this.sourceKind);
                if (!skip) {
                    skip = this.inputStream == null;
                    if (!skip) {
                        try {
                            this.inputStream.la(this.inputStream.lK() - startPosition);
                        } catch (IOException e) {
                        }
                    }
                }
                // Clearing both fields keeps a later call from seeing this call's streams.
                this.decoder.bhp = null;
                this.decoder.bhq = null;
            }
        }
        /// <summary>
        /// Both this method and CreateDefaultPart build a new MimePart bound to this settings
        /// object; ResetState uses this one for bodyPart.
        /// </summary>
        protected internal MimePart GetThreadCulture() {
            MimePart part = new MimePart(false, this);
            return part;
        }
        protected internal MimePart CreateDefaultPart() {
            MimePart part = new MimePart(false, this);
            return part;
        }
        /// <summary>
        /// Both notifications are dropped silently when no BK listener was supplied.
        /// </summary>
        public void NotifyHeader(int index, string name, byte[] value) {
            bool noListener = this.partListener == null;
            if (!noListener) {
                this.partListener.s(index, name, value);
            }
        }
        public void NotifyBody(int index) {
            bool noListener = this.partListener == null;
            if (!noListener) {
                this.partListener.y(index);
            }
        }
        public void AddPart(MimePart part) {
            parts.Add(part);
        }
        private static System.Random random = new System.Random();
    }
    /// <summary>
    /// Read-only view over a window of another stream, starting at a given offset for a given
    /// length, where length -1 means read to the end. A failure to reach the offset is stored and
    /// thrown on the first read, not from the constructor.
    /// </summary>
    internal sealed class LengthLimitedStream : DataStream {
        /// <summary>
        /// source.la(offset) must return exactly offset; any other result or an IOException is
        /// recorded as the pending error.
        /// </summary>
        internal LengthLimitedStream(DataStream source, long offset, long length, bool closeSource) {
            this.source = source;
            try {
                bool skipped = source.la(offset) == offset;
                if (!skipped) {
                    error = new IOException();
                }
            } catch (IOException e) {
                error = e;
            }
            remaining = length;
            this.closeSource = closeSource;
        }
        /// <summary>
        /// Clamps count so it never runs past the buffer end, then copies one byte at a time until
        /// count bytes or end of data. It returns how many bytes were copied, 0 at the end.
        /// Example: buffer length 10, offset 8, count 5 reads at most 2 bytes.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) {
            bool fits = offset + count <= buffer.Length;
            if (!fits) {
                count = buffer.Length - offset;
            }
            int index;
            for (index = 0; index < count; index++) {
                int value = this.ReadByte();
                bool end = value == -1;
                if (end) {
                    break;
                }
                buffer[offset++] = (byte)value;
            }
            int result = index;
            return result;
        }
        /// <summary>
        /// Each call first rethrows any error stored by the constructor. With remaining 3, three
        /// calls return source bytes and the fourth returns -1 without touching the source.
        /// </summary>
        public override int ReadByte() {
            int result;
            bool flag = error == null;
            if (!flag) {
                throw error;
            }
            // -1 is the unlimited marker: bytes come straight from the source and remaining is
            // never decremented.
            flag = remaining == -1L;
            if (!flag) {
                flag = remaining > 0L;
                if (!flag) {
                    result = -1;
                } else {
                    remaining--;
                    result = source.ReadByte();
                }
            } else {
                result = source.ReadByte();
            }
            return result;
        }
        /// <summary>
        /// The underlying stream is closed only when it is owned; for a borrowed stream, Close does
        /// nothing.
        /// </summary>
        public override void Close() {
            bool keepOpen = !closeSource;
            if (!keepOpen) {
                source.Close();
            }
        }
        private DataStream source;
        private long remaining;
        private IOException error = null;
        private bool closeSource = true;
    }
}
