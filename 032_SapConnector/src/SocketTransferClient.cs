/*
 * Sends text and byte blocks through a proxy-capable socket and reads delimited text replies,
 * copying transfer data between the connection and local streams or files. Incoming bytes collect
 * in ReceiveBuffer until TryReceiveData finds the delimiter from GetOutgoingBytes, then the text
 * before it becomes PendingText. IsNonBlocking pumps messages until NotifyData or TryReceiveData
 * sets PendingText, and throws if the connection drops first. Outgoing data comes from
 * SourceStream or SourceFilePath, and received data goes to LocalStream or to a file writer opened
 * by OpenTargetFile. GetCloseStreamAfterTransfer releases both outputs after a transfer or a write
 * failure.
 */
using System;

namespace SapConnector
{
	class SocketTransferClient : ProxyClientSocket
	{
		protected internal int Mode;

		protected internal static byte[] SpaceBytes = CertificateEncoder.ToBytes(" ");
		protected internal static byte[] DashBytes = CertificateEncoder.ToBytes("-");

		protected internal ByteBuffer ReceiveBuffer = new ByteBuffer();
		protected internal string PendingText = null;
		protected internal ReadableSource SourceStream = null;
		protected internal string SourceFilePath = "";
		protected internal string TargetFilePath = "";
		protected internal int ErrorPolicy = 0;
		protected internal ReadableSource LocalStream = null;
		private LocalFileWriter fileWriter = null;
		internal long ByteCount = 0;

		/// <summary>
		/// Holds two TransferChunk instances, created with the client.
		/// </summary>
		protected internal TransferChunk[] Chunks = { new TransferChunk(), new TransferChunk() };
		/// <summary>
		/// Compared with the remote port when no proxy type is set.
		/// </summary>
		internal int ExpectedReply = 0;

