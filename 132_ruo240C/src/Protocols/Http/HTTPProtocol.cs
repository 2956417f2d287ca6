/*
 * Sends request bytes and collects responses on top of HTTPBase. Outgoing bytes go either to a
 * supplied DataStream or to the base connection. Incoming response bytes collect in buffer until
 * the GetInput bytes appear there, and ProcessResult then turns the bytes before them into result.
 * MustReadResult and ReadResultEnd call ReceiveRequest until ReceiveResponse or ReadResult has set
 * result. Request bodies come from inputstream or inputfile. Response bodies go to outputstream or
 * to a file opened by CreateOutputFile and released by CloseAll.
 */
using System;
using System.IO;

namespace Protocols.Http
{
	internal class HTTPProtocol : HTTPBase
	{
		protected internal int timeoutvalue;

		internal HTTPProtocol(object parent, object connhandler)
			: this( parent, null, connhandler )
		{
		}

		/// <summary>
		/// Accumulates response bytes across ReceiveResponse calls until ReadResult finds the end
		/// marker; CancelTask resets it.
		/// </summary>
		protected internal Buffer buffer = new Buffer();

		/// <summary>
		/// Null while a response is pending; MustReadResult loops until this becomes non-null.
		/// </summary>
		protected internal string result = null;

		protected internal DataStream inputstream = null;
		/// <summary>
		/// Setting a non-empty file name through SetInputFile clears inputstream, but
		/// SetInputStream does not clear this name.
		/// </summary>
		protected internal string inputfile = "";

		protected internal string outputfile = "";
		/// <summary>
		/// Chooses how CreateOutputFile reports an open failure: 0 throws, 1 records it with
		/// SetError, any other value drops it.
		/// </summary>
		protected internal int outputopttype = 0;
		protected internal DataStream outputstream = null;

		private FileHandle outputhandle = null;

		/// <summary>
		/// Running total of bytes reported by OutputResponseSize, so it grows monotonically within
		/// a connection.
		/// </summary>
		internal long responseseqnumber = 0;

		/// <summary>
		/// Always holds two ResponsePart instances.
		/// </summary>
		protected internal ResponsePart[] responseparts = new ResponsePart[] { new ResponsePart(), new ResponsePart() };

		internal int outputincomingcallid = 0;

		internal HTTPProtocol(object parent, System.Net.Sockets.Socket sock, object connhandler)
			: base( parent, sock, connhandler )
		{
			// Every instance starts with a 60 timeout and input association turned on, including
			// those built through the socket-less constructor.
			SetTimeout( 60 );
			SetInputAssociated( true );
		}

		internal override void ProcessInputAssociated()
		{
			// A non-zero value read from the input is used as is; only 0 falls through to the
			// call-id comparison.
			inputassociation = ProcessInt32();

			if ( inputassociation == 0 )
				inputassociation = ( ProcessCallId() == outputincomingcallid ) ? 2 : 1;
		}

		public virtual void SetTimeOutValue(int timeout)
		{
			timeoutvalue = timeout;
		}

		public virtual string GetOutputFile()
		{
			string ret = outputfile;
			return ret;
		}

		public virtual void SetOutputFile(string outputfile)
		{
			// Trimmed, and a non-empty name takes precedence by clearing any output stream set
			// earlier.
			this.outputfile = CUtils.StrTrimW( outputfile );

			if ( this.outputfile.Length > 0 )
				outputstream = null;
		}

		public DataStream GetOutputStream()
		{
			DataStream ret = outputstream;
			return ret;
		}

		public void SetOutputStream(DataStream outputstream)
		{
			this.outputstream = outputstream;
		}

		public void SetInputFile(string inputfile)
		{
			this.inputfile = CUtils.StrTrimW( inputfile );

			if ( this.inputfile.Length > 0 )
				inputstream = null;
		}

		public virtual void SetInputStream(DataStream inputstream)
		{
			this.inputstream = inputstream;
		}

		internal override void BeginProcess()
		{
			base.BeginProcess();
			// Set after the base setup so the base cannot overwrite it.
			lastwritebase = 1;
		}

		internal void OutputMessage(string msg, int flags)
		{
			OutputMessage( TextEncoder.GetBytes( msg ), flags );
		}

		internal void OutputXMLMessage(string xmlmsg)
		{
			OutputXMLMessage( xmlmsg, null );
		}

		internal void OutputXMLMessage(string xmlmsg, DataStream outputstream)
		{
			// Flag 1 marks XML output, and the 5-argument overload skips OutputResponseSize for
			// that flag.
			OutputMessage( TextEncoder.GetBytes( xmlmsg ), 1, outputstream );
		}

		internal void OutputXMLMessage(byte[] xmlmsg)
		{
			OutputMessage( xmlmsg, 1 );
		}

		internal override void OutputMessage(byte[] msg, int flags)
		{
			// Passes a null stream, so this override always hands the bytes to the base
			// connection.
			OutputMessage( msg, 0, msg.Length, flags, null );
		}

