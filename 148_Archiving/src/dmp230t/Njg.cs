using System;
using System.Threading;

namespace dmp230t
{
	internal sealed class Njg
	{
		private LRo<byte[]> packets;

		private readonly object syncRoot;

		private bool paused;

		private byte[] buffer;

		private int bufferLength;

		private int bufferedBytes;

		private int timeout;

		private long maxPacketSize;

		private int pendingPacketLength;

		private int pauseThreshold;

		private int resumeThreshold;

		private NjR listener;

		/// <summary>
		/// Default pause limit in bytes; resuming happens below an eighth of it, 8388608.
		/// </summary>
		public static int D = 67108864;

		public Njg()
		{
			this.packets = null;
			this.buffer = null;
			this.bufferLength = 0;
			this.pendingPacketLength = -1;
			this.syncRoot = new object();
			this.paused = false;
			this.bufferedBytes = 0;
			this.timeout = 0;
			this.maxPacketSize = NjA.T;
			this.pauseThreshold = Njg.D;
			this.resumeThreshold = Njg.D / 8;
		}

		public void T(NjR value)
		{
			this.listener = value;
		}

		public NjR I()
		{
			NjR result = this.listener;
			return result;
		}

		public void P(int value)
		{
			// A negative value turns off both limits; for example, 800 pauses above 800 queued
			// bytes and resumes below 100.
			this.pauseThreshold = ((value >= 0) ? value : (-1));
			this.resumeThreshold = ((value >= 0) ? (value / 8) : (-1));
		}

		public void B(int value)
		{
			this.timeout = value;
		}

		public bool B()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				if (this.packets == null)
				{
					return false;
				}
				if (this.packets.dJ() <= 0)
				{
					return false;
				}
				return true;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		public void L()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				if (this.paused)
				{
					this.paused = false;
				}
				bool flag = this.packets == null || this.packets.dJ() == 0;
				if (flag)
				{
					// With nothing queued, fi.VL waits on syncRoot with a limit of 50; E signals
					// the same object through fi.wY after adding packets.
					fi.VL(this.syncRoot, 50);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		public bool q()
		{
			bool lockTaken = false;
			bool result;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				result = this.paused;
			}
			finally
			{
				bool flag = !lockTaken;
				if (!flag)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			return result;
		}

		public void E(byte[] data, int offset, int count)
		{
			// Sleeps outside the lock while paused, so the consumer can take the lock and release
			// bytes.
			while (this.q())
			{
				try
				{
					Thread.Sleep(50);
				}
				catch (Exception)
				{
				}
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				bool flag = this.packets == null;
				if (flag)
				{
					this.packets = new LRo<byte[]>();
				}
				this.Append(data, offset, count);
				bool received = false;
				int position = 0;
				int packetLength = -1;
				while (position < this.bufferLength)
				{
					int available = this.bufferLength - position;
					packetLength = this.pendingPacketLength;
					// A length kept from an earlier call is reused; otherwise at least three bytes
					// are needed to read it.
					flag = packetLength != -1 || available < 3;
					if (!flag)
					{
						int low = 255 & this.buffer[position];
						int middle = 255 & this.buffer[position + 1];
						int high = 255 & this.buffer[position + 2];
						// Header bytes 05 00 00 give 5 + 3 + 1 = 9 bytes for the whole packet,
						// header included.
						packetLength = ((high << 16 | middle << 8 | low) + 3 + 1);
					}
					flag = packetLength == -1 || packetLength > available;
					if (!flag)
					{
						flag = packetLength > this.maxPacketSize;
						if (flag)
						{
							throw new Exception(Ngd.v("Packet larger than {0} bytes are not supported.", new object[]
							{
								this.maxPacketSize
							}));
						}
						byte[] packet = this.Extract(this.buffer, position, packetLength);
						flag = this.listener != null;
						if (flag)
						{
							// The byte after the four-byte header selects the listener call (0,
							// 255 or 254); packets of four bytes or fewer call nothing.
							int marker = (packet.Length > 4) ? (255 & packet[4]) : -1;
							flag = (marker == 0);
							if (flag)
							{
								this.listener.iY();
							}
							else
							{
								flag = (marker == 255);
								if (flag)
								{
									this.listener.ia();
								}
								else
								{
									flag = (marker == 254);
									if (flag)
									{
										this.listener.iX();
									}
								}
							}
						}
						this.packets.Add(packet);
						received = true;
						position += packetLength;
						this.bufferedBytes += packetLength;
						// A threshold of zero or less never pauses.
						flag = (this.pauseThreshold > 0 && this.bufferedBytes > this.pauseThreshold);
						if (flag)
						{
							this.paused = true;
						}
						this.pendingPacketLength = -1;
						// position was 0 before this packet because it is reset after each cut, so
						// the remaining bufferLength minus packetLength bytes move to the buffer
						// start.
						this.Shift(position, available - position);
						position = 0;
					}
					else
					{
						// The packet is not complete yet; its length is kept so the next call
						// skips parsing the header.
						this.pendingPacketLength = packetLength;
						break;
					}
				}
				flag = received;
				if (flag)
				{
					fi.wY(this.syncRoot);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		public void L(byte[] packet)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				this.bufferedBytes -= packet.Length;
				// paused clears only once the queued bytes fall below resumeThreshold.
				bool flag = this.bufferedBytes >= this.resumeThreshold;
				if (!flag)
				{
					this.paused = false;
				}
			}
			finally
			{
				bool flag2 = !lockTaken;
				if (!flag2)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		private void Shift(int start, int length)
		{
			NNs.j(this.buffer, start, this.buffer, 0, length);
			this.bufferLength = length;
		}

		private byte[] Extract(byte[] source, int start, int length)
		{
			byte[] array = new byte[length];
			NNs.j(source, start, array, 0, length);
			byte[] result = array;
			return result;
		}

		private void Append(byte[] data, int offset, int count)
		{
			bool flag = this.buffer == null;
			if (flag)
			{
				// The first buffer is sized to the whole incoming array, not to count.
				this.buffer = new byte[data.Length];
				NNs.j(data, offset, this.buffer, 0, count);
				this.bufferLength = count;
			}
			else
			{
				flag = (this.bufferLength + count < this.buffer.Length);
				if (flag)
				{
					NNs.j(data, offset, this.buffer, this.bufferLength, count);
					this.bufferLength += count;
				}
				else
				{
					// When the new bytes would reach or pass the end, an array of exactly the
					// needed size replaces the buffer.
					byte[] array = new byte[this.bufferLength + count];
					NNs.j(this.buffer, 0, array, 0, this.bufferLength);
					NNs.j(data, offset, array, this.bufferLength, count);
					this.buffer = array;
					this.bufferLength = array.Length;
				}
			}
		}

		public void I(Njx reader)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				bool flag = this.packets != null;
				if (flag)
				{
					for (int i = 0; i < this.packets.dJ(); i++)
					{
						reader.j(this.packets.RJ(i));
					}
					this.packets.Clear();
				}
			}
			finally
			{
				bool flag2 = !lockTaken;
				if (!flag2)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		public void g()
		{
			lock (this.syncRoot)
			{
				// The buffer array and the paused flag are kept; only the queue and the counters
				// are reset.
				this.packets = null;
				this.bufferLength = 0;
				this.pendingPacketLength = -1;
				this.bufferedBytes = 0;
			}
		}
	}
}
