/*
 * Holds the state of one channel on an SshSession: channel ids, local and remote window and packet
 * sizes, EOF and close flags, a lock-guarded byte buffer and a receive buffer. Incoming bytes
 * enter through ReceiveFixed or ReceiveDelimited, which cut receiveBuffer into chunks and hand
 * each one, wrapped in a ByteBuffer, to session.OnChannelRequest. Outgoing data goes to the
 * session through WriteSegment or SendSegment. ComputeChunkSize caps a chunk by the peer's packet
 * size and by the remote window that ConsumeRemoteWindow and ExpandRemoteWindow track. SendClose
 * clears the session reference, so session-dependent sends do nothing until SetSession attaches
 * another.
 */
namespace ConnectionProperties
{
	using System.Threading;

	internal class DataChannel2 : CertificateItemBase
	{
		private SshSession session = null;
		private string channelType = null;
		private string channelArgs = "";
		private int localChannelId = 0;
		private int windowSpace = 0;
		private int maxPacketSize = 0;
		private int remoteId = 0;
		private long remoteWindow = 0L;
		private int remotePacketSize = 0;
		public bool IsSuspended = false;
		private bool eofSent = false;
		private bool closeSent = false;
		/// <summary>
		/// Doubles as the lock object for HasData, GetBufferedCount, GetBufferedBytes,
		/// AppendBuffered and DiscardBuffered; it is assigned only here, so all of them lock the
		/// same object.
		/// </summary>
		private ByteBuffer2 buffer = new ByteBuffer2();
		private bool readable = true;
		private int requestedLength = 0;
		private ByteBuffer2 receiveBuffer = new ByteBuffer2();
		private bool receiving = false;
		private int windowSize = 0;
		private long position = 0L;
		private int queuedCount = 0;
		private int remainingBytes = 0;
		private bool delimiterFound = false;
		private int packetLimit = 0;
		private string delimiter = "";