		internal void OutputMessage(byte[] msg, int flags, DataStream outputstream)
		{
			OutputMessage( msg, 0, msg.Length, flags, outputstream );
		}

		internal void OutputMessage(byte[] msg, int offset, int length, int flags, DataStream outputstream)
		{
			// The parameter shadows the outputstream field; only an explicitly passed stream is
			// written here.
			if ( outputstream != null )
			{
				try
				{
					outputstream.Write( msg, offset, length );

					if ( flags != 1 )
						OutputResponseSize( length, msg );
				}
				catch ( IOException e )
				{
					// IO failures are rethrown as error 304 carrying the original message.
					throw new EvdeFenException( 304, e.Message );
				}
			}
			else
				base.OutputMessage( msg, offset, length, flags );
		}

		internal virtual void CancelTask()
		{
			bool TaskLock = false;

			try
			{
				System.Threading.Monitor.Enter( Task, ref TaskLock );

				// Nothing is reset while the connection is still up; only a disconnected task
				// clears its buffer and status.
				if ( IsConnected() )
					return;

				SetStatus( false );
				buffer.Reset();

				SetStatus( true, true );
			}

			finally 
			{
				if ( TaskLock )
				{
					System.Threading.Monitor.Exit( Task );
				}
			}
		}

		protected internal static string GetStatusCode(string statusline)
		{
			string ret;

			if ( statusline == null || statusline.Length == 0 )
			{
				ret = "";
				return ret;
			}

			// Appends a terminator so IndexOf always finds a match. For "HTTP/1.1 200 OK" the
			// marker sits at 15, and StrMid is called with 0 and 17, which covers the line plus
			// its CRLF.
			string temp = statusline.EndsWith( "\r" ) ? statusline + "\n\r\n" : statusline + "\r\n\r\n";

			int nextoffset = temp.IndexOf( "\r\n\r\n" );

			ret = CUtils.StrMid( temp, 0, nextoffset + 2 );

			return ret;
		}

		protected internal bool HasOutputTarget()
		{
			bool ret = ( outputstream != null || outputfile.Length != 0 );
			return ret;
		}

		protected internal long GetInputFileSize()
		{
			long ret;

			if ( inputstream != null )
			{
				try
				{
					try
					{
						Stream basestream = inputstream.BaseStream;

						// An empty MemoryStream at position 0 says nothing about its size, so the
						// data size reported by the DataStream is used in that case.
						if ( basestream.Length == 0L && basestream.Position == 0L && basestream is MemoryStream && inputstream.GetDataSize() > 0 )
							ret = inputstream.GetDataSize();
						else
							ret = basestream.Length - basestream.Position;

						return ret;
					}
					catch ( IOException )
					{
					}

					// Reached only when reading the base stream threw IOException; any other
					// failure, here or above, yields 0.
					ret = inputstream.GetDataSize();
				}
				catch ( Exception )
				{
					ret = 0;
				}

				return ret;
			}

			if ( inputfile != null && inputfile.Length > 0 )
			{
				FileIUtils tempfile = new FileIUtils( inputfile );

				if ( !tempfile.Exists() )
					throw new EvdeFenException( 303, "Specified file does not exist." );

				ret = tempfile.Length();
				return ret;
			}

			ret = 0;
			return ret;
		}

		protected internal virtual void CreateOutputFile(long contentlength)
		{
			FileIUtils tempfile;

			try
			{
				// With no content, any existing file is deleted first so that the new file starts
				// empty.
				if ( contentlength == 0L )
				{
					tempfile = new FileIUtils( outputfile );

					if ( tempfile.Exists() )
						tempfile.Delete();
				}

				outputhandle = new FileHandle( outputfile, "w" );

				outputhandle.SetLength( contentlength );

				// The file is presized and the handle placed at the start before any writes.
				if ( contentlength > 0L )
					outputhandle.Seek( 0L );
			}
			catch ( IOException )
			{
				EvdeFenException e = new EvdeFenException( 304, "Cannot open/write file \"" + outputfile + "\"." );

				switch ( outputopttype )
				{
					case 0:
						throw e;

					case 1:
						SetError( e );
						break;
				}

				return;
			}
		}

		/// <summary>
		/// Writes to outputstream if set, otherwise to the file handle, otherwise nothing. msgend
		/// is appended only when non-empty, and a write failure closes both targets before error
		/// 304 is thrown.
		/// </summary>
		protected internal void OutputMessage(byte[] msg, int offset, int length, byte[] msgend)
		{
			if ( outputstream != null )
			{
				try
				{
					outputstream.Write( msg, offset, length );

					if ( msgend.Length > 0 )
						outputstream.Write( msgend );
				}
				catch ( IOException )
				{
					CloseAll();

					throw new EvdeFenException( 304, "Cannot write to local stream." );
				}
			}
			else if ( outputhandle != null )
			{
				try
				{
					outputhandle.Write( msg, offset, length );

					if ( msgend.Length > 0 )
						outputhandle.Write( msgend );
				}
				catch ( IOException )
				{
					CloseAll();

					throw new EvdeFenException( 304, "Cannot write file \"" + outputfile + "\"." );
				}
			}
		}

