/*
 * One channel over a ChannelInfo connection, holding its flow-control numbers, a lock-guarded
 * receive buffer and an incoming byte queue. ProcessData splits the queue into fixed-size pieces,
 * and ProcessDelimited splits it by size threshold or terminator string. Both hand each piece as a
 * FrameBuffer to connection.fH. A null connection means detached: sending, EOF, close and delivery
 * then do nothing, and SendClose itself clears the connection.
 */
namespace QueryRewriting {
	internal class SshChannel : AsnCodecBase {
		/// <summary>
		/// a may be null, as SshSession's one-argument constructor passes; SetConnection can attach
		/// a connection later.
		/// </summary>
		internal SshChannel(ChannelInfo a, string h, string y) : base() {
			this.connection=a;
			this.channelType=h;
			this.argument=y;
		}
		/// <summary>
		/// Arguments are not stored in order: h becomes maxPacketSize and y becomes bufferLimit.
		/// </summary>
		public void SetWindowSizes(int a, int h, int y) {
			this.windowSize=a;
			this.bufferLimit=y;
			this.maxPacketSize=h;
		}
		/// <summary>
		/// Again out of order: h becomes the long windowLimit and y becomes sizeLimit.
		/// </summary>
		public void SetPacketLimits(int a, long h, int y) {
			this.packetLimit=a;
			this.sizeLimit=y;
			this.windowLimit=h;
		}
		public bool HasData() {
			bool a=false;
			bool h;
			BufferUtils y=default;
			try {
				// Every receiveBuffer access locks that buffer object. The lockTaken flag makes
				// Exit run only when Enter actually acquired the lock.
				System.Threading.Monitor.Enter(y=this.receiveBuffer, ref a);
				h=this.receiveBuffer.r() > 0;
			}finally {
				bool ab=!a;
				if(!ab) {
					System.Threading.Monitor.Exit(y);
				}
			}
			return h;
		}
		public int GetBufferedCount() {
			bool a=false;
			int h;
			BufferUtils y=default;
			try {
				System.Threading.Monitor.Enter(y=this.receiveBuffer, ref a);
				h=this.receiveBuffer.r();
			}finally {
				bool ab=!a;
				if(!ab) {
					System.Threading.Monitor.Exit(y);
				}
			}
			return h;
		}
		public byte[] ReadBuffered() {
			bool a=false;
			byte[] h;
			BufferUtils y=default;
			try {
				System.Threading.Monitor.Enter(y=this.receiveBuffer, ref a);
				h=this.receiveBuffer.o();
			}finally {
				bool ab=!a;
				if(!ab) {
					System.Threading.Monitor.Exit(y);
				}
			}
			return h;
		}
		/// <summary>
		/// Passes an end index rather than a count, so h=10 with y=5 calls G(a, 10, 15).
		/// </summary>
		public void WriteBuffered(byte[] a, int h, int y) {
			bool ab=false;
			BufferUtils ad=default;
			try {
				System.Threading.Monitor.Enter(ad=this.receiveBuffer, ref ab);
				this.receiveBuffer.G(a, h, h + y);
			}finally {
				bool ah=!ab;
				if(!ah) {
					System.Threading.Monitor.Exit(ad);
				}
			}
		}
		/// <summary>
		/// When a equals the current r() value the buffer gets N(); any other amount goes to F(0,
		/// a), all under the same lock.
		/// </summary>
		public void Consume(int a) {
			bool h=false;
			BufferUtils y=default;
			bool ab;
			try {
				System.Threading.Monitor.Enter(y=this.receiveBuffer, ref h);
				ab=!(a == this.receiveBuffer.r());
				if(!ab) {
					this.receiveBuffer.N();
				} else {
					this.receiveBuffer.F(0, a);
				}
			}finally {
				ab=!h;
				if(!ab) {
					System.Threading.Monitor.Exit(y);
				}
			}
		}
		public string GetChannelType() {
			string a=this.channelType;
			return a;
		}
		public string GetArgument() {
			string a=this.argument;
			return a;
		}
		public int GetWindowSize() {
			int a=this.windowSize;
			return a;
		}
		public int GetMaxPacketSize() {
			int a=this.maxPacketSize;
			return a;
		}
		public int GetBufferLimit() {
			int a=this.bufferLimit;
			return a;
		}
		public int GetStatus() {
			int a=this.status;
			return a;
		}
		public int GetPacketLimit() {
			int a=this.packetLimit;
			return a;
		}
		public long GetWindowLimit() {
			long a=this.windowLimit;
			return a;
		}
		public int GetSizeLimit() {
			int a=this.sizeLimit;
			return a;
		}
		/// <summary>
		/// These four adjust the limits with no bounds check, so values can go negative.
		/// </summary>
		public void ReducePacketSize(int a) {
			this.maxPacketSize-=a;
		}
		public void ReduceWindowLimit(int a) {
			this.windowLimit-=a;
		}
		public void GrowPacketSize(int a) {
			this.maxPacketSize+=a;
		}
		public void GrowWindowLimit(long a) {
			this.windowLimit+=a;
		}
		public void Detach() {
			this.connection.jX(this);
		}
		/// <summary>
		/// Acts only when the value changes, a connection exists and connection.VgV() is true.
		/// Turning active on then detaches when maxPacketSize exceeds half of Bn(): with Bn()=1000,
		/// a packet size of 600 detaches but 500 does not.
		/// </summary>
		public void SetActive(bool a) {
			bool h=active != a && this.connection != null;
			if(h) {
				h=!this.connection.VgV();
				if(!h) {
					active=a;
					h=!active || this.GetMaxPacketSize() > this.connection.Bn() / 2;
					if(!h) {
						this.Detach();
					}
				}
			}
		}
		public bool IsActive() {
			bool a=active;
			return a;
		}
		public void WriteBytes(byte[] a) {
			this.SendData(a, 0, a.Length);
		}
		/// <summary>
		/// Routes to connection.ny when connection.XZ() is positive and to connection.v otherwise;
		/// ForwardData below always uses ny.
		/// </summary>
		public void SendData(byte[] a, int h, int y) {
			bool ab=this.connection == null;
			if(!ab) {
				ab=this.connection.XZ() <= 0;
				if(!ab) {
					this.connection.ny(this, a, h, y);
				} else {
					this.connection.v(this, a, h, y);
				}
			}
		}
		public void ForwardData(byte[] a, int h, int y) {
			bool ab=this.connection == null;
			if(!ab) {
				this.connection.ny(this, a, h, y);
			}
		}
		public bool IsIdle() {
			bool a=sendState == 0;
			return a;
		}
		public void SetStatus(int a) {
			this.status=a;
		}
		public int GetSendState() {
			int a=sendState;
			return a;
		}
		public void SetSendState(int a) {
			sendState=a;
		}
		public bool IsCloseSent() {
			bool a=this.closeSent;
			return a;
		}
		public void SetCloseSent(bool a) {
			this.closeSent=a;
		}
		/// <summary>
		/// Clears the connection and sets closeSent before sending, so a second call does nothing.
		/// The close message goes out only when the saved connection's Hm() is true.
		/// </summary>
		public void SendClose() {
			ChannelInfo a;
			FrameBuffer h;
			bool y=this.closeSent || this.connection == null;
			if(!y) {
				a=this.connection;
				this.connection=null;
				this.closeSent=true;
				h=SshRequestCodec.CreateByteMessage(97);
				h.qF(this.packetLimit);
				y=!a.Hm();
				if(!y) {
					a.jc(h);
				}
			}
		}
		public void SetEofSent(bool a) {
			this.eofSent=a;
		}
		/// <summary>
		/// eofSent is set even when nothing was sent because of a null connection or a false Hm(),
		/// so EOF is attempted at most once.
		/// </summary>
		public void SendEof() {
			FrameBuffer a;
			bool h=this.eofSent || this.connection == null;
			if(!h) {
				a=SshRequestCodec.CreateByteMessage(96);
				a.qF(this.packetLimit);
				h=!this.connection.Hm();
				if(!h) {
					this.connection.jc(a);
				}
			}
			this.eofSent=true;
		}
		public void SendPacket(FrameBuffer a) {
			this.connection.jc(a);
		}
		public override object Clone() {
			throw new As4Exception(702, "Clone is not supported by SSHChannel.");
		}
		public string GetChannelKind() {
			string a=this.channelType;
			return a;
		}
		/// <summary>
		/// Caps a at sizeLimit-48, or at h-48 when sizeLimit is under 48, then at windowLimit. For
		/// example, a=100000 with sizeLimit=32768 and windowLimit=20000 gives min(100000, 32720),
		/// then 20000.
		/// </summary>
		public int GetWriteCount(int a, int h) {
			long y=0;
			int ab=this.GetSizeLimit() - 48;
			int ad;
			bool ah=ab >= 0;
			if(!ah) {
				ab=h - 48;
			}
			y=a < ab ? a:ab;
			y=y < this.GetWindowLimit() ? y:this.GetWindowLimit();
			ad=(int)y;
			return ad;
		}
		public void SetConnection(ChannelInfo a) {
			this.connection=a;
		}
		public ChannelInfo GetConnection() {
			ChannelInfo a=this.connection;
			return a;
		}
		public void SetBufferEnabled(bool a) {
			this.receiveBuffer.t(a);
		}
		private ChannelInfo connection=null;
		private string channelType=null;
		private string argument="";
		private int windowSize=0;
		private int maxPacketSize=0;
		private int bufferLimit=0;
		private int packetLimit=0;
		private long windowLimit=0;
		private int sizeLimit=0;
		private bool eofSent=false;
		private bool closeSent=false;
		private BufferUtils receiveBuffer=new BufferUtils();
		private bool active=true;
		private int requestedBytes=0;
		private BufferUtils pendingData=new BufferUtils();
		/// <summary>
		/// Set for the whole of ProcessData so that SetRequestedBytes, if called from the fH
		/// callback, does not start ProcessData again inside the loop.
		/// </summary>
		private bool processing=false;
		private int pending=0;
		private long position=0;
		private int sendState=0;
		private int status=0;
		private bool terminatorFound=false;
		private int flushThreshold=0;
		private string terminator="";
		public bool Opened=false;
		protected internal virtual void OnMessage(FrameBuffer a) {
		}
		public long GetPosition() {
			long a=this.position;
			return a;
		}
		public void SetPosition(long a) {
			this.position=a;
		}
		public int GetPending() {
			int a=this.pending;
			return a;
		}
		public void SetPending(int a) {
			this.pending=a;
		}
		public int GetFlushThreshold() {
			int a=this.flushThreshold;
			return a;
		}
		public void SetFlushThreshold(int a) {
			this.flushThreshold=a;
		}
		public string GetTerminator() {
			string a=this.terminator;
			return a;
		}
		public bool IsTerminatorFound() {
			bool a=this.terminatorFound;
			return a;
		}
		public void SetTerminator(string a) {
			this.terminator=a;
		}
		/// <summary>
		/// Appends a non-empty array to pendingData, then delivers pieces while r() is positive and
		/// at least requestedBytes. A positive requestedBytes takes v(0, requestedBytes) each
		/// round; zero or less takes u() in one piece.
		/// </summary>
		public void ProcessData(byte[] a) {
			this.processing=true;
			try {
				FrameBuffer h;
				bool y=a == null || !(a.Length > 0);
				if(!y) {
					this.pendingData.P(a);
				}
				// A single FrameBuffer is reset with VKn and refilled for every piece, so a
				// receiver that keeps the reference sees it change.
				h=new FrameBuffer();
				while(this.pendingData.r() >= this.requestedBytes && this.pendingData.r() > 0) {
					y=this.requestedBytes <= 0;
					if(!y) {
						a=this.pendingData.v(0, this.requestedBytes);
						this.pendingData=this.pendingData.F(0, this.requestedBytes);
					} else {
						a=this.pendingData.u();
						this.pendingData.N();
					}
					h.VKn();
					h.qk(a);
					h.u();
					y=this.connection == null;
					if(!y) {
						this.connection.fH(this, h);
					}
				}
			}finally {
				this.processing=false;
			}
		}
		/// <summary>
		/// Delivers pieces while either the flushThreshold test or the terminator search succeeds.
		/// It does not set the processing flag.
		/// </summary>
		public void ProcessDelimited(byte[] a) {
			int h;
			FrameBuffer y;
			bool ab=a == null || !(a.Length > 0);
			if(!ab) {
				this.pendingData.P(a);
			}
			h=-1;
			y=new FrameBuffer();
			// Short-circuit matters here: when the threshold test passes, tI is never called and h
			// stays -1, so the whole buffer is delivered as one piece and terminatorFound becomes
			// false.
			while((this.flushThreshold > 0 && this.pendingData.r() >= this.flushThreshold && this.pendingData.r() > 0) || (this.terminator.Length > 0 && !((h=this.pendingData.tI(StringHelper.qr(this.terminator))) < 0))) {
				ab=h < 0;
				if(!ab) {
					a=this.pendingData.v(0, h);
					// Skips h plus the terminator length, so the terminator belongs to neither the
					// delivered piece nor the remaining data.
					this.pendingData=this.pendingData.F(0, h + this.terminator.Length);
				} else {
					a=this.pendingData.u();
					this.pendingData.N();
				}
				this.terminatorFound=h >= 0;
				// Reset so that a later round decided by the threshold test does not reuse an
				// index found in an earlier round.
				h=-1;
				y.VKn();
				y.qk(a);
				y.u();
				ab=this.connection == null;
				if(!ab) {
					this.connection.fH(this, y);
				}
			}
		}
		public int GetRequestedBytes() {
			int a=this.requestedBytes;
			return a;
		}
		/// <summary>
		/// Re-runs delivery at once with the new size unless ProcessData is already running.
		/// </summary>
		public void SetRequestedBytes(int a) {
			this.requestedBytes=a;
			bool h=this.processing;
			if(!h) {
				this.ProcessData(null);
			}
		}
	}
}
