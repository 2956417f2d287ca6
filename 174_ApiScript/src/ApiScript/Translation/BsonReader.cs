/*
 * Parses BSON documents incrementally from byte slices that may split a value anywhere, and
 * reports each element to an IBsonReaderHandler as start, value and end callbacks. Read points the
 * reader at a slice and calls Step repeatedly. Step is a state machine whose State field says what
 * comes next: document length, type byte, name, or a value of one type. Step returns false when
 * the bytes it needs are not all present. SavePending then copies the unread tail into
 * PendingBuffer, and every read helper drains that buffer before Input, so the next Read resumes
 * mid-value. Records for nested containers are kept in ElementTracker and recycled through
 * ElementFactory.
 */
using System;

namespace ApiScript.Translation
{
    using System.Text;

    internal class BsonReader
    {
        /// <summary>
        /// May be null; the forwarding On* methods then skip the call.
        /// </summary>
        private IBsonReaderHandler handler;
        /// <summary>
        /// Holds the records of the enclosing documents and arrays; its Root is the record for the
        /// top-level document.
        /// </summary>
        private BsonReader.ElementTracker tracker;
        protected internal byte[] Input;
        private BsonReader.ElementRecord current;
        protected internal int StartIndex;
        /// <summary>
        /// Inclusive end of the current slice: a slice of count bytes at offset ends at offset +
        /// count - 1.
        /// </summary>
        protected internal int EndIndex;
        /// <summary>
        /// Next unread index in Input; it is consumed only after PendingBuffer has no unread bytes
        /// left.
        /// </summary>
        protected internal int Position;
        /// <summary>
        /// Bytes carried over from earlier Read calls and not yet consumed; PendingOffset is the
        /// next unread index in it, and every read helper takes from here first.
        /// </summary>
        protected internal byte[] PendingBuffer;
        protected internal int PendingOffset;
        /// <summary>
        /// 1 waits for a new top-level document, 2 and 3 expect a container length, 4 and 5 a type
        /// byte, 7 and 8 a name, and higher values a value of one type (see MapTypeToState).
        /// </summary>
        protected internal int State;
        /// <summary>
        /// Turns non-array element names into strings through Lookup; the two-argument constructor
        /// lets several readers share one cache.
        /// </summary>
        private ByteKeyedCache keyCache;
        /// <summary>
        /// Collects the pattern and options of a regex value, which may arrive in separate Step
        /// calls.
        /// </summary>
        private string[] regexParts = new string[2];
        /// <summary>
        /// Reused by the fixed-size reads; 12 bytes covers the object id, the largest. Each value
        /// must be decoded before the next read overwrites the buffer.
        /// </summary>
        private byte[] scratch = new byte[12];
        /// <summary>
        /// Receives the 24 ASCII bytes produced from a 12-byte object id.
        /// </summary>
        private byte[] hexBuffer = new byte[24];
        private BsonReader.ElementFactory elementFactory = new BsonReader.ElementFactory();
        /// <summary>
        /// Starts in state 1 with an empty carry-over buffer, so the first Read begins a new
        /// top-level document.
        /// </summary>
        public BsonReader(IBsonReaderHandler readerHandler, ByteKeyedCache cache)
        {
            handler = readerHandler;
            PendingBuffer = new byte[0];
            PendingOffset = 0;
            State = 1;
            tracker = new BsonReader.ElementTracker();
            current = tracker.Root;
            this.keyCache = cache;
        }
        /// <summary>
        /// Gives this reader a fresh key cache of its own.
        /// </summary>
        public BsonReader(IBsonReaderHandler readerHandler) : this(readerHandler, new ByteKeyedCache())
        {
        }
        /// <summary>
        /// Can be called between Read calls; later callbacks go to the new handler, and null
        /// silences them.
        /// </summary>
        public void SetHandler(IBsonReaderHandler readerHandler)
        {
            handler = readerHandler;
        }
        /// <summary>
        /// Parses as much of the slice, together with the carried-over bytes, as is complete,
        /// firing callbacks as elements finish. Step runs until it reports that it needs more data,
        /// and then the unread remainder is copied aside. For example, a 10-byte document split
        /// into slices of 6 and 4 bytes completes during the second call.
        /// </summary>
        public void Read(byte[] buffer, int offset, int count)
        {
            this.Input = buffer;
            StartIndex = offset;
            this.EndIndex = offset + count - 1;
            Position = offset;
            bool more;
            do
            {
                more = Step();
            } while (more);
            // Without this, bytes left unread in Input would be lost when the next call replaces
            // Input.
            SavePending();
        }
        /// <summary>
        /// True when the current element was the first read after its container's length (state 7);
        /// false when there is no current record.
        /// </summary>
        public bool IsFlagged()
        {
            if (current == null)
            {
                return false;
            }
            return current.Flag;
        }
        /// <summary>
        /// Takes the record returned by PopElement when the tracker is not empty and reports
        /// whether its Type is 4. Step uses this to choose how an element name is read.
        /// </summary>
        public bool IsArray()
        {
            BsonReader.ElementRecord parent = !tracker.IsEmpty() ? tracker.PopElement() : null;
            return parent != null && parent.Type == 4;
        }
        /// <summary>
        /// Like IsArray, but checks for Type 3 and calls PopElement without first checking IsEmpty.
        /// </summary>
        public bool IsDocument()
        {
            BsonReader.ElementRecord parent = tracker.PopElement();
            return parent != null && parent.Type == 3;
        }
        /// <summary>
        /// Returns -1 when there is no current record; otherwise returns the subtype stored by the
        /// binary case in Step, which is 0 on a fresh or reset record.
        /// </summary>
        public int GetSubtype()
        {
            if (current == null)
            {
                return -1;
            }
            return current.Subtype;
        }
        /// <summary>
        /// Returns 3 when there is no current record, matching the type of the root record.
        /// </summary>
        public int GetElementType()
        {
            if (current == null)
            {
                return 3;
            }
            return current.Type;
        }
        /// <summary>
        /// The On* methods are virtual so a subclass can intercept values; by default each one
        /// forwards to the handler when one is set.
        /// </summary>
        protected internal virtual void OnString(string value)
        {
            if (handler != null)
            {
                handler.up(value);
            }
        }
        protected internal virtual void OnInt64(long value)
        {
            if (handler != null)
            {
                handler.uJ(value);
            }
        }
        protected internal virtual void OnInt32(int value)
        {
            if (handler != null)
            {
                handler.uq(value);
            }
        }
        protected internal virtual void OnBoolean(bool value)
        {
            if (handler != null)
            {
                handler.uu(value);
            }
        }
        /// <summary>
        /// Null means the 16 bytes matched one of the infinity or NaN masks that Step filters out.
        /// </summary>
        protected internal virtual void OnDecimal(decimal? value)
        {
            if (handler != null)
            {
                handler.uN(value);
            }
        }
        /// <summary>
        /// Null means the double that was read was NaN.
        /// </summary>
        protected internal virtual void OnDouble(double? value)
        {
            if (handler != null)
            {
                handler.uM(value);
            }
        }
        /// <summary>
        /// The name is null when a top-level document closes.
        /// </summary>
        protected internal virtual void OnElementEnd(string name)
        {
            if (handler != null)
            {
                handler.uB(name);
            }
        }
        protected internal virtual void OnNamedValue(int code, string value)
        {
            if (handler != null)
            {
                handler.Fx(code, value);
            }
        }
        /// <summary>
        /// The name is null and the type is 3 when a new top-level document begins.
        /// </summary>
        protected internal virtual void OnStartElement(string name, int type)
        {
            if (handler != null)
            {
                handler.FF(name, type);
            }
        }
        /// <summary>
        /// Hook that receives the raw bytes of a binary value before Step turns them into text; the
        /// base version does nothing.
        /// </summary>
        protected internal virtual void OnBinary(int subtype, byte[] data, int offset, int count)
        {
        }
        /// <summary>
        /// Performs one transition and returns true when it made progress, or false when the bytes
        /// it needs are not yet available. Each value case reports the value and the element's end,
        /// then moves to state 5, where the next type byte is read. A case that must read a length
        /// before it knows whether the whole value is present saves Position and PendingOffset
        /// first. On failure it restores both, so the length is read again on the next Read.
        /// </summary>
        private bool Step()
        {
            int type, savedPosition, savedOffset, length;
            string text;
            byte subtype;
            byte[] bytes;
            if (State == 1)
            {
                // A new top-level document starts once at least one byte exists; its start is
                // announced before its length is read.
                if (!HasBytes(1))
                {
                    return false;
                }
                OnStartElement((string)null, 3);
                State = 3;
            }
            // The 4-byte length of a document or array is consumed but not used; the zero type
            // byte marks the end instead.
            if (State == 2 || State == 3)
            {
                if (!HasBytes(4))
                {
                    return false;
                }
                ReadInt32();
                State = 4;
                return true;
            }
            switch (State)
            {
                // State 4 means the next byte is the first type byte inside a container, and state
                // 5 means any later one.
                case 4:
                case 5:
                    if (!HasBytes(1))
                    {
                        return false;
                    }
                    type = ReadByte() & 255;
                    // A nonzero byte starts a new element whose name follows. State 7 versus 8
                    // records whether the element is the first in its container.
                    if (type > 0)
                    {
                        current.Name = null;
                        current.Type = (short)type;
                        if (State == 4)
                        {
                            State = 7;
                        }
                        else
                        {
                            State = 8;
                        }
                        return true;
                    }
                    // A zero byte closes a container. With nothing in the tracker, this ends the
                    // top-level document, and the reader returns to state 1 for the next one.
                    if (tracker.IsEmpty())
                    {
                        OnElementEnd((string)null);
                        current = tracker.Root;
                        State = 1;
                        return true;
                    }
                    // Closing a nested container: the finished child record goes back to the
                    // factory for reuse. Current becomes the record from CreateElement, and its
                    // name is reported as ended.
                    elementFactory.Release(current);
                    current = tracker.CreateElement();
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 6:
                    // Ends the top-level document in the same way as a zero type byte with an
                    // empty tracker.
                    OnElementEnd((string)null);
                    current = tracker.Root;
                    State = 1;
                    return true;
                case 7:
                case 8:
                    // The name is a zero-terminated string, so its full length including the zero
                    // is found first; nothing is consumed unless it is all present.
                    savedPosition = Position;
                    savedOffset = PendingOffset;
                    length = FindTerminator();
                    if (length == -1 || !HasBytes(length))
                    {
                        Position = savedPosition;
                        PendingOffset = savedOffset;
                        return false;
                    }
                    // Array element names are decoded directly, and other names go through
                    // keyCache.Lookup.
                    if (IsArray())
                    {
                        current.Name = ReadString(length);
                    }
                    else
                    {
                        current.Name = ReadKey(length);
                    }
                    if (State == 7)
                    {
                        current.Flag = true;
                    }
                    else
                    {
                        current.Flag = false;
                    }
                    OnStartElement(current.Name, (int)current.Type);
                    // The type code picks the next state; an unknown code throws from
                    // MapTypeToState.
                    State = this.MapTypeToState((int)current.Type);
                    // For a nested document or array, the current record goes onto the tracker,
                    // and a recycled or new record from the factory takes over for the child's
                    // elements.
                    if (State == 3 || State == 2)
                    {
                        tracker.PushElement(current);
                        current = elementFactory.Acquire();
                    }
                    return true;
                case 9:
                    // Object id: 12 raw bytes, reported as the text built by ReadObjectId.
                    if (!HasBytes(12))
                    {
                        return false;
                    }
                    text = ReadObjectId();
                    OnString(text);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 10:
                case 11:
                case 12:
                    // Types 2, 13 and 14: an int32 length that counts the trailing zero, then that
                    // many bytes. The zero is skipped but not decoded, so length 3 with bytes h,
                    // i, 0 reports hi.
                    if (!HasBytes(4))
                    {
                        return false;
                    }
                    savedPosition = Position;
                    savedOffset = PendingOffset;
                    length = ReadInt32();
                    if (length == -1 || !HasBytes(length))
                    {
                        Position = savedPosition;
                        PendingOffset = savedOffset;
                        return false;
                    }
                    text = ReadString(length);
                    OnString(text);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 13:
                    // Type 65535: a zero-terminated string with no length prefix. FindTerminator
                    // only scans, so nothing needs restoring when bytes are missing.
                    length = FindTerminator();
                    if (length == -1 || !HasBytes(length))
                    {
                        return false;
                    }
                    text = ReadString(length);
                    OnString(text);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 14:
                    // Binary: an int32 length, one subtype byte, then the data. Five bytes must be
                    // present first. If the data is not all there, the restore also un-reads the
                    // subtype byte.
                    if (!HasBytes(5))
                    {
                        return false;
                    }
                    savedPosition = Position;
                    savedOffset = PendingOffset;
                    length = ReadInt32();
                    subtype = ReadByte();
                    if (length == -1 || !HasBytes(length))
                    {
                        Position = savedPosition;
                        PendingOffset = savedOffset;
                        return false;
                    }
                    bytes = ReadBytes(length);
                    OnBinary((int)subtype, bytes, 0, bytes.Length);
                    // The handler receives the data as the string from StringHelper.JG; the
                    // subtype stays on the record for GetSubtype.
                    text = StringHelper.JG(bytes);
                    current.Subtype = subtype;
                    OnString(text);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 15:
                    if (!HasBytes(1))
                    {
                        return false;
                    }
                    // Any nonzero byte is reported as true.
                    if (ReadByte() == 0)
                    {
                        OnBoolean(false);
                    }
                    else
                    {
                        OnBoolean(true);
                    }
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 16:
                    // Type 6 carries no bytes and is reported as a null string.
                    OnString((string)null);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 17:
                    // Type 16: a four-byte integer.
                    if (!HasBytes(4))
                    {
                        return false;
                    }
                    this.OnInt32(this.ReadInt32());
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 18:
                    // Type 18: an eight-byte integer.
                    if (!HasBytes(8))
                    {
                        return false;
                    }
                    OnInt64(this.ReadInt64());
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 19:
                    // Type 19: 16 bytes read as two 64-bit words, low first and then high.
                    if (!HasBytes(16))
                    {
                        return false;
                    }
                    bytes = ReadBytes(16);
                    long low = BinaryHelper.w(bytes, 0);
                    long high = BinaryHelper.w(bytes, 8);
                    long positiveInfinity = 8646911284551352320L;
                    long negativeInfinity = -576460752303423488L;
                    long positiveNaN = 8935141660703064064L;
                    long negativeNaN = -288230376151711744L;
                    // If the high word contains every bit of any of the four masks, null is
                    // reported; otherwise the words go to BinaryHelper.K.
                    if ((high & positiveInfinity) == positiveInfinity || (high & negativeInfinity) == negativeInfinity || (high & positiveNaN) == positiveNaN || (high & negativeNaN) == negativeNaN)
                    {
                        OnDecimal(null);
                    }
                    else
                    {
                        OnDecimal(new decimal?(BinaryHelper.K(low, high)));
                    }
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 20:
                    // Type 1: an eight-byte double; NaN is reported as null.
                    if (!HasBytes(8))
                    {
                        return false;
                    }
                    double number = ReadDouble();
                    if (double.IsNaN(number))
                    {
                        OnDouble(null);
                    }
                    else
                    {
                        OnDouble(new double?(number));
                    }
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 21:
                    if (!HasBytes(8))
                    {
                        return false;
                    }
                    // The first int32 of the 8 bytes is read as increment and the second as
                    // seconds, and only the seconds times 1000 are reported. For example, increment 1
                    // and seconds 1000 gives 1000000.
                    long increment = this.ReadInt32();
                    long seconds = this.ReadInt32();
                    OnInt64(seconds * 1000L);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 22:
                    // Type 9: an eight-byte integer, reported unchanged.
                    if (!HasBytes(8))
                    {
                        return false;
                    }
                    OnInt64(this.ReadInt64());
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 23:
                    // Type 10 has no payload and is reported as a null string.
                    OnString((string)null);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 24:
                case 25:
                    // Types 255 and 127 have no payload and are reported as null.
                    OnString((string)null);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 26:
                    // Type 12: an int32 string length, then that many bytes plus 12 more, all
                    // skipped; only null is reported. For example, length 5 skips 17 bytes after
                    // the length field.
                    if (!HasBytes(4))
                    {
                        return false;
                    }
                    savedPosition = Position;
                    savedOffset = PendingOffset;
                    length = this.ReadInt32();
                    if (length == -1 || !HasBytes(length + 12))
                    {
                        Position = savedPosition;
                        PendingOffset = savedOffset;
                        return false;
                    }
                    ReadBytes(length + 12);
                    OnString((string)null);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 27:
                    // Type 15: the int32 counts the whole value including its own four bytes, so
                    // length - 4 bytes remain to skip. For example, 20 leaves 16.
                    if (!HasBytes(4))
                    {
                        return false;
                    }
                    savedPosition = Position;
                    savedOffset = PendingOffset;
                    length = this.ReadInt32();
                    if (length == -1 || !HasBytes(length - 4))
                    {
                        Position = savedPosition;
                        PendingOffset = savedOffset;
                        return false;
                    }
                    ReadBytes(length - 4);
                    OnString((string)null);
                    OnElementEnd(current.Name);
                    State = 5;
                    return true;
                case 28:
                    // Regex: two zero-terminated strings, pattern then options, which can complete
                    // in different Read calls. The first string is parked in regexParts while the
                    // state stays 28. The second completes the value, reported as /pattern/options
                    // (ab and i give /ab/i), and both slots are then cleared for the next regex.
                    length = FindTerminator();
                    if (length == -1 || !HasBytes(length))
                    {
                        return false;
                    }
                    text = ReadString(length);
                    if (regexParts[0] == null)
                    {
                        regexParts[0] = text;
                    }
                    else
                    {
                        regexParts[1] = text;
                    }
                    if (regexParts[0] != null && regexParts[1] != null)
                    {
                        OnString("/" + regexParts[0] + "/" + regexParts[1]);
                        OnElementEnd(current.Name);
                        regexParts[0] = null;
                        regexParts[1] = null;
                        State = 5;
                    }
                    return true;
                default:
                    return true;
            }
        }
        /// <summary>
        /// Maps a BSON type byte to the state that reads its value; types 3 and 4 map to the
        /// container-length states 3 and 2. For example, type 8 maps to 15, the boolean case. Any
        /// code not listed throws.
        /// </summary>
        private int MapTypeToState(int type)
        {
            int state;
            switch (type)
            {
                case 1:
                    state = 20;
                    break;
                case 2:
                    state = 12;
                    break;
                case 3:
                    state = 3;
                    break;
                case 4:
                    state = 2;
                    break;
                case 5:
                    state = 14;
                    break;
                case 6:
                    state = 16;
                    break;
                case 7:
                    state = 9;
                    break;
                case 8:
                    state = 15;
                    break;
                case 9:
                    state = 22;
                    break;
                case 10:
                    state = 23;
                    break;
                case 11:
                    state = 28;
                    break;
                case 12:
                    state = 26;
                    break;
                case 13:
                    state = 10;
                    break;
                case 14:
                    state = 11;
                    break;
                case 15:
                    state = 27;
                    break;
                case 16:
                    state = 17;
                    break;
                case 17:
                    state = 21;
                    break;
                case 18:
                    state = 18;
                    break;
                case 19:
                    state = 19;
                    break;
                case 255:
                    state = 24;
                    break;
                case 127:
                    state = 25;
                    break;
                case 65535:
                    state = 13;
                    break;
                default:
                    throw new Exception("BSONp: Unexpected BSON type " + type);
            }
            return state;
        }
        /// <summary>
        /// Counts the unread carried-over bytes plus the unread Input bytes, without consuming any.
        /// For example, 2 pending bytes with Position 8 and EndIndex 9 give 4 available.
        /// </summary>
        private bool HasBytes(int count)
        {
            int pending = PendingBuffer.Length - PendingOffset;
            return count <= pending + (this.EndIndex - Position + 1);
        }
        /// <summary>
        /// Builds a new carry-over buffer from the still-unread pending bytes, followed by Input
        /// from Position to EndIndex, and resets PendingOffset to 0. For example, 1 pending byte
        /// left and 3 unread Input bytes give a 4-byte buffer.
        /// </summary>
        private void SavePending()
        {
            int remaining = this.EndIndex - Position + 1;
            int pending = PendingBuffer.Length - PendingOffset;
            byte[] buffer = new byte[remaining + pending];
            int offset = 0;
            if (pending > 0)
            {
                BufferUtility.v(PendingBuffer, PendingBuffer.Length - pending, buffer, 0, pending);
                offset += pending;
            }
            BufferUtility.v(this.Input, Position, buffer, offset, remaining);
            PendingBuffer = buffer;
            PendingOffset = 0;
        }
        private byte ReadByte()
        {
            byte value;
            // Carried-over bytes come first so that bytes keep their stream order across Read
            // calls.
            if (PendingBuffer.Length - PendingOffset > 0)
            {
                value = PendingBuffer[PendingOffset];
                PendingOffset++;
            }
            else
            {
                value = this.Input[Position];
                Position++;
            }
            return value;
        }
        private int ReadInt32()
        {
            // Decoded through the shared scratch buffer, as are ReadInt64 and ReadDouble.
            ReadInto(4, scratch);
            return BinaryHelper.U(scratch, 0);
        }
        private long ReadInt64()
        {
            ReadInto(8, scratch);
            return BinaryHelper.h(scratch, 0);
        }
        private double ReadDouble()
        {
            ReadInto(8, scratch);
            return BinaryHelper.v(scratch);
        }
        /// <summary>
        /// Copies count bytes to the start of target, taking what is left in the carry-over buffer
        /// first and the rest from Input. For example, 1 pending byte and count 4 take 1 byte from
        /// PendingBuffer and 3 from Input. Callers check HasBytes first, because this method does
        /// not.
        /// </summary>
        private void ReadInto(int count, byte[] target)
        {
            int pending = PendingBuffer.Length - PendingOffset;
            if (pending > 0)
            {
                int fromPending = count;
                if (fromPending > pending)
                {
                    fromPending = pending;
                }
                BufferUtility.v(PendingBuffer, PendingOffset, target, 0, fromPending);
                PendingOffset += fromPending;
                int rest = count - fromPending;
                if (rest > 0)
                {
                    BufferUtility.v(this.Input, Position, target, fromPending, rest);
                    Position += rest;
                }
            }
            else
            {
                BufferUtility.v(this.Input, Position, target, 0, count);
                Position += count;
            }
        }
        /// <summary>
        /// Returns a new array on each call, unlike the scratch reads, so the caller may keep the
        /// result.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            ReadInto(count, bytes);
            return bytes;
        }
        /// <summary>
        /// The length includes the terminating zero, so length - 1 bytes are decoded as UTF-8 and
        /// length bytes are consumed. Bytes that straddle the carry-over buffer are copied out
        /// first; otherwise decoding reads Input in place.
        /// </summary>
        private string ReadString(int length)
        {
            string text;
            if (PendingBuffer.Length - PendingOffset > 0)
            {
                byte[] bytes = ReadBytes(length);
                text = BinaryHelper.b(bytes, 0, length - 1, BsonDateTimeUtility.Utf8);
            }
            else
            {
                text = BinaryHelper.b(this.Input, Position, length - 1, BsonDateTimeUtility.Utf8);
                Position += length;
            }
            return text;
        }
        /// <summary>
        /// Follows the same consumption rule as ReadString, but the text comes from keyCache.Lookup
        /// over length - 1 bytes.
        /// </summary>
        private string ReadKey(int length)
        {
            string text;
            if (PendingBuffer.Length - PendingOffset > 0)
            {
                byte[] bytes = ReadBytes(length);
                text = this.keyCache.Lookup(bytes, 0, bytes.Length - 1);
            }
            else
            {
                text = this.keyCache.Lookup(this.Input, Position, length - 1);
                Position += length;
            }
            return text;
        }
        /// <summary>
        /// Returns the number of bytes up to and including the first zero, scanning pending bytes
        /// and then Input, or -1 if no zero has arrived yet; nothing is consumed. For example,
        /// unread bytes a, b, 0 give 3.
        /// </summary>
        private int FindTerminator()
        {
            int length = 1;
            for (int index = PendingOffset; index < PendingBuffer.Length; index++)
            {
                if (PendingBuffer[index] == 0)
                {
                    return length;
                }
                length++;
            }
            for (int index = Position; index <= this.EndIndex; index++)
            {
                if (this.Input[index] == 0)
                {
                    return length;
                }
                length++;
            }
            return -1;
        }
        private string ReadObjectId()
        {
            // StringHelper.q turns the 12 id bytes into the 24-byte hexBuffer, which is then
            // decoded as ASCII.
            ReadInto(12, scratch);
            StringHelper.q(scratch, 0, hexBuffer, 0, 12, false);
            return System.Text.Encoding.ASCII.GetString(hexBuffer);
        }
        /// <summary>
        /// Root is the top-level document record with Type 3. The other methods wrap the ObjectPool
        /// that holds the records of open containers pushed by Step.
        /// </summary>
        private sealed class ElementTracker
        {
            public BsonReader.ElementRecord Root;
            private ObjectPool<BsonReader.ElementRecord> stack;
            public ElementTracker()
            {
                Root = new BsonReader.ElementRecord();
                Root.Type = 3;
                stack = new ObjectPool<BsonReader.ElementRecord>();
            }
            public BsonReader.ElementRecord CreateElement()
            {
                return stack.r();
            }
            public BsonReader.ElementRecord PopElement()
            {
                return stack.A();
            }
            public void PushElement(BsonReader.ElementRecord record)
            {
                stack.y(record);
            }
            public bool IsEmpty()
            {
                return stack.o();
            }
        }
        /// <summary>
        /// Per-element data: Flag marks the first element of a container, Type is the BSON type
        /// byte, and Subtype is set only by the binary case.
        /// </summary>
        private sealed class ElementRecord
        {
            public bool Flag;
            public string Name;
            public short Type;
            public byte Subtype;
            public ElementRecord()
            {
            }
        }
        /// <summary>
        /// Keeps records released when a container closes, so Acquire can reuse them.
        /// </summary>
        private sealed class ElementFactory
        {
            private readonly ObjectPool<BsonReader.ElementRecord> pool = new ObjectPool<BsonReader.ElementRecord>();
            public ElementFactory()
            {
            }
            /// <summary>
            /// A reused record is reset, with Type set to -1, so nothing from its previous element
            /// carries over; a new record has default fields.
            /// </summary>
            public BsonReader.ElementRecord Acquire()
            {
                BsonReader.ElementRecord record;
                if (!pool.o())
                {
                    record = pool.r();
                    record.Name = null;
                    record.Type = -1;
                    record.Subtype = 0;
                    record.Flag = false;
                }
                else
                {
                    record = new BsonReader.ElementRecord();
                }
                return record;
            }
            public void Release(BsonReader.ElementRecord record)
            {
                pool.y(record);
            }
        }
    }

}
