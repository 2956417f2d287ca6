/*
 * Tracks one file transfer: byte counters, a path and display name, up to two ByteStreams sharing
 * one ownership flag, and whether a transfer is in progress. OpenLocalFile checks a local download
 * target against overwrite and startByte and opens its output stream, while the static
 * PrepareUpload checks and opens an upload source; both report failures as EdiException with a
 * code. SetPrimaryStream and BeginStream install caller-supplied streams, and Reset releases
 * whatever is held and returns to idle.
 */
namespace ConnectionProperties
{
	using System.IO;

	internal sealed class TransferState
	{
		private byte[] data = null;
		private long startByte = 0L;
		private long bytesDone = 0L;
		private long totalSize = 0L;
		private long pendingBytes = 0L;
		private long receivedBytes = 0L;
		private long resumeOffset = 0L;
		private long bytesLimit = 0L;
		private long sentBytes = 0L;
		private string path = "";
		private string displayName = "";
		private bool idle = true;
		private ByteStream primaryStream = null;
		private MessageOriginator listener = null;
		private ByteStream secondaryStream = null;
		/// <summary>
		/// One flag covers both streams, so the last of OpenLocalFile, SetPrimaryStream or
		/// BeginStream decides: SetPrimaryStream(s, true) then BeginStream(n, t, false) means Reset
		/// calls ZL on neither.
		/// </summary>
		private bool ownsStreams = true;
		public IntRingBuffer AckQueue = new IntRingBuffer();

		public long ExtraBytes = 0L;

		internal TransferState(string path, byte[] data)
		{
			this.path = path;
			this.data = data;
		}

		public void SetData(byte[] value)
		{
			data = value;
		}
		public byte[] GetData()
		{
			byte[] result = data;
			return result;
		}
		public long GetStartByte()
		{
			long result = this.startByte;
			return result;
		}
		public void SetStartByte(long value)
		{
			startByte = value;
		}
		public long GetBytesDone()
		{
			long result = bytesDone;
			return result;
		}
		public void SetBytesDone(long value)
		{
			bytesDone = value;
		}
		public long GetTotalSize()
		{
			long result = totalSize;
			return result;
		}
		public void SetTotalSize(long value)
		{
			totalSize = value;
		}
		public void AddPendingBytes(long value)
		{
			this.pendingBytes += value;
		}
		public long GetBytesLimit()
		{
			long result = bytesLimit;
			return result;
		}
		public void SetBytesLimit(long value)
		{
			bytesLimit = value;
		}
		public long GetReceivedBytes()
		{
			long result = receivedBytes;
			return result;
		}
		public void AddReceivedBytes(long value)
		{
			receivedBytes += value;
		}
		public long GetSentBytes()
		{
			long result = sentBytes;
			return result;
		}
		public void SetSentBytes(long value)
		{
			sentBytes = value;
		}
		public long GetResumeOffset()
		{
			long result = resumeOffset;
			return result;
		}
		public void SetResumeOffset(long value)
		{
			resumeOffset = value;
		}
		public long GetPendingBytes()
		{
			long result = this.pendingBytes;
			return result;
		}
		public ByteStream GetPrimaryStream()
		{
			ByteStream result = this.primaryStream;
			return result;
		}
		public ByteStream GetSecondaryStream()
		{
			ByteStream result = this.secondaryStream;
			return result;
		}
		public bool IsIdle()
		{
			bool result = idle;
			return result;
		}
		public MessageOriginator GetListener()
		{
			MessageOriginator result = this.listener;
			return result;
		}
		public void SetListener(MessageOriginator value)
		{
			listener = value;
		}

		public void SetPath(string value)
		{
			path = value;
		}

		public string GetPath()
		{
			string result = this.path;
			return result;
		}

		public void SetDisplayName(string value)
		{
			this.displayName = value;
		}
		public string GetDisplayName()
		{
			string result = this.displayName;
			return result;
		}

		public void Reset()
		{
			// Each IOException from a stream call is swallowed so it cannot stop Reset from
			// clearing both references and setting idle; other exception types still propagate. ZK
			// runs on the primary stream whatever the ownership, ZL only when ownsStreams is true.
			if (primaryStream != null)
			{
				try
				{
					primaryStream.ZK();
				}
				catch (IOException)
				{
				}
				if (ownsStreams)
				{
					try
					{
						primaryStream.ZL();
					}
					catch (IOException)
					{
					}
				}
				primaryStream = null;
			}
			if (secondaryStream != null)
			{
				if (ownsStreams)
				{
					try
					{
						secondaryStream.ZL();
					}
					catch (IOException)
					{
					}
				}
				secondaryStream = null;
			}
			idle = true;
		}

		/// <summary>
		/// Cases: overwrite false, file exists and startByte 0 throws 1108; startByte positive with
		/// the file missing throws 1107; an IOException while opening becomes 306.
		/// </summary>
		public void OpenLocalFile(string localFile, bool overwrite)
		{
			// An empty localFile opens no stream but still sets displayName to empty and marks the
			// state busy.
			if (localFile.Length > 0)
			{
				FileLocator file = new FileLocator(localFile);
				if (!overwrite && file.o() && this.startByte == 0L)
				{
					string x = "Cannot download file: LocalFile exists and Overwrite is set to false.";
					throw new EdiException(1108, x);
				}
				if (this.startByte > 0L && !file.o())
				{
					string x = "Cannot download file: LocalFile does not exist and StartByte > 0";
					throw new EdiException(1107, x);
				}
				try
				{
					// The second argument is true when overwrite is false or startByte is
					// positive: overwrite true with startByte 0 gives false, with startByte 100
					// gives true.
					primaryStream = new FileOutputStream(localFile, !overwrite || this.startByte > 0L);
				}
				catch (IOException ex)
				{
					string x = "Cannot create file: " + EdiException.G(ex);
					throw new EdiException(306, x);
				}
			}
			displayName = localFile;
			ownsStreams = true;
			idle = false;
		}
		/// <summary>
		/// Touches no instance state: the caller receives the opened stream, and fileSize[0]
		/// receives file.N(), so fileSize needs at least one element. An offset above zero goes to
		/// cZ, and failures there or on opening become 303.
		/// </summary>
		public static ByteStream PrepareUpload(string localFile, long[] fileSize, long offset)
		{
			ByteStream stream = null;
			if (localFile.Length == 0)
			{
				string x = "You must set LocalFile or UploadStream before attempting to upload.";
				throw new EdiException(1107, x);
			}
			FileLocator file = new FileLocator(localFile);
			if (!file.o())
			{
				string x = "Cannot upload file: LocalFile does not exist.";
				throw new EdiException(1107, x);
			}
			fileSize[0] = file.N();
			try
			{
				stream = new FileInputSource(localFile);
			}
			catch (IOException ex)
			{
				string x = "Cannot open LocalFile: " + EdiException.G(ex);
				throw new EdiException(303, x);
			}
			if (offset > 0L)
			{
				try
				{
					stream.cZ(offset);
				}
				catch (IOException ex)
				{
					string x = "Cannot seek into LocalFile: " + EdiException.G(ex);
					throw new EdiException(303, x);
				}
			}
			return stream;
		}
		public void SetPrimaryStream(ByteStream stream, bool owns)
		{
			idle = false;
			primaryStream = stream;
			ownsStreams = owns;
		}
		public void BeginStream(string name, ByteStream stream, bool owns)
		{
			displayName = name;
			idle = false;
			secondaryStream = stream;
			ownsStreams = owns;
			// Only bytesDone is reset; the other counters carry over from before.
			bytesDone = 0L;
		}
	}
}
