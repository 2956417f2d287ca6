/*
 * Collects incoming bytes in a shared receive buffer, cuts out a response each time the delimiter
 * returned by TU() appears, and sends transfer data to a local stream or a file writer.
 * OnDataReceived and the wait methods all go through ReadResponse, which decodes the text before
 * the delimiter into responseText and then drops those bytes from the buffer. WaitForResponse
 * keeps polling until responseText is set. GetContentLength sizes the upload from sourceStream or
 * sourcePath, and WriteData, PrepareTargetFile and CloseStreams handle the download side.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
namespace App.Buffering
{
	internal class TransferSession : SessionBase
	{
		public override void OnDataReceived(byte[] n, bool z)
		{
			// If the buffer is empty and z is true, the whole of n is decoded as the response
			// without going through the buffer.
			bool ac = receiveBuffer.s() != 0 || !z;
			if (!ac)
			{
				responseText = this.DecodeText(n, 0, n.Length);
			}
			else
			{
				receiveBuffer.T(n);
				ac = !z;
				if (!ac)
				{
					// When z is true, V is called with a value built from the same TU() bytes that
					// ReadResponse searches for.
					receiveBuffer.V(StringUtil.Gs(this.TU()));
				}
				ac = this.TryReadResponse();
				if (!ac)
				{
					// No complete response yet, so WX(false) is skipped and the bytes stay
					// buffered.
					return;
				}
			}
			WX(false);
		}
		public override void OnBlockReceived(int n, byte[] z)
		{
			bool ac = vo == null;
			if (ac)
			{
				// bytesReceived is a running total, so OnBlockData gets the cumulative count on
				// channel 0, not the size of this block.
				bytesReceived += n;
				this.OnBlockData(0, this.bytesReceived, z);
			}
		}
		public virtual void SetPendingCode(int n)
		{
			this.pendingCode = n;
		}
		public override void OnMessage(int n, string z)
		{
		}
		public virtual void OnResponseLine(int n, string z)
		{
		}
		public virtual void OnCodeReceived(int n)
		{
		}
		public virtual void OnChunk(int n, long z, byte[] ac, int ag, int by)
		{
			this.OnBlockData(n, z, StringUtil.T(ac, ag, by));
		}
		public virtual void OnBlockData(int n, long z, byte[] ac)
		{
		}
		public virtual void OnProgress(int n)
		{
		}
		public string GetTargetPath()
		{
			string result = this.targetPath;
			return result;
		}
		public void SetTargetPath(string n)
		{
			// A non-empty target path clears localStream, which makes the path and the stream
			// alternatives. An empty path leaves the stream in place.
			this.targetPath = StringUtil.k(n);
			bool z = this.targetPath.Length == 0;
			if (!z)
			{
				this.localStream = null;
			}
		}
		public string GetSourcePath()
		{
			string result = this.sourcePath;
			return result;
		}
		public void SetSourcePath(string n)
		{
			// GetContentLength checks sourceStream before sourcePath, so a non-empty path has to
			// clear the stream to take effect.
			this.sourcePath = StringUtil.k(n);
			bool z = this.sourcePath.Length == 0;
			if (!z)
			{
				this.sourceStream = null;
			}
		}
		public void SetSourceStream(DataStream n)
		{
			this.sourceStream = n;
		}
		internal void Finish()
		{
			this.Tx();
			this.aab = 1;
		}
		internal TransferSession(object n, object z) : this(n, null, z)
		{
		}
		internal TransferSession(object n, Socket z, object ac) : base(n, z, ac)
		{
			this.B(60);
			this.j(true);
		}
		internal override void UpdateStatus()
		{
			this.aac = this.TT();
			bool n = this.aac == 0;
			if (n)
			{
				// When TT() gives 0, the status becomes 2 if Tc() equals expectedCode and 1
				// otherwise.
				this.aac = ((this.Tc() == this.expectedCode) ? 2 : 1);
			}
		}
		internal void SendText(string n, int z)
		{
			this.SendBytes(TextEncoder.T(n), z);
		}
		private void SendBytes(byte[] n, int z)
		{
			this.SendData(n, 0, n.Length, z, null);
		}
		internal void SendData(byte[] n, int z, int ac, int ag, DataStream by)
		{
			bool cb = by != null;
			if (cb)
			{
				try
				{
					by.O(n, z, ac);
					// With ag equal to 1, the bytes are written but OnBlockReceived is not raised.
					cb = (ag != 1);
					if (cb)
					{
						this.OnBlockReceived(ac, n);
					}
					return;
				}
				catch (System.IO.IOException ca)
				{
					throw new ConnectionException2(304, ca.Message);
				}
			}
			this.b(n, z, ac, ag);
		}
		internal void Disconnect()
		{
			lock (this.vz)
			{
				bool z = !this.TH();
				if (!z)
				{
					return;
				}
				this.WX(false);
				this.receiveBuffer.C();
				this.Y(true, true);
			}
		}
		protected internal static string ExtractHeaderBlock(string n)
		{
			string z;
			int ac;
			string result;
			bool by = n == null || n.Length == 0;
			if (by)
			{
				result = "";
			}
			else
			{
				// For "A\r\nB", z is "A\r\nB\r\n\r\n" and ac is 4, so u gets 0 and 6, which keeps
				// the first CRLF of the terminator. If n already holds a blank line, the first one
				// wins.
				z = (n.EndsWith("\r") ? (n + "\n\r\n") : (n + "\r\n\r\n"));
				ac = z.IndexOf("\r\n\r\n");
				result = StringUtil.u(z, 0, ac + 2);
			}
			return result;
		}
		protected internal bool HasPendingData()
		{
			bool result = this.localStream != null || this.targetPath.Length != 0;
			return result;
		}
		protected internal long GetContentLength()
		{
			bool ca = this.sourceStream != null;
			long result;
			if (ca)
			{
				try
				{
					try
					{
						System.IO.Stream n = this.sourceStream.b;
						// The remaining length counts from the current position. An IOException
						// falls back to @in(), and any other failure gives 0.
						result = n.Length - n.Position;
						return result;
					}
					catch (System.IO.IOException)
					{
					}
					result = this.sourceStream.@in();
				}
				catch (Exception)
				{
					result = 0L;
				}
				return result;
			}
			ca = (this.sourcePath == null || this.sourcePath.Length <= 0);
			if (!ca)
			{
				FileHandle ag = new FileHandle(this.sourcePath);
				ca = !ag.I();
				if (ca)
				{
					throw new ConnectionException2(303, "Specified file does not exist.");
				}
				result = ag.T();
				return result;
			}
			// When neither a source stream nor a source path is set, the length is 0.
			result = 0L;
			return result;
		}
		protected internal virtual void PrepareTargetFile(long n)
		{
			try
			{
				bool by = n == 0L;
				if (by)
				{
					FileHandle z = new FileHandle(this.targetPath);
					by = z.I();
					if (by)
					{
						z.s();
					}
				}
				this.fileWriter = new FileWriter(this.targetPath, "w");
				this.fileWriter.h(n);
				by = (n > 0L);
				if (by)
				{
					this.fileWriter.I(n);
				}
			}
			catch (System.IO.IOException)
			{
				ConnectionException2 ag = new ConnectionException2(304, "Cannot open/write file \"" + this.targetPath + "\".");
				// errorMode 0 throws, 1 hands the exception to T, and any other value ignores it.
				switch (this.errorMode)
				{
				case 0:
					throw ag;
				case 1:
					this.T(ag);
					break;
				}
			}
		}
		protected internal void WriteData(byte[] n, int z, int ac, byte[] ag)
		{
			// localStream takes precedence over fileWriter. The trailer ag is written only when it
			// is non-empty. If neither target exists, nothing is written.
			bool ca = this.localStream != null;
			if (ca)
			{
				try
				{
					this.localStream.O(n, z, ac);
					ca = (ag.Length > 0);
					if (ca)
					{
						this.localStream.iw(ag);
					}
					return;
				}
				catch (System.IO.IOException)
				{
					this.CloseStreams();
					throw new ConnectionException2(304, "Cannot write to local stream.");
				}
			}
			ca = (this.fileWriter != null);
			if (ca)
			{
				try
				{
					this.fileWriter.e(n, z, ac);
					ca = (ag.Length > 0);
					if (ca)
					{
						this.fileWriter.s(ag);
					}
				}
				catch (System.IO.IOException)
				{
					this.CloseStreams();
					throw new ConnectionException2(304, "Cannot write file \"" + this.targetPath + "\".");
				}
			}
		}
		protected internal void CloseStreams()
		{
			// localStream is closed only when base.o() is true. Both references are cleared in
			// finally, even if closing fails.
			bool z = this.localStream != null && base.o();
			if (z)
			{
				try
				{
					this.localStream.im();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					this.localStream = null;
				}
			}
			z = (this.fileWriter != null);
			if (z)
			{
				try
				{
					this.fileWriter.y();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					this.fileWriter = null;
				}
			}
		}
		internal bool TryReadResponse()
		{
			bool result = this.ReadResponse(true);
			return result;
		}
		internal bool ReadResponse(bool n)
		{
			int num = -1;
			int num2 = 0;
			byte[] array = this.TU();
			bool flag = array.Length > 0;
			if (flag)
			{
				// num is where the delimiter sits in the buffer. For a 2-byte delimiter at 10, 10
				// bytes are decoded and s(0, 12) is called. With n false the method only reports
				// whether a delimiter was found.
				num = this.receiveBuffer.r(array);
				num2 = array.Length;
			}
			flag = (num != -1 && n);
			if (flag)
			{
				byte[] array2 = this.receiveBuffer.T();
				this.responseText = this.DecodeText(array2, 0, num);
				this.receiveBuffer.s(0, num + num2);
			}
			bool result = num != -1;
			return result;
		}
		internal virtual void WaitForResponse()
		{
			((IBaseSession)this).T();
			this.responseText = null;
			// Data already buffered is tried first. Otherwise the loop calls e() until a response
			// arrives, and throws vo or code 32000 if TH() turns false.
			bool flag = this.receiveBuffer.s() > 0 && this.TryReadResponse();
			if (!flag)
			{
				this.WX(true);
				this.R(0);
				while (this.responseText == null)
				{
					flag = !this.TH();
					if (flag)
					{
						throw (this.vo != null) ? this.vo : new ConnectionException2(32000, "Connection closed.");
					}
					((IReceiver)this).e();
				}
			}
		}
		internal virtual void WaitForCompletion()
		{
			lock (this.vz)
			{
				((IBaseSession)this).T();
				this.responseText = null;
				// Unlike WaitForResponse, this makes a single e() call between WX(true) and
				// WX(false) while holding vz.
				bool z = this.receiveBuffer.s() == 0;
				if (!z)
				{
					z = !this.TryReadResponse();
					if (!z)
					{
						return;
					}
				}
				this.WX(true);
				((IReceiver)this).e();
				this.WX(false);
			}
		}
		protected internal virtual string DecodeText(byte[] n, int z, int ac)
		{
			string result = StringUtil.d(n, z, ac);
			return result;
		}
		protected internal static byte[] SpaceBytes = StringUtil.GN(" ");
		protected internal static byte[] DashBytes = StringUtil.GN("-");
		protected internal int pendingCode;
		protected internal ByteBuffer receiveBuffer = new ByteBuffer();
		protected internal string responseText = null;
		protected internal DataStream sourceStream = null;
		protected internal string sourcePath = "";
		protected internal string targetPath = "";
		protected internal int errorMode = 0;
		protected internal DataStream localStream = null;
		private FileWriter fileWriter = null;
		internal long bytesReceived = 0L;
		protected internal Channel[] channels = new Channel[]
		{
			new Channel(),
			new Channel()
		};
		internal int expectedCode = 0;
	}
}
