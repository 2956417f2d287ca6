/*
 * Adds the fields shared by long-header packets: a 32-bit version plus destination and source
 * connection IDs, each preceded by a one-byte length. Subclasses call ReadHeader and WriteHeader
 * at the start of their bodies, so both directions use the order first byte, version, destination
 * ID, source ID. AppendHeader formats the same fields for ToString.
 */
using System;
using System.Linq;
using System.Text;

namespace QueryEngine
{
    /// <summary>
    /// This class represents standard quic packet.
    /// </summary>
    internal class LongHeader : Packet
    {
        /// <summary>
        /// Version.
        /// </summary>
        protected internal long Version = 0L;
        /// <summary>
        /// Dest id.
        /// </summary>
        protected internal byte[] DestinationId = SessionBase.EmptyBytes;
        /// <summary>
        /// Src id.
        /// </summary>
        protected internal byte[] SourceId = SessionBase.EmptyBytes;

        /// <summary>
        /// Gets the source ID.
        /// </summary>
        public byte[] GetFirstByte()
        {
            // Returns SourceId. This method hides Packet.GetFirstByte, so the member that runs
            // depends on the declared type of the reference.
            byte[] s = this.SourceId;
            return s;
        }

        /// <summary>
        /// Gets the destination ID.
        /// </summary>
        public byte[] GetPacketNumber()
        {
            // Returns DestinationId and, like the method above, hides the Packet method of the
            // same name.
            byte[] s = this.DestinationId;
            return s;
        }

        /// <summary>
        /// Sets version of the packet.
        /// </summary>
        /// <param name="ver">The version.</param>
        public void SetVersion(long ver)
        {
            this.Version = ver;
        }

        /// <summary>
        /// Sets the source ID.
        /// </summary>
        /// <param name="dcID">The source ID.</param>
        public void SetSourceId(byte[] dcID)
        {
            this.SourceId = dcID;
        }

        /// <summary>
        /// Sets the destination ID.
        /// </summary>
        /// <param name="scID">The destination ID.</param>
        public void SetDestinationId(byte[] scID)
        {
            this.DestinationId = scID;
        }

        /// <summary>
        /// Decodes the packet from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        protected internal void ReadHeader(QuicBuffer buffer)
        {
            // Masking with 0xFF and 0xFFFFFFFF keeps the first byte in 0..255 and the version in
            // 0..4294967295 even when the source value is negative.
            this.FirstByte = buffer.B() & 0xFF;
            this.Version = buffer.k() & 0xFFFFFFFF;
            int length = buffer.B() & 0xFF;
            // A zero length reuses the shared SessionBase.EmptyBytes array instead of calling Wv,
            // so every empty ID is the same instance.
            if (length == 0)
            {
                this.DestinationId = SessionBase.EmptyBytes;
            }
            else
            {
                this.DestinationId = buffer.Wv(length);
            }
            // The same pattern, a length byte and then the ID, repeats for the source ID, which
            // comes after the destination ID.
            length = buffer.B() & 0xFF;
            if (length == 0)
            {
                this.SourceId = SessionBase.EmptyBytes;
            }
            else
            {
                this.SourceId = buffer.Wv(length);
            }
        }

        /// <summary>
        /// Encodes this packet to given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        protected internal void WriteHeader(QuicBuffer buffer)
        {
            // The write order must stay the mirror of ReadHeader: first byte, version, destination
            // length and bytes, then source length and bytes.
            buffer.k(this.FirstByte);
            buffer.Wh(this.Version);
            buffer.k(this.DestinationId.Length);
            buffer.x(this.DestinationId);
            buffer.k(this.SourceId.Length);
            buffer.x(this.SourceId);
        }

        /// <summary>
        /// Appends the header information to the given builder.
        /// </summary>
        protected internal void AppendHeader(StringBuilder b)
        {
            StringBuilder builder = b;
            // Produces "Ver(0x…), Src(…), Dest(…)", with the version passed through
            // ByteStringHelper.CO with 4 and the IDs shown in hex.
            builder.Append(string.Concat(new string[] { "Ver(0x", ByteStringHelper.CO(this.Version, 4), "), Src(",
                RandomHexUtil.ToHex(this.SourceId), "), Dest(", RandomHexUtil.ToHex(this.DestinationId), ")" })); //version, SrcID, DestID
        }
    }
}