		internal SocketTransferClient(object owner, object settings)
			: this(owner, null, settings)
		{
		}
		internal SocketTransferClient(object owner, System.Net.Sockets.Socket socket, object settings)
			: base(owner, socket, settings)
		{
			this.OnTimeoutChanged(60);
			this.SetAutoProxy(true);
		}
		internal override void UpdateEffectiveProxyType()
		{
			this.EffectiveProxyType = this.GetProxyType();
			if (this.EffectiveProxyType == 0)
				this.EffectiveProxyType = this.GetRemotePort() == this.ExpectedReply ? 2 : 1;
		}
		public virtual void SetMode(int mode)
		{
			this.Mode = mode;
		}
		public string ClearEventTarget()
		{
			return this.TargetFilePath;
		}
		public void SetTargetFilePath(string path)
		{
			this.TargetFilePath = CertificateEncoder.NullToEmpty(path);
            // A non-empty path drops any LocalStream, so output goes to the file instead.
            if (this.TargetFilePath.Length > 0)
                this.LocalStream = null;
		}
		public string IsTransportConnected()
		{
			return this.SourceFilePath;
		}
		public void SetSourceFilePath(string path)
		{
			this.SourceFilePath = CertificateEncoder.NullToEmpty(path);
            // A non-empty path drops any SourceStream, because ReleaseAndNotify checks the stream
            // before the path.
            if (this.SourceFilePath.Length > 0)
                this.SourceStream = null;
		}
		public void SetSourceStream(ReadableSource source)
		{
			this.SourceStream = source;
		}
		internal void IsUseNtlmV2()
		{
			this.ResetSslState();
			this.SslHandshakeState = 1;
		}
		internal void SendText(string text, int mode)
		{
			this.SendBytes(TextCodec.Encode(text), mode);
		}
		private void SendBytes(byte[] data, int mode)
		{
			this.WriteData(data, 0, data.Length, mode, null);
		}
		internal void WriteData(byte[] data, int offset, int count, int mode, ReadableSource target)
		{
			// With a target, the bytes go to that stream and progress is reported unless mode is
			// 1. Without one, they are passed to ForwardReceived.
			if (target != null)
			{
				try
				{
					target.Write(data, offset, count);
					if (mode != 1)
						this.OnReceiveRaw(count, data);
				}
				catch (System.IO.IOException x)
				{
					// Stream write failures become error 304 and keep the IOException message.
					throw new RfcException2(304, x.Message);
				}
			}
			else
			{
				this.ForwardReceived(data, offset, count, mode);
			}
		}
		internal void IsIPv6Enabled()
		{
            lock (this.SyncRoot())
            {
                if (this.IsConnected())
                {
                    this.SetReadEnabled(false);
                    // Discards any partial reply before StartConnection runs, so old bytes are not
                    // read as the new reply.
                    this.ReceiveBuffer.Reset();
                    this.StartConnection(true, true);
                }
            }
        }
		protected internal static string SetSslAlgorithmList(string header)
		{
			string str;
			if ((header == null) || (header.Length == 0))
			{
				return "";
			}
			// Makes sure the text ends in a blank line, then cuts after the first CRLF of the
			// first blank line. For example, "A: b" becomes "A: b\r\n\r\n", the index is 4, and
			// the result is "A: b\r\n". A header that ends in "\r" gets only "\n\r\n" added. Null
			// or empty input returns "".
			if (header.EndsWith("\r"))
			{
				str = header + '\n' + '\r' + '\n';
			}
			else
			{
				str = header + '\r' + '\n' + '\r' + '\n';
			}
			int index = str.IndexOf("\r\n\r\n");
			return CertificateEncoder.Substring(str, 0, index + 2);
		}
		protected internal bool GetHttpErrorEncoding()
		{
			return ((this.LocalStream != null) || (this.TargetFilePath.Length != 0));
		}
		protected internal long ReleaseAndNotify()
		{
			long num;
			if (this.SourceStream != null)
			{
				try
				{
					try
					{
						// The bytes left to send are the stream length minus its position. If the
						// length cannot be read, GetAvailable is used, and any other failure gives
						// 0.
						num = this.SourceStream.BaseStream.Length - this.SourceStream.BaseStream.Position;
					}
					catch (System.IO.IOException)
					{
						num = this.SourceStream.GetAvailable();
					}
				}
				catch (System.Exception)
				{
					num = 0;
				}
			}
			else if ((this.SourceFilePath != null) && (this.SourceFilePath.Length > 0))
			{
				LengthParser file = new LengthParser(this.SourceFilePath);
				if (!file.Exists())
				{
					// A source path naming a missing file gives error 303. With no stream and no
					// path, the size is 0.
					throw new RfcException2(303, "Specified file does not exist.");
				}
				num = file.GetLength();
			}
			else
			{
				num = 0;
			}
			return num;
		}
		protected internal virtual void OpenTargetFile(long position)
		{
			try
			{
				// Position 0 means a fresh download, so any existing file is deleted first. A
				// larger position truncates the file to that length and seeks there to resume.
				if (position == 0)
				{
					LengthParser file = new LengthParser(this.TargetFilePath);
					if (file.Exists())
					{
						file.Delete();
					}
				}
				this.fileWriter = new LocalFileWriter(this.TargetFilePath, "w");
				this.fileWriter.SetLength(position);
				if (position > 0)
				{
					this.fileWriter.Seek(position);
				}
			}
			catch (System.IO.IOException x)
			{
				RfcException2 exception1 = new RfcException2(304, "Cannot open/write file \"" + this.TargetFilePath + "\".");
				// ErrorPolicy 0 throws, 1 reports the error and goes on, and any other value
				// ignores it. In the last two cases fileWriter may stay null.
				switch (this.ErrorPolicy)
				{
				case 0:
					throw exception1;
				case 1:
					ReportError(exception1);
					break;
				}
			}
		}
		protected internal void WriteChunk(byte[] data, int offset, int count, byte[] suffix)
		{
			System.IO.IOException x;
			// LocalStream takes priority over the file writer. If neither is set, the data is
			// dropped. The suffix must not be null, because its Length is read.
			if (this.LocalStream != null)
			{
				try
				{
					this.LocalStream.Write(data, offset, count);
					if (suffix.Length > 0)
					{
                        this.LocalStream.WriteBytes(suffix);
					}
				}
				catch (System.IO.IOException x0)
				{
					x = x0;
					// Outputs are released before the 304 error is thrown, so a failed write
					// leaves no open handle.
					GetCloseStreamAfterTransfer();
					throw new RfcException2(304, "Cannot write to local stream.");
				}
			}
			else if (this.fileWriter != null)
			{
				try
				{
					this.fileWriter.Write(data, offset, count);
					if (suffix.Length > 0)
					{
						this.fileWriter.WriteBytes(suffix);
					}
				}
				catch (System.IO.IOException x1)
				{
					x = x1;
					GetCloseStreamAfterTransfer();
					throw new RfcException2(304, "Cannot write file \"" + this.TargetFilePath + "\".");
				}
			}
		}
		protected internal void GetCloseStreamAfterTransfer()
		{
			// LocalStream is closed only when the base class asks for it. The file writer is
			// always closed. Close errors are ignored, and the fields are cleared in finally.
			if ((this.LocalStream != null) && base.GetCloseStreamAfterTransfer())
			{
				try
				{
					this.LocalStream.Close();
				}
				catch (System.IO.IOException x)
				{
				}
				finally
				{
					this.LocalStream = null;
				}
			}
			if (this.fileWriter != null)
			{
				try
				{
					this.fileWriter.Close();
				}
				catch (System.IO.IOException x0)
				{
				}
				finally
				{
					this.fileWriter = null;
				}
			}
		}
		internal bool GetSingleLineMode()
		{
            return TryReceiveData(true);
		}
		internal bool TryReceiveData(bool consume)
		{
			// An empty delimiter leaves the index at -1, so no line is ever found.
			int index = -1;
			int delimiterLength = 0;
			byte[] delimiter = this.GetOutgoingBytes();
            if (delimiter.Length > 0)
            {
                index = this.ReceiveBuffer.IndexOfBytes(delimiter);
                delimiterLength = delimiter.Length;
            }
            // With consume set, the line without its delimiter goes to PendingText and both are
            // removed. For example, buffer "220 ok\r\nX" with delimiter "\r\n" gives "220 ok" and
            // leaves "X".
            if (index != -1 && consume)
            {
                byte[] buffer = this.ReceiveBuffer.GetBuffer();
                this.PendingText = this.SetConnectPayloadSegment(buffer, 0, index);
                this.ReceiveBuffer.RemoveRange(0, index + delimiterLength);
            }
			return index != -1;
		}
		internal virtual void IsNonBlocking()
		{
			((EmptyBuffers)this).Clear();
			this.PendingText = null;
			// A full line already in the buffer is returned without reading from the socket.
			if ((this.ReceiveBuffer.GetLength() > 0) && this.GetSingleLineMode())
			{
				return;
			}
			this.SetReadEnabled(true);
			this.OnAfterDisconnect(0);
			// Pumps until a reply line arrives. A closed connection throws LastError if set,
			// otherwise error 32000.
			while (this.PendingText == null)
			{
				if (!this.IsConnected())
				{
					throw this.LastError == null ? new RfcException2(32000, "Connection closed.") : this.LastError;
				}
				((IMessagePump)this).PumpMessages();
			}
		}
		/// <summary>
		/// Like IsNonBlocking, but it pumps once under the lock and turns reading off again.
		/// PendingText may stay null.
		/// </summary>
		internal virtual void GetKerberosSpn()
		{
			lock (this.SyncRoot())
			{
				((EmptyBuffers)this).Clear();
				this.PendingText = null;
				if ((this.ReceiveBuffer.GetLength() > 0) && this.GetSingleLineMode())
				{
					return;
				}
                this.SetReadEnabled(true);
                ((IMessagePump)this).PumpMessages();
                this.SetReadEnabled(false);
			}
		}
		protected internal virtual string SetConnectPayloadSegment(byte[] data, int offset, int count)
		{
			return CertificateEncoder.DecodeRange(data, offset, count);
		}
		public override void NotifyData(byte[] data, bool final)
		{
			// A final chunk with nothing buffered becomes the reply as a whole, without a
			// delimiter search.
			if ((this.ReceiveBuffer.GetLength() == 0) && final)
			{
				this.PendingText = this.SetConnectPayloadSegment(data, 0, data.Length);
				this.SetReadEnabled(false);
				return;
			}
            this.ReceiveBuffer.AppendOrAssign(data);
			if (final)
			{
                // Adds the delimiter after a final chunk so the last partial line can be taken out
                // as a complete line.
                this.ReceiveBuffer.AppendText(CertificateEncoder.Decode(this.GetOutgoingBytes()));
			}
			if (!this.GetSingleLineMode())
			{
				return;
			}
			// Reading stops once a full line is in PendingText.
			this.SetReadEnabled(false);
		}
		public override void OnReceiveRaw(int count, byte[] data)
		{
			// Bytes are counted only while no error is recorded. The running total is passed as
			// the position.
			if (this.LastError == null)
			{
				this.ByteCount += (long) count;
				this.OnBlockReceived(0, this.ByteCount, data);
			}
		}
		public override void NotifyError(int code, string message)
		{
		}
		public virtual void OnStatusText(int code, string text)
		{
		}
		public virtual void OnProgress(int percent)
		{
		}
		public virtual void OnFileData(int code, long position, byte[] data, int offset, int count)
		{
			// Copies the given range so that handlers get a separate array.
			this.OnBlockReceived(code, position, CertificateEncoder.CopyRange(data, offset, count));
		}
		public virtual void OnBlockReceived(int code, long position, byte[] data)
		{
		}
		public virtual void OnEnd(int code)
		{
		}
	}
}
