/*
 * Moves a transfer's data between a local source or target and the connection, and reads text
 * replies from it. Source and target can each be a path or a stream; setting a non-empty path
 * clears the matching stream. Incoming bytes collect in Buffer until the send header appears. The
 * text before that header becomes PendingText, which the wait loops poll. OpenTargetFile must run
 * before WriteData can write to a file, and CloseStreams releases the writer and, when allowed,
 * the output stream.
 */
using System;

namespace App.Channels
{
	internal class TransferSession : ProxiedSocket
	{
		protected internal int ConnectTimeout;
		protected internal ByteBuffer Buffer = new ByteBuffer();
		protected internal string PendingText = null;
		protected internal DataStream InputStream = null;
		protected internal string SourcePath = "";
		protected internal string TargetPath = "";
		/// <summary>
		/// Read by OpenTargetFile: 0 rethrows an open failure, 1 passes it to p, and any other
		/// value drops it.
		/// </summary>
		protected internal int ErrorPolicy = 0;
		protected internal DataStream OutputStream = null;
		private FileWriter targetWriter = null;
		internal long BytesReceived = 0L;
		protected internal ChunkSlot[] Chunks = new ChunkSlot[]{new ChunkSlot(), new ChunkSlot()};
		/// <summary>
		/// Compared with the remote port in ResolveMode; with the default 0, a remote port of 0
		/// selects mode 2.
		/// </summary>
		internal int CompletedState = 0;
		internal TransferSession(object owner, object settings): this(owner, null, settings)
		{
		}

		internal TransferSession(object owner, System.Net.Sockets.Socket socket, object settings): base(owner, socket, settings)
		{
			SetBlockingMode(60);
			base.O(true);
		}

		internal override void ResolveMode()
		{
			effectiveMode = GetConnectionMode();
			bool resolved = !(effectiveMode == 0);
			if (!resolved)
			{
				// Used only when GetConnectionMode returns 0: mode 2 if the remote port equals
				// CompletedState, otherwise 1.
				effectiveMode = this.GetRemotePort() == CompletedState?2:1;
			}
		}

		public virtual void SetTimeout(int timeout)
		{
			ConnectTimeout = timeout;
		}

		/// <summary>
		/// Returns the target path, not an IPv6 setting; it is empty unless SetTargetPath stored a
		/// non-empty value.
		/// </summary>
		public string GetUseIPv6()
		{
			string path = TargetPath;
			return path;
		}

		public void SetTargetPath(string path)
		{
			// A non-empty path replaces any output stream, so WriteData then goes to the file. An
			// empty path leaves the stream in place.
			TargetPath = PemEncoder.I(path);
			bool empty = TargetPath.Length == 0;
			if (!empty)
			{
				this.OutputStream = null;
			}
		}

		public string GetSslIncludeCertChain()
		{
			string path = SourcePath;
			return path;
		}

		public void SetSourcePath(string path)
		{
			// Same rule as the target: a non-empty source path drops the input stream, so
			// DetachHandler measures the file.
			SourcePath = PemEncoder.I(path);
			bool empty = SourcePath.Length == 0;
			if (!empty)
			{
				InputStream = null;
			}
		}

		public void SetInputStream(DataStream stream)
		{
			InputStream = stream;
		}

		internal void GetKerberosSpn()
		{
			ResetState();
			sslState = 1;
		}

		internal void SendText(string text, int mode)
		{
			SendBytes(((ErrorReporter) this).J.R(text), mode);
		}

		private void SendBytes(byte[] data, int mode)
		{
			this.WriteChunk(data, 0, data.Length, mode, null);
		}

		internal void WriteChunk(byte[] data, int offset, int count, int mode, DataStream target)
		{
			// With a target stream, bytes go to it and NotifyPacket counts them unless mode is 1.
			// IO failures become error 304. Without a target, SendBlock handles the bytes.
			bool flag = target == null;
			if (!flag)
			{
				try
				{
					target.d(data, offset, count);
					flag = mode == 1;
					if (!flag)
					{
						this.NotifyPacket(count, data);
					}

				}
				catch (System.IO.IOException ex)
				{
					throw new SecureChannelException(304, ex.Message);
				}
			}
			else
			{
				SendBlock(data, offset, count, mode);
			}

		}

