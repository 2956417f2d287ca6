/*
 * Represents a version negotiation packet: the long header followed by a list of 32-bit supported
 * versions with no length field. ReadBody reads the header and then as many versions as buffer.M()
 * / 4 gives, and WriteBody writes them back after the header. Both record PayloadEnd when they
 * finish.
 */
using System;
using System.Linq;
using System.Text;

namespace QueryEngine
{
    /// <summary>
    /// This class represents the quic transport version negotiation packet
    /// </summary>
    internal sealed class VersionNegotiationPacket : LongHeader
    {
        /// <summary>
        /// Supported version list.
        /// </summary>
        private long[] supportedVersions = new long[0];

        /// <summary>
        /// Initializes packet.
        /// </summary>
        public VersionNegotiationPacket()
        {
        }

        /// <summary>
        /// Encodes the payload of this packet to a specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer to write the payload to.</param>
        /// <param name="conn">The connection session.</param>
        public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession conn)
        {
            // The header is written first, so the version list starts right after the source ID.
            WriteHeader(buffer);
            for (int i = 0; i < supportedVersions.Length; i++)
            {
                buffer.Wh(supportedVersions[i]);
            }
            // PayloadEnd records W() after the last version, and GetPayloadEnd exposes it.
            this.PayloadEnd = ((IBufferCursor)buffer).W();
        }

        /// <summary>
        /// Decodes the payload of this packet from a specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer to read the payload from.</param>
        /// <param name="conn">The connection session.</param>
        public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession conn)
        {
            ReadHeader(buffer);
            // The array size is buffer.M() divided by 4 with truncation, e.g. 10 gives 2 entries;
            // leftover bytes fewer than 4 are not read.
            this.supportedVersions = new long[buffer.M() / 4];
            for (int i = 0; i < this.supportedVersions.Length; i++)
            {
                // Masking keeps each version in 0..4294967295.
                this.supportedVersions[i] = (buffer.k() & 0xFFFFFFFF);
            }
            this.PayloadEnd = ((IBufferCursor)buffer).W();
        }

        /// <summary>
        /// Get a String that formats the information of this packet.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("[VERSION_NEG] ");
            AppendHeader(str);
            str.Append(", SupportedVers(");
            for (int i = 0; i < this.supportedVersions.Length; i++)
            {
                // Each version is passed through ByteStringHelper.CO with 4, with entries
                // separated by commas.
                str.Append(((i > 0) ? ", " : "") + ByteStringHelper.CO(this.supportedVersions[i], 4));
            }
            str.Append(")");
            string s = str.ToString();
            return s;
        }
    }
}
