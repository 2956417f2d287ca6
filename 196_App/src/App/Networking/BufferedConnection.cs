/*
 * Extends SocketConnection with a receive buffer that cuts incoming bytes into text responses,
 * plus helpers that send text or bytes to the socket or to a given DataStream, and route
 * downloaded data to a local stream or file. OnDataReceived appends arrived bytes to ReceiveBuffer
 * and calls TryProcess, which decodes everything before the byte sequence from Cr() into
 * PendingText. ReadResponse and ResetAndRead clear PendingText and then wait on the connection for
 * one. Outgoing data funnels through WriteChunk. For downloads, PrepareFile opens the output file
 * at an offset, WriteToLocal writes to LocalStream or that file, and CloseStreams releases both.
 */
using System;
using System.IO;
using System.Threading;
namespace App.Networking
{
	internal class BufferedConnection:SocketConnection
	{
		protected internal int Timeout;
		
		// flushes runaway tails from ingoing stream
		protected internal ByteBuffer2 ReceiveBuffer = new ByteBuffer2();
		
		protected internal System.String PendingText = null;
		protected internal DataStream SourceStream = null;
		protected internal System.String LocalPath = "";
		protected internal System.String FileName = "";
		
		protected internal int ErrorMode = 0;
		
		// for holding local streams
		protected internal DataStream LocalStream = null;
		private FileSink outputFile = null;

		internal long BytesReceived = 0L;
		
		protected internal Chunk[] Chunks = new Chunk[]{new Chunk(), new Chunk()};
		
		internal int ReadyCode = 0;
		
		internal BufferedConnection(System.Object ab, System.Object ac):this(ab, null, ac)
		{
		}
		
		internal BufferedConnection(System.Object ab, System.Net.Sockets.Socket ac, System.Object ah):base(ab, ac, ah)
		{
			dP(60);
			
			m(true);
		}
		
		/// <summary>
		/// dno takes the value of si(); only when that is 0 is it replaced, by 2 if Cw() equals
		/// ReadyCode and by 1 otherwise.
		/// </summary>
		internal override void  UpdateState()
		{
			dno = si();
			if (dno == 0)
			{
				dno = (Cw() == ReadyCode)?2:1;
			}
		}
		
		public virtual void  SetTimeout(int ab)
		{
			Timeout = ab;
		}
		
		public virtual System.String GetFileName()
		{
			System.String ab = FileName;
			return ab;
		}
		
		public virtual void  SetFileName(System.String ab)
		{
			// A non-empty name clears LocalStream so downloads go to the file; an empty name
			// leaves any stream in place.
			FileName = ByteUtil.m(ab);
			if (FileName.Length != 0)
			{
				LocalStream = null;
			}
		}
		
		public DataStream GetLocalStream()
		{
			DataStream ab = LocalStream;
			return ab;
		}
		
		public void  SetLocalStream(DataStream ab)
		{
			LocalStream = ab;
		}
		
		public void  SetLocalPath(System.String ab)
		{
			// Same rule for uploads: a non-empty LocalPath clears SourceStream, and an empty path
			// keeps it.
			LocalPath = ByteUtil.m(ab);
			if (LocalPath.Length != 0)
			{
				SourceStream = null;
			}
		}
		
		public virtual void  SetSourceStream(DataStream ab)
		{
			SourceStream = ab;
		}
		
		internal override void  Initialize()
		{
			base.Initialize();
			
			Y = (1);
		}
		
		internal void  SendText(System.String ab, int ac)
		{
			SendBytes(((ConnectionBase) this).T.J(ab), ac);
		}
		
		internal void  SendString(System.String ab)
		{
			SendTextTo(ab, null);
		}
		
		internal void  SendTextTo(System.String ab, DataStream ac)
		{
			// Passing mode 1 means a write to a DataStream skips the OnBytesSent progress report
			// in WriteChunk.
			SendBytesTo(((ConnectionBase) this).T.J(ab), 1, ac);
		}
		
		internal override void  SendBytes(byte[] ab, int ac)
		{
			WriteChunk(ab, 0, ab.Length, ac, null);
		}
		
		internal void  SendBytesTo(byte[] ab, int ac, DataStream ah)
		{
			WriteChunk(ab, 0, ab.Length, ac, ah);
		}
		
		/// <summary>
		/// With a stream target, writes ah bytes from offset ac and reports them through
		/// OnBytesSent unless aj is 1, turning an IOException into ProtocolException 304; without
		/// one, the same arguments go to g.
		/// </summary>
		internal void  WriteChunk(byte[] ab, int ac, int ah, int aj, DataStream @as)
		{
			if (@as != null)
			{
				try
				{
					@as.WI(ab, ac, ah);
					
					if (aj != 1)
					{
						OnBytesSent(ah, ab);
					}
				}
				catch (System.IO.IOException at)
				{
					throw new ProtocolException(304, at.Message);
				}
			}
			else
			{
				g(ab, ac, ah, aj);
			}
		}
		