		internal void GetReuseSslSession()
		{
			bool lockTaken = false;
			object lockObject = default(object);
			bool flag;
			try
			{
				// Holds the abn lock and returns at once when already connected. Otherwise it
				// turns receiving off, calls Buffer.u and reconnects with ConnectCore.
				System.Threading.Monitor.Enter(lockObject = abn, ref lockTaken);
				flag = !this.IsConnected();
				if (!flag)
				{
					return;
				}
				this.SetReceiveEnabled(false);
				Buffer.u();
				ConnectCore(true, true);
			}

			finally
			{
				flag = !lockTaken;
				if (!flag)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		protected internal static string ExtractHeaderBlock(string text)
		{
			string padded;
			int end;
			string result;
			bool hasText = text != null && text.Length != 0;
			if (!hasText)
			{
				result = "";
			}
			else
			{
				// A trailing "\r" gets "\n\r\n" so the marker is not doubled. Example: "A\r\nB"
				// becomes "A\r\nB\r\n\r\n", the marker is found at 4, and end + 2 = 6 covers
				// "A\r\nB\r\n". Null or empty input gives "".
				padded = text.EndsWith("\r")?text + "\n\r\n":text + "\r\n\r\n";
				end = padded.IndexOf("\r\n\r\n");
				result = PemEncoder.a(padded, 0, end + 2);
			}

			return result;
		}

		protected internal bool HasPendingData()
		{
			// True when output has a destination, either a stream or a target path.
			bool pending = this.OutputStream != null || TargetPath.Length != 0;
			return pending;
		}

		protected internal long DetachHandler()
		{
			System.IO.Stream stream;
			FileHandle file;
			long length;
			// An input stream yields length minus position. On IOException it falls back to nL(),
			// and any other failure gives 0. A source path must exist, or error 303 is raised.
			// With neither stream nor path, the result is 0.
			bool flag = InputStream == null;
			if (!flag)
			{
				try
				{
					try
					{
						stream = InputStream.U;
						length = stream.Length - stream.Position;
					}
					catch (System.IO.IOException)
					{
						length = InputStream.nL();
					}
				}
				catch (System.Exception)
				{
					length = 0L;
				}
			}
			else
			{
				flag = SourcePath == null || !(SourcePath.Length > 0);
				if (!flag)
				{
					file = new FileHandle(SourcePath);
					flag = file.N();
					if (!flag)
					{
						throw new SecureChannelException(303, "Specified file does not exist.");
					}
					length = file.f();
				}
				else
				{
					length = 0L;
				}
			}

			return length;
		}

		protected internal virtual void OpenTargetFile(long offset)
		{
			FileHandle file;
			SecureChannelException error;
			try
			{
				// Only at offset 0 is an existing target file handed to R before the writer opens.
				// Positive offsets also pass through h.
				bool flag = !(offset == 0L);
				if (!flag)
				{
					file = new FileHandle(TargetPath);
					flag = !file.N();
					if (!flag)
					{
						file.R();
					}
				}
				targetWriter = new FileWriter(TargetPath, "w");
				targetWriter.p(offset);
				flag = offset <= 0L;
				if (!flag)
				{
					targetWriter.h(offset);
				}
			}
			catch (System.IO.IOException)
			{
				error = new SecureChannelException(304, "Cannot open/write file \"" + TargetPath + "\".");
				// Under policy 1 or any value other than 0, targetWriter stays null, so later
				// WriteData calls write nothing.
				switch (ErrorPolicy)
				{
					case 0:
					throw error;

					case 1:
					p(error);
					break;
				}
			}
		}

		protected internal void WriteData(byte[] data, int offset, int count, byte[] trailer)
		{
			// A stream takes priority over the file writer; with neither, the data is ignored. The
			// trailer must be non-null and is written only when non-empty. On failure, everything
			// is closed before error 304 is raised.
			bool flag = this.OutputStream == null;
			if (!flag)
			{
				try
				{
					this.OutputStream.d(data, offset, count);
					flag = trailer.Length <= 0;
					if (!flag)
					{
						this.OutputStream.ne(trailer);
					}
				}
				catch (System.IO.IOException)
				{
					CloseStreams();
					throw new SecureChannelException(304, "Cannot write to local stream.");
				}
			}
			else
			{
				flag = targetWriter == null;
				if (!flag)
				{
					try
					{
						targetWriter.o(data, offset, count);
						flag = trailer.Length <= 0;
						if (!flag)
						{
							targetWriter.R(trailer);
						}
					}
					catch (System.IO.IOException)
					{
						CloseStreams();
						throw new SecureChannelException(304, "Cannot write file \"" + TargetPath + "\".");
					}
				}
			}

		}

		protected internal void CloseStreams()
		{
			// The output stream is closed and forgotten only when GetCloseStreamAfterTransfer is
			// true; otherwise the reference is kept. Close errors are ignored in both branches.
			bool flag = this.OutputStream == null || !this.GetCloseStreamAfterTransfer();
			if (!flag)
			{
				try
				{
					try
					{
						this.OutputStream.nY();
					}
					catch (System.IO.IOException)
					{
					}
				}
				finally
				{
					this.OutputStream = null;
				}
			}

			flag = targetWriter == null;
			if (!flag)
			{
				try
				{
					try
					{
						targetWriter.R();
					}
					catch (System.IO.IOException)
					{
					}
				}
				finally
				{
					targetWriter = null;
				}
			}

		}

		internal bool GetNtlmV2()
		{
			bool found = SetUseRemoteHost(true);
			return found;
		}

		/// <summary>
		/// An empty header means nothing is ever found. When a header is found and consume is set,
		/// the bytes before it become PendingText. Buffer.h then receives 0 and index + length, for
		/// example 7 for a 2-byte header at index 5.
		/// </summary>
		internal bool SetUseRemoteHost(bool consume)
		{
			int index = -1;
			int length = 0;
			byte[] header = GetSendHeader();
			byte[] data;
			bool found;
			bool flag = header.Length <= 0;
			if (!flag)
			{
				index = Buffer.c(header);
				length = header.Length;
			}

			flag = index == -1 || !consume;
			if (!flag)
			{
				data = Buffer.M();
				PendingText = DecodeText(data, 0, index);
				Buffer.h(0, index + length);
			}

			found = !(index == -1);
			return found;
		}

		internal virtual void ProcessUntilDone()
		{
			// Returns at once when the buffer already holds a full reply. Otherwise it enables
			// receiving and pumps mn until SendRaw or GetNtlmV2 sets PendingText. A lost
			// connection throws the stored error U, or 32000 when none is stored.
			this.R();
			PendingText = null;
			bool wait = Buffer.k() <= 0 || !GetNtlmV2();
			if (wait)
			{
				this.SetReceiveEnabled(true);
				OnTick(0);
				while (PendingText == null)
				{
					bool connected = this.IsConnected();
					if (!connected)
					{
						throw base.U == null?new SecureChannelException(32000, "Connection closed."):base.U;
					}

					mn();
				}
			}
		}

		/// <summary>
		/// Same check as ProcessUntilDone, but under the abn lock and with a single mn pass, after
		/// which receiving is switched off again.
		/// </summary>
		internal virtual void GetFlushOnWrite()
		{
			bool lockTaken = false;
			object lockObject = default(object);
			bool flag;
			try
			{
				System.Threading.Monitor.Enter(lockObject = abn, ref lockTaken);
				this.R();
				PendingText = null;
				flag = Buffer.k() <= 0;
				if (!flag)
				{
					flag = !GetNtlmV2();
					if (!flag)
					{
						return;
					}
				}

				this.SetReceiveEnabled(true);
				mn();
				this.SetReceiveEnabled(false);
			}

			finally
			{
				flag = !lockTaken;
				if (!flag)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		protected internal virtual string DecodeText(byte[] data, int offset, int count)
		{
			string text = PemEncoder.R(data, offset, count);
			return text;
		}

		public override void SendRaw(byte[] data, bool complete)
		{
			// With an empty buffer and a complete chunk, the chunk itself is the reply. Otherwise
			// it is buffered, and a complete chunk gets the header appended so GetNtlmV2 can find
			// its end. Receiving stops only once a reply is extracted.
			bool flag = Buffer.k() != 0 || !complete;
			if (!flag)
			{
				PendingText = DecodeText(data, 0, data.Length);
			}
			else
			{
				Buffer.a(data);
				flag = !complete;
				if (!flag)
				{
					Buffer.O(PemEncoder.IL(GetSendHeader()));
				}

				flag = GetNtlmV2();
				if (!flag)
				{
					return;
				}
			}

			this.SetReceiveEnabled(false);
		}

		public override void NotifyPacket(int count, byte[] data)
		{
			// Counting stops once an error is stored in U; BytesReceived is a running total passed
			// as the position.
			bool failed = !(base.U == null);
			if (!failed)
			{
				BytesReceived += count;
				OnBlock(0, BytesReceived, data);
			}
		}

		public override void OnError(int code, string message)
		{
		}

		public virtual void OnStatus(int code, string message)
		{
		}

		public virtual void OnProgress(int percent)
		{
		}

		public virtual void OnDataBlock(int code, long position, byte[] data, int offset, int count)
		{
			// The slice is passed through PemEncoder.h so subclasses that override only OnBlock
			// still see partial blocks.
			OnBlock(code, position, PemEncoder.h(data, offset, count));
		}

		public virtual void OnBlock(int code, long position, byte[] data)
		{
		}

		public virtual void OnEnd(int code)
		{
		}

		protected internal static byte[] SpaceBytes = PemEncoder.IR(" ");
		protected internal static byte[] DashBytes = PemEncoder.IR("-");
	}

}
