/*
 * Cuts length-prefixed packets out of incoming byte chunks and queues them for a reader, with
 * back-pressure. D(byte[], int, int) appends a chunk, cuts out each complete packet and adds its
 * size to a byte count. Once that count passes the high mark, a paused flag makes later producers
 * sleep. A reader polls through D(), takes every queued packet with H, and each packet it releases
 * through r(byte[]) lowers the count until it drops under the low mark. The queue, byte count and
 * paused flag are read and changed under syncRoot.
 */
using System;

namespace dmp200O
{
	internal sealed class VhV
	{
		public static readonly long a = 536870912L;
		public static readonly int g = 1024;

		private Ohs<byte[]> packets;
		private byte[] buffer = null;
		private int bufferLength = 0;
		/// <summary>
		/// Length of the packet being assembled once its header has been read, or -1 before that;
		/// kept across calls so a packet split over several chunks is measured only once.
		/// </summary>
		private int pendingPacketLength = -1;
		private readonly object syncRoot = new object();
		private bool paused = false;
		/// <summary>
		/// Bytes of packets queued but not yet released through r(byte[]).
		/// </summary>
		private int queuedBytes = 0;
		private int setting = 0;
		private long maxPacketSize = VVM.cnj;

		/// <summary>
		/// Defaults are 402653184 bytes (384 MiB) to pause and one eighth of that, 48 MiB, to
		/// resume.
		/// </summary>
		private int highWaterMark = coa;
		private int lowWaterMark = coa / 8;
		public static int coa = 402653184;

		public VhV()
		{
			this.packets = null;
			this.buffer = null;
			this.bufferLength = 0;
			this.pendingPacketLength = -1;
		}

		public void v(int b)
		{
			// Both marks have floors: a b of 268435456 gives 256 MiB and 32 MiB, while a b of 1
			// gives 64 MiB and 16 MiB.
			highWaterMark = System.Math.Max(b, 67108864);
			lowWaterMark = System.Math.Max(b / 8, 16777216);
		}

		public void r(int b, long c)
		{
		}

		public void j(int b)
		{
			setting = b;
		}
		public bool s()
		{
			bool lockTaken = false;
			bool hasPackets;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				hasPackets = this.packets != null && this.packets.ef() > 0;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			return hasPackets;
		}

		public void D()
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				// Any polling reader clears the pause, so producers sleeping in the other D
				// resume.
				if (this.paused)
				{
					this.paused = false;
				}
				if (this.packets == null || this.packets.ef() == 0)
				{
					// NU.Qf is called with the lock and 50 only when nothing is queued, so a
					// reader with packets pending returns at once.
					NU.Qf(syncRoot, 50);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public bool K()
		{
			bool lockTaken = false;
			bool isPaused;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				isPaused = this.paused;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			return isPaused;
		}
		public void D(byte[] b, int c, int d)
		{
			object lockObject = null;

			// Sleeps in 50 ms steps outside the lock while paused, so a reader can take the lock
			// and drain packets in the meantime.
			while (K())
			{
				try
				{
					System.Threading.Thread.Sleep(50); // NOTE: Reduce CPU usage.
				}
				catch (System.Exception)
				{
				}
			}

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				if (this.packets == null)
				{
					this.packets = new Ohs<byte[]>();
				}
				AppendToBuffer(b, c, d);
				bool anyAdded = false;
				int j = 0;
				while (j < bufferLength)
				{
					int k = bufferLength - j;
					int l = pendingPacketLength;
					// The header is three length bytes, least significant first, plus 4 header
					// bytes; bytes 09 00 00 give a packet of 9 + 4 = 13 bytes.
					if (l == -1 && k >= 3)
					{
						int m = 255 & buffer[j];
						int n = 255 & buffer[j + 1];
						int o = 255 & buffer[j + 2];
						l = ((o << 16) | (n << 8) | (m)) + (4);
					}
					// Fewer than three unparsed bytes and no saved length means waiting for more
					// input.
					if (l == -1)
					{
						break;
					}
					if (l <= k)
					{
						// The size limit is checked only once the whole packet is buffered.
						if (l > maxPacketSize)
						{
							throw new System.Exception(VCN.O("Packet larger than {0} bytes are not supported.", maxPacketSize));
						}
						else
						{
							byte[] packet = CopyPacket(buffer, j, l);
							packets.Add(packet);
							anyAdded = true;
							j += l;
							queuedBytes += l;
							// Crossing the high mark pauses later producers, but this call still
							// finishes parsing what it holds.
							if (queuedBytes > highWaterMark)
							{
								this.paused = true;
							}
							pendingPacketLength = -1;
							// Since j is 0 at the start of each pass, this keeps the k - l bytes
							// after the packet; with 20 bytes buffered and a 13-byte packet, 7
							// bytes move to the front.
							ShiftBuffer(j, k - j);
							j = 0;
						}
					}
					else
					{
						// The incomplete packet's length is saved, so the next call skips reading
						// its header again.
						pendingPacketLength = l;
						break;
					}
				}
				if (anyAdded)
				{
					// NU.JW is called with the lock only when at least one packet was queued.
					NU.JW(syncRoot);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public void r(byte[] b)
		{
			bool lockTaken = false;
			object lockObject = null;

			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				// Each released packet lowers the count by its length, and falling under the low
				// mark lifts the pause.
				queuedBytes -= b.Length;
				if (queuedBytes < lowWaterMark)
				{
					this.paused = false;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		private void ShiftBuffer(int offset, int count)
		{
			IAg.O(this.buffer, offset, this.buffer, 0, count);
			this.bufferLength = count;
		}

		private byte[] CopyPacket(byte[] source, int offset, int length)
		{
			byte[] dData = new byte[length];
			IAg.O(source, offset, dData, 0, length);
			byte[] result = dData;
			return result;
		}

		private void AppendToBuffer(byte[] data, int offset, int count)
		{
			if (buffer == null)
			{
				// The first allocation is sized to the whole source array, so later chunks can fit
				// without growing it.
				buffer = new byte[data.Length];
				IAg.O(data, offset, buffer, 0, count);
				bufferLength = count;
			}
			else
			{
				// When the data would reach or pass the array end, a new array of exactly
				// bufferLength + count bytes replaces it.
				if (bufferLength + count < buffer.Length)
				{
					IAg.O(data, offset, buffer, bufferLength, count);
					bufferLength += count;
				}
				else
				{
					var _buffer = new byte[(bufferLength) + count];
					IAg.O(buffer, 0, _buffer, 0, bufferLength);
					IAg.O(data, offset, _buffer, bufferLength, count);
					buffer = _buffer;
					bufferLength = _buffer.Length;
				}
			}
		}

		public void H(Vhh b)
		{
			object lockObject = null;
			int cnt;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				if (packets != null)
				{
					cnt = 0;
					while (cnt < packets.ef())
					{
						// Packets move to the reader in arrival order and the queue is emptied;
						// their bytes stay counted until the reader releases them.
						b.H(packets.Sh(cnt));
						cnt++;
					}
					packets.Clear();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Resets the queue and parse state under the lock; the buffer array itself is
		/// kept for reuse.
		/// </summary>
		public void r()
		{
			lock (syncRoot)
			{
				this.packets = null;
				this.bufferLength = 0;
				this.pendingPacketLength = -1;
				this.queuedBytes = 0;
			}
		}
	}
}