		internal virtual void  ProcessPending()
		{
			bool ab = false;
			System.Object ac = null;
			try
			{
				// Takes the B lock shared with ResetAndRead; if CN() is true nothing is changed.
				System.Threading.Monitor.Enter(ac = ((ConnectionBase) this).B, ref ab);
				if (CN())
				{
					return ;
				}
				
				FW(false);
				
				ReceiveBuffer.T();
				
				a(true, true);
			}
			finally
			{
				if (ab)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}
		
		protected internal static System.String GetHeaderBlock(System.String ab)
		{
			int ah;
			System.String aj;
			if (ab == null || ab.Length == 0)
			{
				return "";
			}
			
			// An input ending in a bare CR gets LF CR LF so the CR completes a line break; e.g.
			// "A: 1\r\nB: 2" becomes "A: 1\r\nB: 2\r\n\r\n", ah is 10, and the range ends at 12,
			// past the CR LF ending the last header line. If the input already holds a blank line,
			// the cut is at the first one.
			System.String ac = (ab.EndsWith("\r", System.StringComparison.Ordinal))?ab + "\n\r\n":ab + "\r\n\r\n";
			ah = ac.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
			aj = ByteUtil.oo(ac, 0, ah + 2);
			return aj;
		}
		
		protected internal bool HasData()
		{
			bool ab = LocalStream != null || FileName.Length != 0;
			return ab;
		}
		
		protected internal long GetDataLength()
		{
			// get file size/stream length (prepare for restart support)
			
			long ac;
			LocalFile aj;
			
			// SourceStream wins over LocalPath. The remaining length is Length minus Position,
			// except that an empty, unread MemoryStream with a positive FV() uses FV(). An
			// IOException also falls back to FV(), and any other failure yields 0.
			if (SourceStream != null)
			{
				try
				{
					try
					{
						System.IO.Stream ab = SourceStream.N;
						
						if (ab.Length == 0 && ab.Position == 0 && ab is System.IO.MemoryStream && SourceStream.FV() > 0)
						{
							ac = SourceStream.FV();
						}
						else
						{
							ac = (ab.Length - ab.Position);
						}
					}
					catch (System.IO.IOException)
					{
						ac = SourceStream.FV();
					}
				}
				catch (System.Exception)
				{
					ac = 0;
				}
			}
			else if (LocalPath != null && LocalPath.Length > 0)
			{
				// A missing local file raises 303; otherwise its size comes from S().
				aj = new LocalFile(LocalPath);
				if (!aj.L())
				{
					throw new ProtocolException(303, "Specified file does not exist.");
				}
				ac = aj.S();
			}
			else
			{
				ac = 0;
			}
			
			return ac;
		}
		
		protected internal virtual void  PrepareFile(long ab)
		{
			// wipe local file to be able to resume connection later, and open output file
			try
			{
				if (ab == 0)
				{
					LocalFile ac = new LocalFile(FileName);
					if (ac.L())
					{
						ac.h();
					}
				}
				
				outputFile = new FileSink(FileName, "w");
				outputFile.S(ab);
				
				if (ab > 0)
				{
					outputFile.h(ab);
				}
			}
			catch (System.IO.IOException)
			{
				ProtocolException aj = new ProtocolException(304, "Cannot open/write file \"" + FileName + "\".");

				// Mode 0 throws and mode 1 hands the error to dj. Any other mode ignores it, and
				// if no sink was created, WriteToLocal later finds no target and writes nothing.
				switch (ErrorMode)
				{
					case 0 
						:
						throw aj;
					
					case 1 
						:
						dj(aj);
						break;
				}
			}
		}
		
		/// <summary>
		/// LocalStream takes precedence over the output file. The trailing bytes aj are written
		/// only when non-empty and must not be null. A write failure closes both targets before
		/// throwing 304.
		/// </summary>
		protected internal void  WriteToLocal(byte[] ab, int ac, int ah, byte[] aj)
		{
			// move to the target stream
			//
			if (LocalStream != null)
			{
				try
				{
					LocalStream.WI(ab, ac, ah);
					
					if (aj.Length > 0)
					{
						LocalStream.PX(aj);
					}
				}
				catch (System.IO.IOException)
				{
					CloseStreams();
					throw new ProtocolException(304, "Cannot write to local stream.");
				}
			}
			else if (outputFile != null)
			{
				try
				{
					outputFile.g(ab, ac, ah);
					
					if (aj.Length > 0)
					{
						outputFile.U(aj);
					}
				}
				catch (System.IO.IOException)
				{
					CloseStreams();
					throw new ProtocolException(304, "Cannot write file \"" + FileName + "\".");
				}
			}
		}
		
		protected internal void  CloseStreams()
		{
			// close local stream
			if (LocalStream != null && st())
			{
				try
				{
					LocalStream.Fl();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					LocalStream = null;
				}
			}
			
			// close file (if it is open)
			if (outputFile != null)
			{
				try
				{
					outputFile.o();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					outputFile = null;
				}
			}
		}
		
		internal bool TryProcess()
		{
			bool ab = ExtractPending(true);
			return ab;
		}
		
		/// <summary>
		/// If the buffer holds "250 OK\r\nX" with a two-byte CR LF sequence and Z reports 6,
		/// PendingText becomes "250 OK" and 8 bytes are removed, leaving "X". With ab false, the
		/// method only reports whether a match exists, and an empty sequence never matches.
		/// </summary>
		internal bool ExtractPending(bool ab)
		{
			int ac = - 1;
			int ah = 0;
			
			byte[] aj = this.Cr();
			if (aj.Length > 0)
			{
				// find line dequeue amount
				ac = ReceiveBuffer.Z(aj);
				ah = aj.Length;
			}
			
			// if found, dequeue line
			if (ac != - 1 && ab)
			{
				byte[] @as = ReceiveBuffer.r();
				
				this.PendingText = DecodeText(@as, 0, ac);
				
				ReceiveBuffer.m(0, ac + ah);
			}
			
			return (ac != - 1);
		}
		
		internal virtual void  ReadResponse()
		{
			((ConnectionBase) this).K();
			this.PendingText = null;
			
			// A complete response already buffered is returned without touching the socket.
			if (ReceiveBuffer.o() > 0 && TryProcess())
			{
				return ;
			}
			
			FW(true);
			this.dG(0);
			
			// wait for an exact line
			while (this.PendingText == null)
			{
				// Once CN() turns false, the stored error in O is rethrown, or a generic 32000
				// error if none is stored.
				if (!CN())
				{
					throw ((ConnectionBase) this).O == null ? new ProtocolException(32000, "Connection closed.") : ((ConnectionBase) this).O;
				}
				
				iJ();
			}
		}
		
		/// <summary>
		/// Unlike ReadResponse, this runs under the B lock, calls iJ once, and can return with
		/// PendingText still null.
		/// </summary>
		internal virtual void  ResetAndRead()
		{
			bool ab = false;
			System.Object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = ((ConnectionBase) this).B, ref ab);
				((ConnectionBase) this).K();
				this.PendingText = null;
				
				if (ReceiveBuffer.o() > 0 && TryProcess())
				{
					return ;
				}
				
				FW(true);
				
				iJ();
				
				FW(false);
			}
			finally
			{
				if (ab)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}
		
