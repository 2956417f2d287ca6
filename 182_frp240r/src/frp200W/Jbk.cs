/*
 * Reassembles server messages from arbitrary chunks of incoming bytes and queues them for H. yR
 * feeds bytes in. Append collects a five-byte header, takes a buffer from bufferPool sized from
 * that header, and fills it. CompleteMessage then queues the message under syncRoot. H waits until
 * a message is queued or its wait runs out, dequeues it, and retunes the throttling watermarks.
 * The first read error is kept, and later feeds and writes fail because of it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace frp200W
{
	internal class Jbk : Jbf
	{
		private static string BrokenMessage = "Communication with server broken.";

		private object syncRoot = new object();

		private JcI bufferPool = new JcI(1024, 8192, 65536);

		private Queue<JTl> messages = new Queue<JTl>();

		private bool throttled = false;

		private bool throttlingDisabled = false;

		private byte[] header;

		private int headerLength;

		private JTl current;

		private long queuedBytes;

		private Exception readError = null;

		private int messageLength;

		/// <summary>
		/// Throttling turns on when queued bytes exceed this. H retunes both watermarks from the
		/// measured rate.
		/// </summary>
		private long highWatermark = 5120000L;

		private long lowWatermark = 102400L;

		private JbV rateTracker = new JbV();

		private bool singleByte;

		private int waitLimit;

		private JxR connection;

		private bool messageArrived;

		public Jbk(JxR connection)
		{
			this.waitLimit = connection.bf();
			this.header = new byte[5];
			this.headerLength = 0;
			this.messageLength = -1;
			this.connection = connection;
		}

		private int ReadMessageLength()
		{
			if (this.headerLength < 5)
			{
				return -1;
			}
			// A length below 4, or equal to int.MaxValue, is rejected. One is added for the type
			// byte, so a value of 8 gives a 9-byte message.
			int length = JJG.s(this.header, 1);
			if (length < 4 || length == int.MaxValue)
			{
				throw new Exception("Broken server packet");
			}
			int result = length + 1;
			return result;
		}

		private int FillHeader(byte[] data, int offset, int count)
		{
			int copied = Math.Min(this.header.Length - this.headerLength, count);
			PSM.f(data, offset, this.header, this.headerLength, copied);
			this.headerLength += copied;
			return copied;
		}

		private void Append(byte[] data, int offset, int count)
		{
			int remaining = count;
			if (this.messageLength == -1)
			{
				// Single-byte mode takes one byte; otherwise up to five are taken. FillHeader caps
				// the copy at the room left, so a header split across chunks still completes.
				int headerBytes = this.singleByte ? 1 : ((count < 5) ? count : 5);
				headerBytes = this.FillHeader(data, offset, headerBytes);
				offset += headerBytes;
				remaining -= headerBytes;
				this.messageLength = (this.singleByte ? 1 : this.ReadMessageLength());
				// The header is still incomplete, so this waits for the next chunk.
				if (this.messageLength == -1)
				{
					return;
				}
				this.current = this.bufferPool.K(this.messageLength);
				this.current.n(this.header, 0, this.headerLength);
			}
			int missing = this.messageLength - this.current.t();
			// Here the chunk ends at or before the end of this message. Otherwise, the message is
			// finished and the leftover bytes start the next one through a recursive call.
			if (remaining <= missing)
			{
				this.current.n(data, offset, remaining);
				if (this.current.t() >= this.messageLength)
				{
					this.CompleteMessage();
				}
			}
			else
			{
				if (missing > 0)
				{
					this.current.n(data, offset, missing);
				}
				this.CompleteMessage();
				remaining -= missing;
				if (remaining > 0)
				{
					this.Append(data, offset + missing, remaining);
				}
			}
		}

		private void CompleteMessage()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				if (this.singleByte)
				{
					this.messages.Enqueue(this.current.s(1));
					this.singleByte = false;
				}
				else
				{
					this.messages.Enqueue(this.current);
					this.queuedBytes += (long)this.current.n();
				}
				this.messageLength = -1;
				// Header state is reset so the next Append starts a new message.
				this.header[0] = (this.header[1] = (this.header[2] = (this.header[3] = (this.header[4] = 0))));
				this.headerLength = 0;
				this.current = null;
				this.messageArrived = true;
				if (this.queuedBytes > this.highWatermark && !this.throttlingDisabled)
				{
					this.throttled = true;
				}
				Jcd.Y(this.syncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			// Back-pressure: the feeding thread sleeps up to ten times for 50 ms each, 500 ms at
			// most, while throttled and messages are waiting. After that it proceeds even if
			// throttling is still on.
			int attempts = 10;
			while (this.throttled && attempts > 0 && this.messages.Count > 0)
			{
				Thread.Sleep(50);
				attempts--;
			}
		}

		private void Fail()
		{
			// Only the logged text changes when a read error was recorded. The thrown exception
			// always carries BrokenMessage.
			string text = (this.readError == null) ? Jbk.BrokenMessage : string.Format("{0} {1}", Jbk.BrokenMessage, "Unrecognizable or wrong message.");
			Jcd.a(0, this.connection, text);
			throw new Exception(Jbk.BrokenMessage);
		}

		public bool yR(byte[] data, int offset, int count)
		{
			bool result;
			if (this.readError != null)
			{
				// After the first failure, every later chunk is refused with false.
				result = false;
			}
			else
			{
				try
				{
					this.Append(data, offset, count);
					result = true;
				}
				catch (Exception ex)
				{
					this.readError = ex;
					result = false;
				}
			}
			return result;
		}

		public void I()
		{
			this.singleByte = true;
		}

		public JTl H()
		{
			bool lockTaken = false;
			JTl result;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				try
				{
					if (this.messages.Count < 1)
					{
						int attempts = this.waitLimit;
						// Waits in steps while there is no error, nothing has arrived, and
						// connection.Ib(true) holds, for at most waitLimit steps.
						while (this.readError == null && !this.messageArrived && attempts > 0 && this.connection.Ib(true))
						{
							Jcd.r(this.syncRoot, 1);
							attempts--;
						}
						JoV<Jcx>.s(attempts, this.connection, "Reading a message.");
					}
					// A queue that is still empty after waiting counts as a broken connection, and
					// Fail throws.
					if (this.messages.Count == 0)
					{
						this.Fail();
					}
					JTl message = this.messages.Dequeue();
					this.queuedBytes -= (long)message.n();
					this.rateTracker.x((long)message.n());
					result = message;
				}
				finally
				{
					this.messageArrived = false;
					// Throttling ends once the queue drops below the low watermark. If throttling
					// was on, a measured rate of at least 102400 becomes the new watermarks; for
					// example, 300000 gives low 300000 and high 402400.
					if (this.queuedBytes < this.lowWatermark)
					{
						if (this.throttled)
						{
							long measured = this.rateTracker.o();
							if (measured >= 102400L)
							{
								this.lowWatermark = measured;
								this.highWatermark = measured + 102400L;
							}
							this.rateTracker.a();
						}
						this.throttled = false;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			return result;
		}

		public void u(byte[] data, int count)
		{
			if (this.readError != null)
			{
				this.Fail();
			}
			this.connection.be().H(data, 0, count);
		}

		public void F()
		{
			// Turns throttling off for good, because CompleteMessage checks this flag before
			// setting throttled.
			this.throttlingDisabled = true;
			this.throttled = false;
		}
	}
}

namespace frp200W
{
	/// <summary>
	/// Counts the bytes handed out between a() and o() and turns them into a byte count adjusted
	/// for the rate trend, which Jbk uses as its new watermarks.
	/// </summary>
	internal sealed class JbV
	{
		private int step = 1024;

		private long[] timestamps = new long[2];

		private double[] rates = new double[2];

		private double[] deltas = new double[2];

		/// <summary>
		/// Starts at 1 and is reset to 1, so the division in o never divides by zero.
		/// </summary>
		private long byteCount = 1L;

		public void x(long bytes)
		{
			this.byteCount += bytes;
		}

		public void a()
		{
			this.timestamps[0] = DateTime.Now.Ticks;
		}

		public long o()
		{
			this.timestamps[1] = DateTime.Now.Ticks;
			float elapsed = (float)(this.timestamps[1] - this.timestamps[0]);
			this.rates[0] = this.rates[1];
			this.rates[1] = (double)(elapsed / (float)this.byteCount);
			this.deltas[0] = this.deltas[1];
			this.deltas[1] = this.rates[1] - this.rates[0];
			long count = this.byteCount;
			this.byteCount = 1L;
			// trend is the change in the change of ticks per byte. When trend is positive, the
			// count is raised by 1024 if the latest delta is negative and lowered by 1024 if it is
			// positive; otherwise the count is returned as measured.
			double trend = this.deltas[1] - this.deltas[0];
			long result;
			if (trend > 0.0)
			{
				if (this.deltas[1] < 0.0)
				{
					result = count + (long)this.step;
					return result;
				}
				if (this.deltas[1] > 0.0)
				{
					result = count - (long)this.step;
					return result;
				}
			}
			result = count;
			return result;
		}
	}
}
