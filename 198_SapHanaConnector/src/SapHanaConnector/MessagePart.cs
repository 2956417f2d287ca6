/*
 * Base class for the parts that make up a message. The writing constructor emits a 16-byte part
 * header and remembers where it starts. A subclass's WriteBody then appends its body and counts
 * the bytes in ByteCount, and Finish patches the argument count and byte count into that header
 * and pads the buffer to 8 bytes. The reading constructor consumes the part header from a
 * ValueReader; ReadBody then reads the body, and SkipPadding moves past its alignment bytes.
 * Arguments are kept in groups and looked up by id.
 */
using System;

namespace SapHanaConnector {
    internal abstract class MessagePart {
        protected internal readonly int Kind;
        protected internal PacketBuffer Stream;
        /// <summary>
        /// Buffer length when the part began, which is the offset of its header. Finish uses it to
        /// patch fields.
        /// </summary>
        protected internal int Length;
        protected internal int ByteCount;
        protected internal readonly int Flags;
        protected internal ValueReader Input;
        protected internal int ArgumentCount;
        protected internal int OptionsA;
        protected internal int PayloadSize;
        protected internal int OptionsB;
        public abstract void WriteBody();
        public abstract void ReadBody();
        protected internal ResultList<MessagePart.ArgumentGroup> groups = new ResultList<MessagePart.ArgumentGroup>();
        /// <summary>
        /// Header layout: kind byte, flags byte, a 16-bit argument count at +2, then three 32-bit
        /// fields, with the byte count stored at +8.
        /// </summary>
        protected internal MessagePart(int kind, PacketBuffer stream) {
            Kind = kind;
            Flags = 0;
            Stream = stream;
            this.Length = stream.GetLength();
            WriteHelpers.WriteByte(Stream, Kind);
            WriteHelpers.WriteByte(Stream, Flags);
            WriteHelpers.WriteInt16(Stream, 0);
            WriteHelpers.WriteInt32(Stream, 0);
            WriteHelpers.WriteInt32(Stream, 0);
            WriteHelpers.WriteInt32(Stream, 0);
        }
        protected internal MessagePart(int kind, ValueReader input) {
            Input = input;
            Kind = kind;
            Flags = ReadHelpers.ReadUInt16Stream(input);
            ArgumentCount = ReadHelpers.ReadSmallInt(input);
            OptionsA = ReadHelpers.ReadIndex(input);
            PayloadSize = ReadHelpers.ReadIndex(input);
            OptionsB = ReadHelpers.ReadIndex(input);
        }
        /// <summary>
        /// Offset from the part's start just past the body counted so far, because the body begins
        /// 16 bytes in.
        /// </summary>
        public int GetDataStart() {
            return ByteCount + 16;
        }
        protected internal void WriteLength(int length) {
            // Lengths up to 245 take one byte. Larger lengths take the marker 246 and a 16-bit
            // value, so 300 costs three bytes.
            if (length <= 245) {
                WriteHelpers.WriteByte(Stream, length);
                ByteCount++;
            } else {
                WriteHelpers.WriteByte(Stream, 246);
                WriteHelpers.WriteUInt16(Stream, length);
                ByteCount += 3;
            }
        }
        protected internal void SkipPadding() {
            // Consumes the bytes between PayloadSize and the next multiple of 8. A 13-byte payload
            // skips 3 bytes and a 16-byte payload skips none.
            int aligned = Align(PayloadSize);
            Input.yA(aligned - PayloadSize);
        }
        protected internal MessagePart.Argument ReadArgument() {
            MessagePart.Argument argument = new MessagePart.Argument();
            argument.Id = Input.BD();
            argument.DataType = Input.BD();
            argument.Value = OptionValueCodec.ReadOptionValue(argument.DataType, Input);
            return argument;
        }
        protected internal void WriteArgument(MessagePart.Argument argument) {
            ByteCount += 2;
            Stream.ii(argument.Id);
            Stream.ii(argument.DataType);
            ByteCount += OptionValueCodec.WriteOptionValue(Stream, argument.DataType, argument.Value);
        }
        protected internal void AddArgument(int id, int dataType, object value) {
            // Arguments go into the last group, and the first group is created if none exists.
            if (groups.PA() == 0) {
                groups.Add(new MessagePart.ArgumentGroup());
            }
            MessagePart.ArgumentGroup group = groups.qP(groups.PA() - 1);
            MessagePart.Argument argument = new MessagePart.Argument();
            argument.Id = id;
            argument.DataType = dataType;
            argument.Value = value;
            group.Arguments.Add(argument);
        }
        private static int Align(int value) {
            int remainder = value % 8;
            return remainder != 0 ? value + 8 - remainder : value;
        }
        public void Finish() {
            byte[] buffer = Stream.GetBuffer();
            // ByteCount is stored before the padding below is added, so the header value does not
            // include that padding.
            WriteHelpers.PutInt16LE(buffer, this.Length + 2, ArgumentCount);
            WriteHelpers.PutInt32LE(buffer, this.Length + 8, ByteCount);
            int end = Stream.GetLength();
            int aligned = Align(end);
            if (aligned > end) {
                for (int i = 0; i < aligned - end; i++) {
                    Stream.ii(0);
                }
                ByteCount += aligned - end;
            }
        }
        public int GetPaddedLength() {
            // Returns six plus the number of bytes needed to pad the buffer to a multiple of 8.
            // The buffer itself is not changed.
            int padded = 6;
            int end = Stream.GetLength();
            int aligned = Align(end);
            if (aligned > end) {
                for (int i = 0; i < aligned - end; i++) {
                    padded++;
                }
            }
            return padded;
        }
        public int GetKind() {
            return Kind;
        }
        public bool IsLastPacket() {
            return (Flags & 1) != 0;
        }
        public bool HasErrorFlag() {
            return (Flags & 16) != 0;
        }
        public object GetFirstGroupArgument(int id) {
            return GetArgument(0, id);
        }
        public object GetArgument(int groupIndex, int id) {
            // Returns null for a missing group, just as for an id that is not in the group.
            if (groupIndex >= groups.PA()) {
                return null;
            }
            MessagePart.ArgumentGroup group = groups.qP(groupIndex);
            return group.FindValue(id);
        }
        public sealed class Argument {
            public int Id;
            public int DataType;
            public object Value;
            public Argument() {
            }
        }
        public sealed class ArgumentGroup {
            /// <summary>
            /// Returns the value of the first argument with that id, or null.
            /// </summary>
            public object FindValue(int id) {
                using (StringEnumerator<MessagePart.Argument> enumerator = Arguments.p()) {
                    while (enumerator.MoveNext()) {
                        MessagePart.Argument argument = enumerator.Current;
                        if (argument.Id == id) {
                            return argument.Value;
                        }
                    }
                }
                return null;
            }
            public readonly ResultList<MessagePart.Argument> Arguments = new ResultList<MessagePart.Argument>();
            public ArgumentGroup() {
            }
        }
    }
}