		protected internal virtual System.String DecodeText(byte[] ab, int ac, int ah)
		{
			System.String aj = ByteUtil.@or(ab, ac, ah);
			return aj;
		}
		
		public override void  OnDataReceived(byte[] ab, bool ac)
		{
			// With nothing buffered and ac true, the whole block is decoded directly as the
			// response.
			if (ReceiveBuffer.o() == 0 && ac)
			{
				this.PendingText = DecodeText(ab, 0, ab.Length);
			}
			else
			{
				ReceiveBuffer.w(ab);
				
				// if needed, append remainder
				if (ac)
				{
					// Appending the delimiter lets TryProcess find an end for this final piece.
					ReceiveBuffer.p(ByteUtil.uQ(this.Cr()));
				}
				
				if (!TryProcess())
				{
					return ;
				}
			}
			
			// Reached only when a response was produced; an incomplete buffer returns above
			// without calling FW.
			FW(false);
		}
		
		public override void  OnBytesSent(int ab, byte[] ac)
		{
			// only if not aborted
			if (((ConnectionBase) this).O == null)
			{
				// count size
				BytesReceived += ab;
				
				OnData(0, BytesReceived, ac);
			}
		}
		
		public override void  OnMessage(int ab, System.String ac)
		{
		}
		
		/// <summary>
		/// These empty hooks are meant for subclasses to override.
		/// </summary>
		public virtual void  OnReply(int ab, System.String ac)
		{
		}
		
		public virtual void  OnProgress(int ab)
		{
		}
		
		public virtual void  OnChunk(int ab, long ac, byte[] ah, int aj, int @as)
		{
			// copy relevant data
			OnData(ab, ac, ByteUtil.o(ah, aj, @as));
		}
		
		public virtual void  OnData(int ab, long ac, byte[] ah)
		{
		}
		
		public virtual void  OnComplete(int ab)
		{
		}
		/// <summary>
		/// Space and dash byte forms shared by all instances, built once through ByteUtil.uC.
		/// </summary>
		static protected internal byte[] SpaceBytes = ByteUtil.uC(" ");
		static protected internal byte[] DashBytes = ByteUtil.uC("-");
	}
}