		public long GetPosition()
		{
			long result = this.position;
			return result;
		}
		public void SetPosition(long value)
		{
			position = value;
		}
		public int GetWindowSize()
		{
			int result = this.windowSize;
			return result;
		}
		public void SetWindowSize(int value)
		{
			this.windowSize = value;
		}
		public int GetPacketLimit()
		{
			int result = this.packetLimit;
			return result;
		}
		public void SetPacketLimit(int value)
		{
			this.packetLimit = value;
		}
		public string GetDelimiter()
		{
			string result = this.delimiter;
			return result;
		}
		public bool IsDelimiterFound()
		{
			bool result = this.delimiterFound;
			return result;
		}
		public void SetDelimiter(string value)
		{
			delimiter = value;
		}
		public void ReceiveFixed(byte[] data)
		{
			this.receiving = true;
			try
			{
				if (data != null && data.Length > 0)
				{
					receiveBuffer.m(data);
				}
				ByteBuffer packet = new ByteBuffer();
				// Repeats while V() is at least requestedLength and above zero, so one call can
				// dispatch several chunks and a shorter remainder waits for the next call; a
				// positive requestedLength cuts fixed-size chunks through e and a, zero takes the
				// X/y branch.
				while (this.receiveBuffer.V() >= this.requestedLength && this.receiveBuffer.V() > 0)
				{
					byte[] chunk;
					if (this.requestedLength > 0)
					{
						chunk = this.receiveBuffer.e(0, requestedLength);
						receiveBuffer = receiveBuffer.a(0, requestedLength);
					}
					else
					{
						chunk = this.receiveBuffer.X();
						this.receiveBuffer.y();
					}
					packet.ZW();
					packet.TX(chunk);
					packet.m();
					if (this.session != null)
					{
						this.session.OnChannelRequest(this, packet);
					}
				}
			}
			finally
			{
				this.receiving = false;
			}
		}
		public void ReceiveDelimited(byte[] data)
		{
			if (data != null && data.Length > 0)
			{
				this.receiveBuffer.m(data);
			}
			int num = -1;
			ByteBuffer packet = new ByteBuffer();
			// Because || short-circuits, a positive packetLimit that is met skips the delimiter
			// search and leaves num at -1, so that clause wins over a delimiter already buffered;
			// an empty delimiter with packetLimit 0 dispatches nothing.
			while ((this.packetLimit > 0 && receiveBuffer.V() >= packetLimit && receiveBuffer.V() > 0) || (delimiter.Length > 0 && (num = receiveBuffer.D(StringUtil.kt(delimiter))) >= 0))
			{
				byte[] chunk;
				if (num >= 0)
				{
					chunk = this.receiveBuffer.e(0, num);
					// The chunk from e stops at num while a is given num plus delimiter.Length, so
					// the delimiter is cut away but kept out of the chunk: a two-character
					// delimiter found at 10 gives e(0, 10) and a(0, 12).
					this.receiveBuffer = this.receiveBuffer.a(0, num + this.delimiter.Length);
				}
				else
				{
					chunk = this.receiveBuffer.X();
					this.receiveBuffer.y();
				}
				delimiterFound = (num >= 0);
				// Reset so a later pass whose packetLimit clause short-circuits the search does
				// not reuse this stale position.
				num = -1;
				packet.ZW();
				packet.TX(chunk);
				packet.m();
				if (this.session != null)
				{
					this.session.OnChannelRequest(this, packet);
				}
			}
		}
		public int GetRequestedLength()
		{
			int result = requestedLength;
			return result;
		}
		internal DataChannel2(SshSession session, string type, string args)
		{
			this.session = session;
			channelType = type;
			channelArgs = args;
		}
		public void SetWindowParams(int localId, int window, int maxPacket)
		{
			localChannelId = localId;
			maxPacketSize = maxPacket;
			windowSpace = window;
		}
		public void SetRemoteParams(int remote, long window, int packetSize)
		{
			remoteId = remote;
			this.remotePacketSize = packetSize;
			remoteWindow = window;
		}
		public bool HasData()
		{
			bool lockTaken = false;
			bool result;
			try
			{
				// Monitor.Exit runs only when lockTaken is true, so an exception while entering
				// never releases a lock this thread does not hold; the four methods below use the
				// same pattern.
				Monitor.Enter(buffer, ref lockTaken);
				result = this.buffer.V() > 0;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(buffer);
				}
			}
			return result;
		}
		public int GetBufferedCount()
		{
			bool lockTaken = false;
			int result;
			try
			{
				Monitor.Enter(buffer, ref lockTaken);
				result = this.buffer.V();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(buffer);
				}
			}
			return result;
		}
		public byte[] GetBufferedBytes()
		{
			bool lockTaken = false;
			byte[] result;
			try
			{
				Monitor.Enter(buffer, ref lockTaken);
				result = this.buffer.t();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(buffer);
				}
			}
			return result;
		}
		public void AppendBuffered(byte[] bytes, int offset, int length)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(buffer, ref lockTaken);
				// The third argument is an end index, not a length: offset 10 and length 5 pass 10
				// and 15.
				buffer.V(bytes, offset, offset + length);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(buffer);
				}
			}
		}
		public void DiscardBuffered(int length)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(buffer, ref lockTaken);
				if (length == buffer.V())
				{
					buffer.y();
				}
				else
				{
					buffer.a(0, length);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(buffer);
				}
			}
		}
		public string GetChannelType()
		{
			string result = this.channelType;
			return result;
		}
		public string GetChannelArgs()
		{
			string result = this.channelArgs;
			return result;
		}
		public int GetLocalChannelId()
		{
			int result = this.localChannelId;
			return result;
		}
		public int GetWindowSpace()
		{
			int result = this.windowSpace;
			return result;
		}
		public int GetMaxPacketSize()
		{
			int result = this.maxPacketSize;
			return result;
		}
		public int GetRemainingBytes()
		{
			int result = this.remainingBytes;
			return result;
		}
		public int GetRemoteId()
		{
			int result = this.remoteId;
			return result;
		}
		public long GetRemoteWindow()
		{
			long result = this.remoteWindow;
			return result;
		}
		public int GetRemotePacketSize()
		{
			int result = this.remotePacketSize;
			return result;
		}
		public void ConsumeWindow(int amount)
		{
			windowSpace -= amount;
		}
		public void ConsumeRemoteWindow(int amount)
		{
			remoteWindow -= amount;
		}
		public void ExpandWindow(int amount)
		{
			windowSpace += amount;
		}
		public void ExpandRemoteWindow(int amount)
		{
			remoteWindow += amount;
		}
		public void Detach()
		{
			session.SendWindowAdjust(this);
		}
		public void SetReadable(bool value)
		{
			// Nothing changes when the value is already set, the session is null or IsKexDone() is
			// false; switching to readable with windowSpace at zero or below asks the session for
			// a window adjust through Detach.
			if (readable == value)
			{
				return;
			}
			if (session == null)
			{
				return;
			}
			if (!session.IsKexDone())
			{
				return;
			}
			readable = value;
			if (readable && this.GetWindowSpace() <= 0)
			{
				Detach();
			}
		}
		public bool IsReadable()
		{
			bool result = this.readable;
			return result;
		}
		public void WriteBytes(byte[] bytes)
		{
			WriteSegment(bytes, 0, bytes.Length);
		}
		public void WriteSegment(byte[] bytes, int offset, int length)
		{
			// EK() above zero picks the window-aware send, otherwise the blocking one; with no
			// session the data is dropped.
			if (session != null)
			{
				if (session.EK() > 0)
				{
					session.SendChannelDataWithWindow(this, bytes, offset, length);
					return;
				}
				session.SendChannelDataBlocking(this, bytes, offset, length);
			}
		}
		public void SendSegment(byte[] bytes, int offset, int length)
		{
			if (session != null)
			{
				session.SendChannelDataWithWindow(this, bytes, offset, length);
			}
		}
		public bool IsQueueEmpty()
		{
			bool result = this.queuedCount == 0;
			return result;
		}
		public void SetRemainingBytes(int value)
		{
			remainingBytes = value;
		}
		public int GetQueuedCount()
		{
			int result = this.queuedCount;
			return result;
		}
		public void SetQueuedCount(int value)
		{
			queuedCount = value;
		}
		public bool IsCloseSent()
		{
			bool result = this.closeSent;
			return result;
		}
		public void SetCloseSent(bool value)
		{
			this.closeSent = value;
		}
		public void SendClose()
		{
			// The session is copied, the field cleared and closeSent set before sending, so
			// repeated calls do nothing; the message to remoteId goes out only when cq() is true,
			// yet closeSent stays true either way.
			if (!this.closeSent && session != null)
			{
				SshSession current = session;
				session = null;
				this.closeSent = true;
				ByteBuffer packet = ChannelRequestFormats.CreateBytePacket(97);
				packet.TH(remoteId);
				if (current.cq())
				{
					current.SendMessage(packet);
				}
			}
		}
		public void SetEofSent(bool sent)
		{
			this.eofSent = sent;
		}
		/// <summary>
		/// eofSent becomes true even when nothing was sent because the session is null or cq() is
		/// false, so later calls stay silent until SetEofSent(false).
		/// </summary>
		public void SendEof()
		{
			if (!eofSent && session != null)
			{
				ByteBuffer packet = ChannelRequestFormats.CreateBytePacket(96);
				packet.TH(remoteId);
				if (session.cq())
				{
					session.SendMessage(packet);
				}
			}
			eofSent = true;
		}
		public void SendMessage(ByteBuffer packet)
		{
			this.session.SendMessage(packet);
		}
		public override object Clone()
		{
			throw new EdiException(702, "Clone is not supported by SSHChannel.");
		}
		/// <summary>
		/// Takes the smallest of arg, the remote packet size minus 48 and the remote window; a
		/// packet size under 48 uses len - 48 instead. Example: packet size 32768, arg 50000,
		/// window 10000 gives min(50000, 32720) = 32720, then min(32720, 10000) = 10000.
		/// </summary>
		public int ComputeChunkSize(int arg, int len)
		{
			long result = 0L;
			int num = GetRemotePacketSize() - 48;
			if (num < 0)
			{
				num = len - 48;
			}
			result = ((arg < num) ? arg : num);
			result = ((result < this.GetRemoteWindow()) ? result : this.GetRemoteWindow());
			return (int)result;
		}
		public void SetSession(SshSession value)
		{
			session = value;
		}
		public SshSession GetSession()
		{
			SshSession result = this.session;
			return result;
		}
		public void SetBufferClosed(bool closed)
		{
			this.buffer.t(closed);
		}
		protected internal virtual void HandleMessage(ByteBuffer packet)
		{
		}
	}
}
