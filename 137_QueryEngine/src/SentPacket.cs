/*
 * Snapshot of a sent packet for loss detection: number, payload end as size, in-flight and
 * ack-eliciting flags, and the send time the caller passes in, all read once in the constructor.
 */
namespace QueryEngine
{
    sealed class SentPacket
    {
        private Packet packet;
        internal long PacketNumber;
        internal long SendTime;
        internal int PacketSize;
        internal bool IsAckEliciting;
        internal bool IsInFlight;

        public SentPacket(Packet packet, long num)
        {
            this.packet = packet;
            this.PacketNumber = packet.GetPacketNumber();
            this.SendTime = num;
            this.PacketSize = packet.GetPayloadEnd();
            // IsInFlight mirrors IsProbing, the same test LossDetectionManager.OnPacketSent uses
            // to re-arm its timer.
            this.IsInFlight = packet.IsProbing();
            this.IsAckEliciting = packet.HasAckElicitingFrame();
        }

        public bool IsHandshakePacket()
        {
            var ret = packet is OneRttPacket;
            return ret;
        }

        public Packet GetPacket()
        {
            var ret = packet;
            return ret;
        }
    } 
}
