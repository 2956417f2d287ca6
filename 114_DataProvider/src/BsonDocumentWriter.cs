/*
 * Serializes a tree of named, typed values, given as text, into BSON bytes in one forward pass. A
 * caller opens an element with BeginElement (or BeginDocument for the unnamed top level), gives
 * its text with SetValue and closes it with EndElement. The type byte and name are written when
 * the element opens and the value bytes when it closes. Documents and arrays reserve a four-byte
 * length slot when opened and patch it when closed, so output is kept in fixed-size chunks that
 * can still be reached by absolute position. ToBytes joins the chunks and the partly filled
 * buffer, and errors raised while opening or closing an element go to the optional ErrorHandler
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DataProvider {

    internal class BsonDocumentWriter {

        /// <summary>
        /// Receives the errors caught in BeginElement and EndElement; may be null, in which case
        /// OnError drops them.
        /// </summary>
        private ErrorHandler errorHandler;

        /// <summary>
        /// Full chunks in write order, each exactly chunkSize bytes long because a chunk is only
        /// handed over once the buffer is full; bytes not yet in a full chunk stay in buffer.
        /// </summary>
        private ItemList<byte[]> chunks;

        /// <summary>
        /// Created on the first write, so it stays null until some byte has been written.
        /// </summary>
        private BsonDocumentWriter.ChunkBuffer buffer;

        /// <summary>
        /// Total bytes written so far, which is also the absolute position of the next byte;
        /// BeginElement records it as the position of a length slot.
        /// </summary>
        private long length;

        /// <summary>
        /// Set to 2048 in the constructor; SetByteAt and ToBytes assume every stored chunk has
        /// exactly this size.
        /// </summary>
        private int chunkSize;

        /// <summary>
        /// Open elements with the innermost last; EndElement pops from here.
        /// </summary>
        private BsonDocumentWriter.ElementStack stack;

        /// <summary>
        /// Element that SetValue writes into: the one most recently begun, or after EndElement the
        /// one just closed.
        /// </summary>
        private BsonDocumentWriter.BsonElement current;

        public BsonDocumentWriter(ErrorHandler handler) {
            errorHandler = handler;
            chunkSize = 2048;
            chunks = new ItemList<byte[]>();
            length = 0L;
            stack = new BsonDocumentWriter.ElementStack();
            this.current = new BsonDocumentWriter.BsonElement();
        }

        /// <summary>
        /// With a name, writes the type byte and then the name as a zero-terminated UTF-8 string; a
        /// null name is only allowed for type 3, the unnamed top-level document, and then writes
        /// neither. Types 3 and 4 (embedded document and array) then write a zero placeholder and
        /// record its absolute position so that EndElement can patch in the length; other types
        /// record -1.
        /// </summary>
        public void BeginElement(string name, int type) {
            long position = -1L;
            try {
                if (name != null) {
                    WriteByte(type);
                    WriteCString(name);
                } else if (type != 3) {
                    throw ErrorMessages3.CreateException("", "The element name can't be empty.", new object[0]);
                }
                if (type == 3 || type == 4) {
                    position = length;
                    WriteInt32(0);
                }
            } catch (Exception exception) {
                OnError(0, NameUtil.GetMessage(exception));
            }
            BsonDocumentWriter.BsonElement element = new BsonDocumentWriter.BsonElement();
            element.Name = name;
            element.Type = type;
            element.Position = position;
            this.current = element;
            // Pushed even when writing failed, so each BeginElement still pairs with one
            // EndElement.
            stack.Push(element);
        }

        /// <summary>
        /// Opens the unnamed top-level document; close it with EndDocument once all its elements
        /// are written.
        /// </summary>
        public void BeginDocument() {
            BeginElement(null, 3);
        }

        /// <summary>
        /// Only stores the text; nothing is encoded until EndElement, so the value has to be set
        /// between BeginElement and EndElement of the same element.
        /// </summary>
        public void SetValue(string value) {
            this.current.Value = value;
        }

        /// <summary>
        /// Pops the innermost element and writes its value bytes, or for a document or array the
        /// terminator and the patched length. A failure is reported through OnError instead of
        /// being thrown.
        /// </summary>
        public void EndElement() {
            BsonDocumentWriter.BsonElement element = stack.Pop();
            try {
                WriteValue(element);
            } catch (Exception exception) {
                OnError(0, NameUtil.GetMessage(exception));
            }
            this.current = element;
        }

        /// <summary>
        /// Closes the document opened by BeginDocument; the Root entry the stack started with stays
        /// below it.
        /// </summary>
        public void EndDocument() {
            EndElement();
        }

        /// <summary>
        /// The size is the number of full chunks times chunkSize plus the bytes in the live buffer:
        /// 3000 bytes written gives one 2048-byte chunk and 952 buffered bytes. The chunks go into
        /// the result in order at a running offset, followed by the buffered tail. At least one
        /// byte has to be written first, because buffer is only created by the first write.
        /// </summary>
        public byte[] ToBytes() {
            int total = chunks.GetCount() * chunkSize + buffer.GetPosition();
            byte[] result = new byte[total];
            int offset = 0;
            for (int i = 0; i < chunks.GetCount(); i++) {
                byte[] chunk = chunks.GetItem(i);
                Clock.Copy(chunk, 0, result, offset, chunk.Length);
                offset += chunk.Length;
            }
            byte[] last = buffer.ToArray();
            Clock.Copy(last, 0, result, offset, last.Length);
            return result;
        }

        /// <summary>
        /// Passes the error to errorHandler if one was given; every caller in this class passes
        /// code 0.
        /// </summary>
        protected internal virtual void OnError(int code, string message) {
            if (errorHandler != null) {
                errorHandler.Report(code, message);
            }
        }

        /// <summary>
        /// Encodes element.Value by its BSON type code and appends it after the type byte and name
        /// that BeginElement wrote. Numbers and booleans are converted from the stored text through
        /// NameUtil with the defaults shown (0, 0L or false). Any exception, including the
        /// unsupported-type ones thrown here, is rewrapped into an ErrorMessages3 exception
        /// carrying its message. Returns 12 for an ObjectId and 0 otherwise.
        /// </summary>
        private int WriteValue(BsonDocumentWriter.BsonElement element) {
            string value = element.Value;
            int written = 0;
            try {
                switch (element.Type) {
                    // Type 1, double: eight bytes from WriteDouble.
                    case 1: {
                        WriteDouble(NameUtil.ToDouble(value, 0));
                        break;
                    }
                    // Type 2, string: an int32 byte count that includes the terminator, then the
                    // UTF-8 bytes, then 0.
                    case 2: {
                        WriteString(value);
                        break;
                    }
                    // Writes the text as a bare zero-terminated string with no length prefix.
                    case 65535: {
                        WriteCString(value);
                        break;
                    }
                    // Closing a document or array writes the 0 terminator first, so the patched
                    // length includes it; the length runs from the start of the length slot to the
                    // current end. Example: an empty document opened at position 0 writes four
                    // placeholder bytes, the terminator brings length to 5, and 5 is written into
                    // bytes 0 to 3.
                    case 3:
                    case 4: {
                        WriteByte(0);
                        long end = length;
                        long start = element.Position;
                        PatchInt32(start, (int)(end - start));
                        break;
                    }
                    // Type 5, binary: an int32 count of the UTF-8 bytes, subtype byte 0, then the
                    // bytes; the count does not include the subtype byte.
                    case 5: {
                        byte[] bytes = NameUtil.GetBytes(element.Value, "UTF-8");
                        WriteInt32(bytes.Length);
                        WriteByte(0);
                        WriteBytes(bytes);
                        break;
                    }
                    case 6: {
                        throw ErrorMessages3.CreateException(null, "The type is not supported. ({0})", new object[] { "BSON_TYPE_UNDEFINED" });
                    }
                    // Type 7, ObjectId: needs exactly 24 hex characters, and each pair becomes one
                    // byte, giving 12 raw bytes with no length prefix or terminator.
                    case 7: {
                        if (value == null || value.Length != 24) {
                            throw ErrorMessages3.CreateException(null, "'{0}' is invalid value for type '{1}'.", new object[] { value, "OBJECT_ID" });
                        }
                        byte[] objectId = new byte[12];
                        for (int i = 0; i < 12; i++) {
                            TextBuilder hex = new TextBuilder();
                            hex.Append(value[i * 2]);
                            hex.Append(value[i * 2 + 1]);
                            // AllowHexSpecifier accepts both upper and lower case digits; a pair
                            // that is not hex throws FormatException, which the outer catch
                            // rewraps.
                            objectId[i] = (byte)int.Parse(hex.ToString(), NumberStyles.AllowHexSpecifier);
                        }
                        WriteBytes(objectId);
                        written = 12;
                        break;
                    }
                    // Type 8, boolean: one byte, 1 for true and 0 otherwise.
                    case 8: {
                        if (NameUtil.ToBoolean(value, false)) {
                            WriteByte(1);
                            break;
                        }
                        WriteByte(0);
                        break;
                    }
                    // Type 9, UTC datetime: the converted value as a little-endian int64.
                    case 9: {
                        WriteInt64(NameUtil.ToLong(value, 0L));
                        break;
                    }
                    // Type 10, null: no value bytes; the type byte and name from BeginElement are
                    // the whole element.
                    case 10: {
                        break;
                    }
                    // Type 11, regular expression: the pattern as a C string followed by the fixed
                    // option string "im"; the options are not taken from the value.
                    case 11: {
                        WriteCString(value);
                        WriteCString("im");
                        break;
                    }
                    case 12: {
                        throw ErrorMessages3.CreateException(null, "The type is not supported. ({0})", new object[] { "BSON_TYPE_DBPOINTER" });
                    }
                    // Type 13, JavaScript code, is encoded like a string.
                    case 13: {
                        WriteString(value);
                        break;
                    }
                    case 14: {
                        throw ErrorMessages3.CreateException(null, "The type is not supported. ({0})", new object[] { "BSON_TYPE_SYMBOL" });
                    }
                    case 15: {
                        throw ErrorMessages3.CreateException(null, "The type is not supported. ({0})", new object[] { "BSON_TYPE_CODE_W_S" });
                    }
                    // Type 16, int32: four little-endian bytes.
                    case 16: {
                        WriteInt32(NameUtil.ToInt(value, 0));
                        break;
                    }
                    // Types 17 (timestamp) and 18 (int64) both write the converted value as eight
                    // little-endian bytes.
                    case 17: {
                        WriteInt64(NameUtil.ToLong(value, 0L));
                        break;
                    }
                    case 18: {
                        WriteInt64(NameUtil.ToLong(value, 0L));
                        break;
                    }
                    // 255 and 127 are the BSON min key and max key markers, which carry no value
                    // bytes; any other code, such as 19, is rejected here.
                    default: {
                        switch (element.Type) {
                            case 255: {
                                break;
                            }
                            case 127: {
                                break;
                            }
                            default: {
                                throw ErrorMessages3.CreateException(null, "The type is not supported. ({0})", new object[] { element.Type });
                            }
                        }
                        break;
                    }
                }
            } catch (Exception exception) {
                // Every failure leaves as one exception type that carries only the inner message
                // text.
                throw ErrorMessages3.CreateException("", NameUtil.GetMessage(exception), new object[0]);
            }
            return written;
        }

        /// <summary>
        /// Keeps only the low 8 bits, so 300 is written as 44.
        /// </summary>
        private void WriteByte(int value) {
            byte[] bytes = new byte[1];
            bytes[0] = (byte)(255 & value);
            WriteBytes(bytes);
        }

        /// <summary>
        /// Little-endian, as BSON requires: 23 (0x17) is written as 17 00 00 00.
        /// </summary>
        private void WriteInt32(int value) {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(0 | value & 255);
            bytes[1] = (byte)(0 | (value >> 8) & 255);
            bytes[2] = (byte)(0 | (value >> 16) & 255);
            bytes[3] = (byte)(0 | (value >> 24) & 255);
            WriteBytes(bytes);
        }

        /// <summary>
        /// Overwrites four bytes that are already written at an absolute position, in the same
        /// order as WriteInt32, without changing length.
        /// </summary>
        private void PatchInt32(long position, int value) {
            SetByteAt(position, (byte)(0 | value & 255));
            SetByteAt(position + 1L, (byte)(0 | (value >> 8) & 255));
            SetByteAt(position + 2L, (byte)(0 | (value >> 16) & 255));
            SetByteAt(position + 3L, (byte)(0 | (value >> 24) & 255));
        }

        /// <summary>
        /// Splits an absolute position into a chunk index and an offset: position 2050 with
        /// 2048-byte chunks is chunk 1, offset 2. When the index equals the number of stored
        /// chunks, that chunk is still the live buffer, so the byte goes there instead.
        /// </summary>
        private void SetByteAt(long position, byte value) {
            int chunkIndex = (int)(position / (long)chunkSize);
            int offset = (int)(position % (long)chunkSize);
            if (chunkIndex < chunks.GetCount()) {
                byte[] chunk = chunks.GetItem(chunkIndex);
                chunk[offset] = value;
                return;
            }
            buffer.SetByte(offset, value);
        }

        /// <summary>
        /// Eight bytes with the low byte first; masking each shifted value with 255 keeps every
        /// byte correct for negative values as well.
        /// </summary>
        private void WriteInt64(long value) {
            byte[] bytes = new byte[8];
            bytes[0] = (byte)(255L & value);
            bytes[1] = (byte)(255L & value >> 8);
            bytes[2] = (byte)(255L & value >> 16);
            bytes[3] = (byte)(255L & value >> 24);
            bytes[4] = (byte)(255L & value >> 32);
            bytes[5] = (byte)(255L & value >> 40);
            bytes[6] = (byte)(255L & value >> 48);
            bytes[7] = (byte)(255L & value >> 56);
            WriteBytes(bytes);
        }

        /// <summary>
        /// C string: the UTF-8 bytes and a 0 terminator, with no length.
        /// </summary>
        private void WriteCString(string text) {
            byte[] bytes = ByteWriter.EncodeString(text, BsonTimeConverter.Utf8Encoding);
            WriteBytes(bytes);
            WriteByte(0);
        }

        /// <summary>
        /// BSON string: the int32 prefix counts the UTF-8 bytes plus the terminator, so "ab" is
        /// written as 03 00 00 00 61 62 00.
        /// </summary>
        private void WriteString(string text) {
            byte[] bytes = ByteWriter.EncodeString(text, BsonTimeConverter.Utf8Encoding);
            WriteInt32(bytes.Length + 1);
            WriteBytes(bytes);
            WriteByte(0);
        }

        /// <summary>
        /// BitConverter.GetBytes gives the eight-byte IEEE 754 form in the platform's byte order.
        /// </summary>
        private void WriteDouble(double value) {
            byte[] bytes = BitConverter.GetBytes(value);
            WriteBytes(bytes);
        }

        /// <summary>
        /// Fills the live buffer and, each time it is full with input still left, moves it to
        /// chunks and goes on with a fresh buffer. Example: 10 bytes with 4 bytes free writes 4,
        /// hands over the chunk, then writes the other 6. A buffer that is already full accepts 0
        /// bytes, which also triggers a handover, and empty input leaves the loop at once.
        /// </summary>
        private void WriteBytes(byte[] bytes) {
            if (buffer == null) {
                buffer = new BsonDocumentWriter.ChunkBuffer(chunkSize);
            }
            int offset = 0;
            int remaining = bytes.Length;
            while (true) {
                int written = buffer.Write(bytes, offset, remaining);
                if (written >= remaining) {
                    break;
                }
                chunks.Add(buffer.TakeChunk());
                offset += written;
                remaining -= written;
            }
            // Advances by the full input length only once all of it is stored.
            length = length + (long)bytes.Length;
        }

        /// <summary>
        /// Fixed-capacity byte array with a write cursor, holding the last, partly filled chunk of
        /// output.
        /// </summary>
        private sealed class ChunkBuffer {

            private byte[] data;

            private int position;

            private int capacity;

            public ChunkBuffer(int size) {
                capacity = size;
                data = new byte[size];
            }

            public int GetPosition() {
                return position;
            }

            /// <summary>
            /// Copies as much of count as still fits and returns how many bytes were taken, which
            /// is 0 when the array is already full.
            /// </summary>
            public int Write(byte[] source, int offset, int count) {
                int available = data.Length - position;
                int toCopy = count;
                if (toCopy > available) {
                    toCopy = available;
                }
                Clock.Copy(source, offset, data, position, toCopy);
                position += toCopy;
                return toCopy;
            }

            /// <summary>
            /// Copy of only the filled part of the array.
            /// </summary>
            public byte[] ToArray() {
                byte[] result = new byte[position];
                Clock.Copy(data, 0, result, 0, result.Length);
                return result;
            }

            /// <summary>
            /// Hands out the filled part and starts again with an empty array of the same capacity,
            /// so later writes never reach the handed-out chunk through this buffer.
            /// </summary>
            public byte[] TakeChunk() {
                byte[] result = ToArray();
                data = new byte[capacity];
                position = 0;
                return result;
            }

            /// <summary>
            /// Used only to patch bytes that were already written, so index is always below
            /// position.
            /// </summary>
            public void SetByte(int index, byte value) {
                data[index] = value;
            }
        }

        /// <summary>
        /// Stack of open elements kept on a linked list. It starts with a Root entry of type 3 that
        /// no Begin call pushed, so Root is still on it after BeginDocument and EndDocument.
        /// </summary>
        private sealed class ElementStack {

            public BsonDocumentWriter.BsonElement Root;

            private LinkedList<BsonDocumentWriter.BsonElement> items;

            public ElementStack() {
                Root = new BsonDocumentWriter.BsonElement();
                Root.Type = 3;
                items = new LinkedList<BsonDocumentWriter.BsonElement>();
                items.AddLast(Root);
            }

            /// <summary>
            /// Removes and returns the most recently pushed element; on an empty list items.Last is
            /// null and reading its Value throws.
            /// </summary>
            public BsonDocumentWriter.BsonElement Pop() {
                BsonDocumentWriter.BsonElement value = items.Last.Value;
                items.RemoveLast();
                return value;
            }

            public void Push(BsonDocumentWriter.BsonElement element) {
                items.AddLast(element);
            }
        }

        /// <summary>
        /// One pending element: Name and Type come from BeginElement, Value from SetValue, and
        /// Position is the length slot of a document or array, or -1 for any other type.
        /// </summary>
        private sealed class BsonElement {

            public string Name;

            public int Type;

            public string Value;

            public long Position;

            public BsonElement() {
            }
        }
    }
}
