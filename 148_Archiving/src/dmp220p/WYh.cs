using System;

namespace dmp220p
{
	 /// <summary>
	 /// Manages the comm buffer from a memory allocation and resource
	 /// consumption standpoint. Incoming bytes are split into packets and
	 /// the reader is suspended while too much packet data is buffered.
	 /// </summary>
	 internal sealed class WYh
	 {
		 /// <summary>
		 /// The WFm consumer. </summary>
		 private WFm consumer;

		 // Default max size
		 public static int d = 402653184;
		 // Max size of buffered packet data
		 private int maxBufferedBytes = d;
		 // Size below which the reader resumes
		 private int resumeThreshold = d / 8;
		 private int sizeHint = 0;
		 private long maxPacketSize = WFd.R;

		 /// <summary>
		 /// Default constructor. </summary>
		 public WYh()
		 {
			 packets = null;
			 pending = null;
			 pendingLength = 0;
			 expectedPacketLength = -1;
			 bufferedBytes = 0;
		 }

		 public void f(WFm value)
		 {
			 this.consumer = value;
		 }

		 public WFm P()
		 {
			 WFm result = consumer;
			 return result;
		 }

		 /// <summary>
		 /// Sets the size limit of the comm buffer (at least 67108864 bytes) and
		 /// the threshold below which reading resumes (at least 16777216 bytes).
		 /// </summary>
		 /// <param name="size"> Size in bytes of the comm buffer
		 ///  </param>
		 public void M(int size)
		 {
			 // Both limits have floors, so M(8 MiB) still gives a 64 MiB limit and a 16 MiB
			 // threshold.
			 this.maxBufferedBytes = System.Math.Max(size, 67108864);
			 this.resumeThreshold = System.Math.Max(size / 8, 16777216);
		 }

		 public void s(int value)
		 {
			 this.sizeHint = value;
		 }

		 /// <summary>
		 /// Returns true if there are any remaining rows received from the
		 /// the DB that are stored in the comm buffer.
		 /// </summary>
		 public bool s()
		 {
			 bool available;
			 lock (sync)
			 {
				 available = packets!=null && packets.ad() > 0;
			 }
			 return available;
		 }

		 /// <summary>
		 /// Called from the reader thread to clear internal state.
		 /// </summary>
		 public void H()
		 {
			 lock (sync)
			 {
				 if (full)
				 {
					 full = false;

				 }
				 if (packets == null || packets.ad() == 0)
				 {

					 // Waits up to 50 ms on sync; X pulses sync whenever at least one complete
					 // packet arrives.
					 Bd.Wn(sync, 50);
				 }
			 }
		 }

		 /// <summary>
		 /// Returns if the comm buffer is full.
		 /// </summary>
		 public bool k()
		 {
			 bool isFull;
			 lock (sync)
			 {
				 isFull = full;
			 }
			 return isFull;
		 }

		 private byte[] CopyOf(byte[] source, int offset, int count)
		 {
			 byte[] copy = new byte[count];
			 hQF.X(source, offset, copy, 0, count);
			 byte[] result = copy;
			 return result;
		 }

