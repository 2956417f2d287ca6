namespace SapHanaConnector
{
    /// <summary>
    /// Builds the Message Header portion of a HANA DB Packet and its segments.
    /// </summary>
    /// <remarks>
    /// Refer to <see href="https://help.sap.com/viewer/ea73bde519564a2e96b578b7c1a09b7d/Cloud/en-US/eaf5ae80b6a84639b54ca73d52502a58.html?q=PacketHeader">Packet Header</see> for more information.
    /// </remarks>
    internal sealed class MessageBuilder
    {
        private readonly long sessionId;
        private readonly int packetCount;
        private readonly HanaConnection2 session;
        private PacketBuffer output;
        private ResultList<SegmentBuilder> segments = new ResultList<SegmentBuilder>();

        /// <summary>
        /// Create a message on the output buffer.
        /// </summary>
        /// <param name="nb">The output buffer</param>
        /// <param name="session">The HanaSession</param>
        private MessageBuilder(PacketBuffer nb, HanaConnection2 session)
        {
            this.session = session;
            // The session and packet identifiers are captured once, so every segment of this
            // message shares them.
            this.sessionId = session.GetLastUsedTicks();
            this.packetCount = session.NextId();
            output = nb;
            WriteHeader();
        }

        /// <summary>
        /// Create a Message on the output buffer.
        /// </summary>
        /// <param name="nb">The output buffer.</param>
        /// <param name="session">The HanaSession.</param>
        public static MessageBuilder Create(HanaConnection2 session, PacketBuffer nb)
        {
            var res = new MessageBuilder(nb, session);
            return res;
        }
        /// <summary>
        /// Initialize the message.
        /// </summary>
        private void WriteHeader()
        {
            //MessageHeader
            WriteHelpers.WriteInt64(output, sessionId);
            WriteHelpers.WriteInt32(output, packetCount);
            // Length fields start as zero and are patched by Finish once all segments are written.
            WriteHelpers.WriteInt32Value(output, 0);
            WriteHelpers.WriteInt32Value(output, 0);

            //PacketHeader
            WriteHelpers.WriteInt16(output, 0);
            WriteHelpers.WriteByte(output, 0);
            WriteHelpers.WriteInt64(output, 0L);
            WriteHelpers.WriteUInt8(output, 0);
        }
        /// <summary>
        /// Build up the Message Header and Packet Header based on the Packet Parts.
        /// </summary>
        public void Finish()
        {
            // Finish must run after every segment and part is written, because it derives lengths
            // from the final buffer size.
            var byteLength = output.GetLength();

            // init MessageLength
            var MessageLength = byteLength - 32;
            var buffer = output.GetBuffer();
            //part serial number starts from 0
            var k = 0;

            for(; k < segments.PA(); k++)
            {
                var currentPart = segments.qP(k);
                // 24 bytes of each segment header are subtracted before walking its parts.
                MessageLength -= 24;
                int i;

                // calculate each part's length
                for (i = 0; i < currentPart.GetPartCount(); i++)
                {
                    var part = currentPart.GetPart(i);
                    MessageLength -= part.GetDataStart();
                    // Each part's remaining-length field is located by working back from the
                    // buffer end and written at offset 12 into the part header.
                    var position = byteLength - MessageLength - part.GetDataStart() + 12;
                    WriteHelpers.PutInt32LE(buffer, position, MessageLength);
                }
            }
            // update the PacketHeader and the MessageHeader
            WriteHelpers.PutInt32Value(buffer, 12, byteLength - 32);
            WriteHelpers.PutInt32Value(buffer, 16, byteLength - 32);
            WriteHelpers.PutByte(buffer, 20, segments.PA());
        }
        /// <summary>
        /// Generate a new segment of the given kind in the message.
        /// </summary>
        /// <param name="kind"></param>
        /// <returns>new generated segment object</returns>
        public SegmentBuilder AddSegment(int kind)
        {
            int number;
            number = segments.PA();
            // Segment numbers start at 1 for the first segment added.
            var part = new SegmentBuilder(number + 1, kind, output);
            segments.Add(part);

            // These segment kinds get no statement or key parts attached.
            if (kind == 65 || kind == 66 || kind == 77 || kind == 82)
            {
                return part;
            }

            // Statement info is attached only once per reuse, since the flag is cleared straight
            // after.
            if (session.IsReusable())
            {
                var commit = SettingMatcher.Aq(session.GetSessionName(), 1);
                part.AddStatementInfo(commit, session.GetOptions().Server, session.GetOptions().Port, commit, session.GetOptions().Server, session.GetOptions().Port);
                session.SetReusable(false);
            }
            if (session.GetServerKey() != null)
            {
                part.AddRawBytes(session.GetServerKey());
            }
            return part;
        }
    }
}