		protected internal void CloseAll()
		{
			// A caller's stream is closed only when auto-close is on, but the reference is dropped
			// either way.
			if ( outputstream != null && IsAutoClose() )
			{
				try
				{
					try
					{
						outputstream.Close();
					}
					catch ( IOException )
					{ }
				}

				finally 
				{
					outputstream = null;
				}
			}

			if ( outputhandle != null )
			{
				try
				{
					try
					{
						outputhandle.Close();
					}
					catch ( IOException )
					{ }
				}

				finally 
				{
					outputhandle = null;
				}
			}
		}

		internal bool ReadResult()
		{
			bool ret = ReadResult( true );
			return ret;
		}

		internal bool ReadResult(bool checkresult)
		{
			int endoffset = -1;
			int responselength = 0;

			// The GetInput bytes act as the end-of-response marker; when they are empty, no end
			// can be found and the method returns false.
			byte[] probeinput = GetInput();

			if ( probeinput.Length > 0 )
			{
				endoffset = buffer.IndexOf( probeinput );
				responselength = probeinput.Length;
			}

			if ( endoffset != -1 && checkresult )
			{
				byte[] allinput = buffer.GetBytes();
				result = ProcessResult( allinput, 0, endoffset );
				// Moves the buffer bounds past the result and its marker. For example, a marker of
				// length 2 at offset 10 gives bounds 0 and 12.
				buffer.SetBounds( 0, endoffset + responselength );
			}

			// Reports whether the marker was found even when checkresult is false and nothing was
			// parsed.
			bool ret = ( endoffset != -1 );
			return ret;
		}

		internal virtual void MustReadResult()
		{
			base.ResetResult();
			result = null;

			// A complete response already in the buffer is used without touching the connection.
			if ( buffer.GetLength() > 0 && ReadResult() )
				return;

			SetStatus( true );

			SetReceiveTimeout( 0 );

			while ( result == null )
			{
				if ( !IsConnected() )
				{
					// A stored LastMessage error is rethrown in preference to the generic 32000
					// error.
					throw ( LastMessage == null ? new EvdeFenException( 32000, "Connection closed." ) : LastMessage );
				}

				ReceiveRequest();
			}
		}

		internal virtual void ReadResultEnd()
		{
			bool TaskLock = false;

			try
			{
				System.Threading.Monitor.Enter( Task, ref TaskLock );

				base.ResetResult();
				result = null;

				if ( buffer.GetLength() > 0 && ReadResult() )
					return;

				SetStatus( true );

				// Unlike MustReadResult, this does a single receive under the Task lock and then
				// clears the status.
				ReceiveRequest();
				SetStatus( false );
			}

			finally 
			{
				if ( TaskLock )
				{
					System.Threading.Monitor.Exit( Task );
				}
			}
		}

		protected internal virtual string ProcessResult(byte[] responsedata, int responseoffset, int responselength)
		{
			string ret = CUtils.StrMid( responsedata, responseoffset, responselength );
			return ret;
		}

		public override void ReceiveResponse(byte[] encresultdata, bool isfinal)
		{
			// An empty buffer plus a final chunk means the chunk is the whole response and is
			// parsed directly. Otherwise the bytes are queued, and on the final chunk a copy of
			// the marker bytes is incorporated.
			if ( buffer.GetLength() != 0 || !isfinal )
			{
				buffer.Append( encresultdata );

				if ( isfinal )
					buffer.Incorporate( CUtils.CopyBytes( GetInput() ) );

				if ( !ReadResult() )
					return;
			}
			else
				result = ProcessResult( encresultdata, 0, encresultdata.Length );

			SetStatus( false );
		}

		public override void OutputResponseSize(int bytestreamlen, byte[] additionaldata)
		{
			// Sizes are tallied only while no error message is pending. For example, writes of 100
			// and then 50 bytes report 100 and then 150.
			if ( LastMessage == null )
			{
				responseseqnumber += (long)(bytestreamlen);

				HandleOutputResponse( 0, responseseqnumber, additionaldata );
			}
		}

		public override void ReceiveHeader(int flags, string header)
		{
		}

		public virtual void ReceiveStatusLine(int statuscode, string reason)
		{
		}

		public virtual void ReceiveStatus(int status)
		{
		}

		public virtual void HandleOutputResponse(int respstatus, long seqnumber, byte[] reqbytes, int offset, int length)
		{
			// Slices the bytes and forwards them to the 3-argument overload, which has an empty
			// body here.
			HandleOutputResponse( respstatus, seqnumber, CUtils.SubArray( reqbytes, offset, length ) );
		}

		public virtual void HandleOutputResponse(int respstatus, long seqnumber, byte[] reqbytes)
		{
		}

		public virtual void HandleCompletion(int status)
		{
		}

		protected internal static byte[] spacebytes = CUtils.ToAsciiBytes( " " );
		protected internal static byte[] dashbytes = CUtils.ToAsciiBytes( "-" );
	}
}