		 /// <summary>
		 /// Write bytes to comm buffer (stream socket).
		 /// </summary>
		 /// <param name="buffer"> buffer containing incoming bytes. </param>
		 /// <exception cref="Exception"> </exception>
		 public void X(byte[] buffer, int offset, int count)
		 {
			 // limit the amount of data read in.
			 while (this.k())
			 {
				 try
				 {
					 // The comm buffer is currently full; we need to wait for the package
					 // consumer to free up some space.
					 System.Threading.Thread.Sleep(50);
				 }
				 catch (Exception)
				 {
					 // Ignore and continue.
				 }
			 }

			 lock (sync)
			 {
				 if (packets == null)
				 {
					 packets = new laK<byte[]>();
				 }
				 Append(buffer, offset, count);

				 bool packetReceived = false;
				 int index = 0;
				 while (index < pendingLength)
				 {
					 int toEnd = pendingLength - index;

					 // try to figure out packet length
					 int pktLen = this.expectedPacketLength;

					 // The header is a 3-byte little-endian payload length plus one sequence byte;
					 // for example 05 00 00 gives 5 + 4 = 9 bytes.
					 if (pktLen == -1 && toEnd >= 3)
					 {
						 int b0 = 0xff & this.pending[index];
						 int b1 = 0xff & this.pending[index + 1];
						 int b2 = 0xff & this.pending[index + 2];

							pktLen = ((b2 << 16) | (b1 << 8) | b0) + 3 + 1;
					 }

					 if (pktLen == -1)
					 {
						 break;
					 }
					 else if (pktLen > toEnd)
					 {
						 expectedPacketLength = pktLen;

						 break;
					 }
					 else if (pktLen > maxPacketSize)
					 {
						 string message = "Packet larger than {0} bytes are not supported.";
						 throw new Exception(Wam.q(message, maxPacketSize));
					 }

					 // extract the packet and add it in the list
					 byte[] pkt = CopyOf(this.pending, index, pktLen);
					 if (consumer != null)
					 {
						 // The byte after the 4-byte header marks the packet kind; 0x00, 0xFF and
						 // 0xFE are reported to the consumer.
						 int packetType = (pkt.Length > 4) ? (255 & pkt[4]) : -1;
						 if (packetType == 0x00)
							consumer.em();
						 else if (packetType == 0xFF)
							 consumer.eQ();
						 else if (packetType == 0xFE)
							 consumer.eN();
					 }
					 packets.Add(pkt);

					 // we have a packet
					 packetReceived = true;

					 // move to beginning of next packet
					 index += pktLen;

					 // track total size of fetched data
					 this.bufferedBytes += pktLen;
					 if (this.bufferedBytes > maxBufferedBytes)
					 {
						 this.full = true;
					 }
					 this.expectedPacketLength = -1;

					 // The unread tail is moved to the start of pending, so index returns to 0 for
					 // each packet.
					 Compact(index, (toEnd - index));

					 // next packet
					 index = 0;
				 }

				 if (packetReceived)
				 {
					 Bd.MP(sync);
				 }
			 }
		 }

		 /// <summary>
		 /// Called when a packet is consumed; the reader resumes only once the buffered size drops
		 /// below the resume threshold.
		 /// </summary>
		 public void i(byte[] packet)
		 {
			 lock (sync)
			 {
				 this.bufferedBytes -= packet.Length;
				 if (this.bufferedBytes < resumeThreshold)
				 {
					 this.full = false;
				 }
			 }
		 }

		 private void Compact(int offset, int count)
		 {
			 hQF.X(this.pending, offset, this.pending, 0, count);
			 pendingLength = count;
		 }

		 private void Append(byte[] buffer, int offset, int count)
		 {
			 if (this.pending == null)
			 {
				 // The first buffer is sized to the incoming array length, not to count.
				 this.pending = new byte[buffer.Length];
				 hQF.X(buffer, offset, this.pending, 0, count);
				 pendingLength = count;
			 }
			 else if (pendingLength + count < this.pending.Length)
			 {
				 hQF.X(buffer, offset, this.pending, pendingLength, count);
				 pendingLength += count;
			 }
			 else
			 {
				 // When growing, the new array is filled exactly, so pendingLength equals its
				 // length.
				 byte[] grown = new byte[pendingLength + count];
				 hQF.X(this.pending, 0, grown, 0, pendingLength);
				 hQF.X(buffer, offset, grown, pendingLength, count);
				 this.pending = grown;
				 pendingLength = grown.Length;
			 }
		 }

		 /// <summary>
		 /// Pass all remaining bytes to passed-in set.
		 /// This is used when an exception is encountered to keep the
		 /// positioning in the data stream intact.
		 /// </summary>
		 public void w(WYW target)
		 {
			 lock (sync)
			 {
				 if (packets != null)
				 {
					 for (int i = 0; i < packets.ad(); i++)
					 {
						 target.f(packets.FV(i));
					 }
					 packets.Clear();
				 }
			 }
		 }

		 /// <summary>
		 /// Discards any remaining bytes.
		 /// This is used when the reader thread needs to be blocked.
		 /// </summary>
		 public void j()
		 {
			 lock (sync)
			 {
				 packets = null;
				 pendingLength = 0;
				 expectedPacketLength = -1;
				 bufferedBytes = 0;
			 }
		 }

		 private laK<byte[]> packets;
		 private byte[] pending;
		 private int pendingLength;
		 private int expectedPacketLength;
		 // Flag to indicate if we should suspend the reader
		 private bool full = false;
		 private readonly object sync = new object();
		 // Size in bytes of data retrieved.
		 private int bufferedBytes = 0;
	 }
}
