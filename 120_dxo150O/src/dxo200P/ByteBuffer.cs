namespace dxo200P {
    internal sealed class ByteBuffer {
        /// <summary>
        /// Backing array. Only the first `length` bytes are content; the rest is spare capacity
        /// that EnsureCapacity enlarges.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Count of live bytes. The search, copy and text methods bound themselves by this rather
        /// than by buffer.Length, so bytes left past it are ignored.
        /// </summary>
        private int length;
        /// <summary>
        /// Size that Reset restores the backing array to; set by the capacity constructor and by
        /// Reset(int).
        /// </summary>
        private int initialCapacity;
        internal ByteBuffer() : this(256) {
        }
        internal ByteBuffer(byte[] data) : this(data, 0, data.Length) {
        }
        /// <summary>
        /// Starts with a 256-byte array, then Set either writes into it or, when count is 256 or
        /// more, swaps in whatever SNF.p returns.
        /// </summary>
        internal ByteBuffer(byte[] data, int offset, int count) : this(256) {
            this.Set(data, offset, count);
        }
        /// <summary>
        /// Field initializers run before any constructor body, so every constructor starts with
        /// this encoding name until SetEncoding changes it.
        /// </summary>
        private string encodingName = SNF.h().WebName;
        internal ByteBuffer(int capacity) {
            buffer = new byte[capacity];
            this.initialCapacity = capacity;
        }
        internal ByteBuffer SetEncoding(string name) {
            this.encodingName = name;
            return this;
        }
        /// <summary>
        /// Unlike Clear, this replaces the array whenever its size differs from initialCapacity;
        /// for example, a buffer grown to 400 bytes with capacity 256 gets a fresh 256-byte array.
        /// </summary>
        internal void Reset() {
            this.length = 0;
            if (buffer.Length != this.initialCapacity) {
                buffer = new byte[this.initialCapacity];
            }
        }
        /// <summary>
        /// Keeps the array and its old bytes; only the logical length drops to zero.
        /// </summary>
        internal void Clear() {
            this.length = 0;
        }
        internal void Reset(int capacity) {
            this.initialCapacity = capacity;
            Reset();
        }
        /// <summary>
        /// The strict comparison sends a count equal to the current array size to the else branch.
        /// Old bytes past count stay in the array but fall outside length.
        /// </summary>
        internal ByteBuffer Set(byte[] data, int offset, int count) {
            if (buffer.Length > count) {
                SkN.s(data, offset, buffer, 0, count);
            } else {
                buffer = SNF.p(data, offset, count);
            }
            this.length = count;
            return this;
        }
        internal ByteBuffer Set(byte[] data, int count) {
            return this.Set(data, 0, count);
        }
        internal ByteBuffer Set(byte[] data) {
            return Set(data, data.Length);
        }
        internal ByteBuffer SetText(string text) {
            return this.Set(SNF.pv(text, this.encodingName));
        }
        /// <summary>
        /// An empty buffer goes through Set, which may keep or swap the array; otherwise the bytes
        /// are added after the current content.
        /// </summary>
        internal ByteBuffer SetOrAppend(byte[] data) {
            return this.length == 0 ? this.Set(data) : this.Append(data);
        }
        /// <summary>
        /// end is exclusive. Set takes a count, so end - start converts the pair, while Append
        /// takes the pair directly.
        /// </summary>
        internal ByteBuffer SetOrAppend(byte[] data, int start, int end) {
            return this.length == 0 ? this.Set(data, start, end - start) : Append(data, start, end);
        }
        internal ByteBuffer AppendText(string text) {
            return this.Append(SNF.pv(text, this.encodingName));
        }
        internal ByteBuffer Append(byte[] data) {
            return Append(data, 0, data.Length);
        }
        /// <summary>
        /// start is inclusive and end exclusive, so Append(d, 2, 5) adds 3 bytes at position
        /// length. Null data leaves the buffer unchanged.
        /// </summary>
        internal ByteBuffer Append(byte[] data, int start, int end) {
            if (data != null) {
                int count = end - start;
                EnsureCapacity(count);
                SkN.s(data, start, buffer, this.length, count);
                this.length += count;
            }
            return this;
        }
        internal ByteBuffer AppendInt(int value) {
            return this.Append(SNF.t(value));
        }
        internal ByteBuffer Append(byte value) {
            EnsureCapacity(1);
            buffer[this.length++] = value;
            return this;
        }
        /// <summary>
        /// Half-open range. A negative start, an empty range or an end past length is ignored
        /// without error. For example, with length 10, Remove(2, 5) shifts bytes 5..9 down to 2..6
        /// and leaves length 7.
        /// </summary>
        internal ByteBuffer Remove(int start, int end) {
            if (!(0 > start || start >= end || end > this.length)) {
                SkN.s(buffer, end, buffer, start, this.length - end);
                this.length -= end - start;
            }
            return this;
        }
        internal ByteBuffer Truncate(int start) {
            return Remove(start, this.length);
        }
        /// <summary>
        /// Replaces every occurrence at or after start, left to right. Resuming after the inserted
        /// newValue stops a match inside the replacement text itself. An empty oldValue makes
        /// IndexOf return -1, so nothing changes.
        /// </summary>
        internal ByteBuffer Replace(byte[] oldValue, byte[] newValue, int start) {
            if (!(0 > start || start >= this.length)) {
                while (true) {
                    int index = IndexOf(oldValue, start);
                    if (index == -1) {
                        break;
                    }
                    int tailStart = index + oldValue.Length;
                    // Example: in "aXb", replacing X with YY gives index 1, tailStart 2,
                    // newTailStart 3 and delta 1. The "b" moves to 3, YY lands at 1, length
                    // becomes 4, and the search resumes at 3.
                    int newTailStart = index + newValue.Length;
                    int delta = newTailStart - tailStart;
                    // Room is made before the tail moves so a growing replacement fits. A negative
                    // delta needs no room.
                    EnsureCapacity(delta);
                    // The tail moves before newValue is written, so the bytes after the match are
                    // not overwritten.
                    SkN.s(buffer, tailStart, buffer, newTailStart, this.length - tailStart);
                    SkN.s(newValue, 0, buffer, index, newValue.Length);
                    start = index + newValue.Length;
                    this.length += delta;
                }
            }
            return this;
        }
        internal ByteBuffer Replace(byte[] oldValue, byte[] newValue) {
            return Replace(oldValue, newValue, 0);
        }
        /// <summary>
        /// Grows to the required size plus a quarter: length 200 plus 100 more gives 375.
        /// </summary>
        private void EnsureCapacity(int additional) {
            int required = this.length + additional;
            if (buffer.Length < required) {
                byte[] grown = new byte[required + required / 4];
                SkN.s(buffer, 0, grown, 0, this.length);
                buffer = grown;
            }
        }
        internal static bool StartsWith(byte[] data, byte[] prefix) {
            if (data.Length < prefix.Length) {
                return false;
            }
            for (int i = 0; i < prefix.Length; i++) {
                if (data[i] != prefix[i]) {
                    return false;
                }
            }
            return true;
        }
        internal static bool EndsWith(byte[] data, byte[] suffix) {
            if (data.Length < suffix.Length) {
                return false;
            }
            // Walks backwards from the last byte. i starts at 1 so that data.Length - i and
            // suffix.Length - i address the final bytes.
            for (int i = 1; i <= suffix.Length; i++) {
                if (data[data.Length - i] != suffix[suffix.Length - i]) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// end is exclusive. last is one past the final start position where the pattern still
        /// fits: end 10 and a 3-byte pattern give last 8, so candidates run up to 7. An empty
        /// pattern returns -1.
        /// </summary>
        internal static int IndexOf(byte[] data, byte[] pattern, int start, int end) {
            int last = end - pattern.Length + 1;
            if (pattern.Length == 0 || last < 0) {
                return -1;
            }
            byte first = pattern[0];
            for (int i = start; i < last; i++) {
                if (data[i] == first) {
                    int j = 1;
                    while (j < pattern.Length && data[i + j] == pattern[j]) {
                        j++;
                    }
                    if (j == pattern.Length) {
                        return i;
                    }
                }
            }
            return -1;
        }
        internal static int IndexOf(byte[] data, byte[] pattern) {
            return IndexOf(data, pattern, 0, data.Length);
        }
        /// <summary>
        /// The instance searches stop at length, so stale bytes past the content never match.
        /// </summary>
        internal int IndexOf(byte[] pattern, int start) {
            return IndexOf(buffer, pattern, start, this.length);
        }
        internal int IndexOf(byte[] pattern) {
            return IndexOf(buffer, pattern, 0, this.length);
        }
        /// <summary>
        /// from is the last index a match may end on, and it is shifted back to the latest possible
        /// start: from 9 with a 3-byte pattern tests 7 first. stop is an exclusive lower bound, so
        /// -1 lets index 0 be tested.
        /// </summary>
        internal static int LastIndexOf(byte[] data, byte[] pattern, int from, int stop) {
            from -= pattern.Length - 1;
            if (from < 0) {
                return -1;
            }
            byte first = pattern[0];
            for (int i = from; i > stop; i--) {
                if (data[i] == first) {
                    int j = 1;
                    while (j < pattern.Length && data[i + j] == pattern[j]) {
                        j++;
                    }
                    if (j == pattern.Length) {
                        return i;
                    }
                }
            }
            return -1;
        }
        internal static int LastIndexOf(byte[] data, byte[] pattern) {
            return LastIndexOf(data, pattern, data.Length - 1, -1);
        }
        internal byte ByteAt(int index) {
            return buffer[index];
        }
        /// <summary>
        /// Returns a new array of exactly length bytes, unlike GetBuffer.
        /// </summary>
        internal byte[] ToArray() {
            byte[] result = new byte[this.length];
            SkN.s(buffer, 0, result, 0, this.length);
            return result;
        }
        /// <summary>
        /// end is exclusive; the caller must keep the range within length.
        /// </summary>
        internal byte[] ToArray(int start, int end) {
            byte[] result = new byte[end - start];
            SkN.s(buffer, start, result, 0, end - start);
            return result;
        }
        internal byte[] ToArray(int start) {
            return ToArray(start, this.length);
        }
        internal int GetLength() {
            return this.length;
        }
        /// <summary>
        /// Returns the live backing array, spare capacity included. Callers must pair it with
        /// GetLength, and later growth may replace it.
        /// </summary>
        internal byte[] GetBuffer() {
            return buffer;
        }
        internal static bool AreEqual(byte[] first, byte[] second) {
            if (first == null || second == null || first.Length != second.Length) {
                return false;
            }
            for (int i = 0; i < first.Length; i++) {
                if (first[i] != second[i]) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Negative offsets are clamped to zero rather than rejected. Returns false if either array
        /// holds fewer than count bytes from its offset; a count of 0 with two non-null arrays
        /// returns true.
        /// </summary>
        internal static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count) {
            if (first == null || second == null) {
                return false;
            }
            if (firstOffset < 0) {
                firstOffset = 0;
            }
            if (secondOffset < 0) {
                secondOffset = 0;
            }
            if (first.Length - firstOffset < count || second.Length - secondOffset < count) {
                return false;
            }
            for (int i = 0; i < count; i++) {
                if (first[firstOffset + i] != second[secondOffset + i]) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Passes only the live range, 0 to length, never the spare capacity.
        /// </summary>
        public string m() {
            return SNF.by(buffer, 0, this.length);
        }
        /// <summary>
        /// Uses the same encoding name that SetText and AppendText use.
        /// </summary>
        public string Q() {
            return SNF.g(buffer, 0, this.length, this.encodingName);
        }
    }
}
