/*
 * Snapshot of a sent packet's number, encoded size and frame flags taken at construction, plus the
 * caller's send time; the packet is kept so its frames can be read later.
 */
namespace DataProvider
{
	internal sealed class SentPacketInfo
	{
		private QuicPacket packet;
		internal long PacketNumber;
		internal long SendTime;
		internal int Size;
		internal bool IsAckEliciting;
		internal bool IsInFlight;

		public SentPacketInfo(QuicPacket p, long t)
		{
			this.packet = p;
			this.PacketNumber = p.GetPacketNumber();
			this.SendTime = t;
			this.Size = p.GetEncodedLength();
			this.IsInFlight = p.HasNonCloseFrames();
			this.IsAckEliciting = p.HasAckElicitingFrame();
		}
		/// <summary>
		/// True only for OneRttPacket instances.
		/// </summary>
		public bool IsControlFrame()
		{
			return this.packet is OneRttPacket;
		}
		public QuicPacket GetPacket()
		{
			return this.packet;
		}
	}
}
