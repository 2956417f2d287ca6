using System;
using System.Net.Sockets;

namespace SapHanaConnector
{
    /// <summary>
    /// Represents a segment header together with the parts read for it.
    /// </summary>
    internal sealed class MessageSegment
    {
        public int Version;
        public int Sequence;
        public int Size;
        public int Flags;
        public int Offset;
        public int Kind;

        public readonly ResultList<MessagePart> Parts = new ResultList<MessagePart>();

        private MessageSegment()
        {
        }

        /// <summary>
        /// Read the segment header from the input stream.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>The created segment.</returns>
        public static MessageSegment Read(IValueStream input)
        {
            MessageSegment data = new MessageSegment();
            data.Version = ReadHelpers.ReadIndex(input);
            data.Sequence = ReadHelpers.ReadIndex(input);
            // Size is the declared part count that PartReader compares against Parts to decide
            // when the segment is complete.
            data.Size = ReadHelpers.ReadSmallInt(input);
            data.Flags = ReadHelpers.ReadSmallInt(input);
            data.Offset = ReadHelpers.ReadUInt16Stream(input);
            ReadHelpers.ReadUInt16Stream(input);//unused
            data.Kind = ReadHelpers.ReadSmallInt(input);
            ReadHelpers.ReadInt64Stream(input);//unused
            return data;
        }

        /// <summary>
        /// Find the part in the segment with the specified kind.
        /// </summary>
        /// <param name="kind">The part type.</param>
        /// <returns>Return null if not found; otherwise, return the requested part.</returns>
        public MessagePart FindPart(int kind)
        {
            var enumerator = this.Parts.p();
            try
            {
                while (enumerator.MoveNext())
                {
                    var temp = enumerator.Current;
                    if (kind == temp.GetKind())
                    {
                        return temp;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return null;
        }
    }
}
