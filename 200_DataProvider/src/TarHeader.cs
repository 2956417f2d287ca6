/*
 * Holds the settings and progress values of one tar entry (names, sizes, status, stage, comment
 * and raw header fields) behind plain getters and setters. Only a few members add behavior:
 * SetMode checks three permission digits and builds an eight-byte mode field, SetStage keeps the
 * finished flag in step with the stage, GetSize can fall back to the archive file, and
 * GetInputStream prefers in-memory data over the stream.
 */
namespace DataProvider
{
	internal class TarHeader : BaseComponent
	{
		private bool finished = false;
		private bool verbose = false;
		private int status = 0;
		/// <summary>
		/// Default -1 is what IsEnabled returns until SetResultCode is called.
		/// </summary>
		private int resultCode = -1;
		private int stage = 0;
		private string workingName = "";
		private string sourceName = "";
		private string archiveName = "";
		private string outputName = "";
		private string comment = "";
		private string label = "";
		private long length = 0L;
		/// <summary>
		/// -1 marks an unknown size and makes GetSize look at the archive file instead of fileSize.
		/// </summary>
		private long uncompressedSize = -1L;
		private long bytesProcessed = 0L;
		private long fileSize = -1L;
		private byte[] modeBytes = null;
		private byte[] headerBytes = null;
		private StreamWrapper stream = null;
		private byte[] inputData = EnvironmentInfo.v;
		private StreamWrapper inputStream = null;
		private bool truncated = false;
		private bool writable = true;
		private byte[] sizeBytes = EnvironmentInfo.v;
		private StreamWrapper dataStream = null;
		/// <summary>
		/// Every instance starts with permission digits 644, so modeBytes is filled at
		/// construction.
		/// </summary>
		public TarHeader()
		{
			SetMode("644");
		}
		public bool IsWritable()
		{
			bool a = writable;
			return a;
		}
		public bool IsFinished()
		{
			bool a = finished;
			return a;
		}
		public int GetStatus()
		{
			int a = status;
			return a;
		}
		public string GetWorkingName()
		{
			string a = workingName;
			return a;
		}
		public long GetLength()
		{
			long a = length;
			return a;
		}
		public string GetSourceName()
		{
			string a = sourceName;
			return a;
		}
		public long GetUncompressedSize()
		{
			long a = uncompressedSize;
			return a;
		}
		public int IsEnabled()
		{
			int a = resultCode;
			return a;
		}
		public long GetBytesProcessed()
		{
			long a = bytesProcessed;
			return a;
		}
		public string GetArchiveName()
		{
			string a = archiveName;
			return a;
		}
		/// <summary>
		/// With uncompressedSize still -1 the result is FileHandle(archiveName).s(), or -1 when H()
		/// is false; any other uncompressedSize returns fileSize, not uncompressedSize itself.
		/// </summary>
		public long GetSize()
		{
			long a;
			bool w = uncompressedSize == -1L;
			if (!w)
			{
				a = fileSize;
			}
			else
			{
				w = !new FileHandle(archiveName).H();
				if (!w)
				{
					a = new FileHandle(archiveName).s();
				}
				else
				{
					a = -1L;
				}
			}
			return a;
		}
		public int GetText()
		{
			int a = stage;
			return a;
		}
		public string GetOutputName()
		{
			string a = outputName;
			return a;
		}
		public StreamWrapper GetStream()
		{
			StreamWrapper a = stream;
			return a;
		}
		public string GetComment()
		{
			string a = comment;
			return a;
		}
		public bool IsVerbose()
		{
			bool a = verbose;
			return a;
		}
		public byte[] GetModeBytes()
		{
			byte[] a = modeBytes;
			return a;
		}
		public byte[] GetHeaderBytes()
		{
			byte[] a = headerBytes;
			return a;
		}
		public string GetLabel()
		{
			string a = label;
			return a;
		}
		public void SetTruncated(bool a)
		{
			truncated = a;
		}
		public void SetFinished(bool a)
		{
			finished = a;
		}
		public void SetStatus(int a)
		{
			status = a;
		}
		public void SetWorkingName(string a)
		{
			workingName = a;
		}
		public void SetLength(long a)
		{
			length = a;
		}
		public void SetSourceName(string a)
		{
			sourceName = a;
		}
		public void SetUncompressedSize(long a)
		{
			uncompressedSize = a;
		}
		public void SetResultCode(int a)
		{
			resultCode = a;
		}
		public void SetBytesProcessed(long a)
		{
			bytesProcessed = a;
		}
		public void SetArchiveName(string a)
		{
			archiveName = a;
		}
		public void SetFileSize(long a)
		{
			fileSize = a;
		}
		/// <summary>
		/// Stage 1 clears finished, and stages 2 and 3 set it; any other value changes only stage.
		/// </summary>
		public void SetStage(int a)
		{
			stage = a;
			bool w = !(a == 1);
			if (!w)
			{
				finished = false;
			}
			w = !(a == 2);
			if (!w)
			{
				finished = true;
			}
			w = !(a == 3);
			if (!w)
			{
				finished = true;
			}
		}
		public void SetOutputName(string a)
		{
			outputName = a;
		}
		public void SetComment(string a)
		{
			comment = ((a == null) ? "" : a);
		}
		public void SetVerbose(bool a)
		{
			verbose = a;
		}
		public void SetModeBytes(byte[] a)
		{
			modeBytes = a;
		}
		/// <summary>
		/// StringHelper.rZ must yield exactly three bytes, each from 48 to 55 ('0' to '7'), or
		/// ArchiveException 129 is thrown; "755" passes, while "7558" and "789" fail.
		/// </summary>
		public void SetMode(string a)
		{
			byte[] w = StringHelper.rZ(a);
			bool ab = w.Length == 3;
			if (!ab)
			{
				throw new ArchiveException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
			}
			for (int aa = 0; aa < 3; aa++)
			{
				ab = w[aa] >= 48 && w[aa] <= 55;
				if (!ab)
				{
					throw new ArchiveException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
				}
			}
			modeBytes = TarHeader.BuildModeField(w);
		}
		public void SetHeaderBytes(byte[] a)
		{
			headerBytes = a;
		}
		public void SetLabel(string a)
		{
			label = a;
		}
		/// <summary>
		/// A null argument is ignored and the previous size bytes stay.
		/// </summary>
		public void SetSizeBytes(byte[] a)
		{
			bool w = a != null;
			if (!w)
			{
				return;
			}
			sizeBytes = a;
		}
		public string FormatSize()
		{
			string a = StringHelper.rG(StringHelper.q(8, sizeBytes));
			return a;
		}
		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares its byte arrays and streams with the
		/// original.
		/// </summary>
		public override object Clone()
		{
			object a = MemberwiseClone();
			return a;
		}
		/// <summary>
		/// Non-empty inputData is wrapped in a BufferStream once, and that same wrapper is returned
		/// on later calls; null or empty data falls back to GetStream.
		/// </summary>
		internal StreamWrapper GetInputStream()
		{
			StreamWrapper a;
			bool w = inputData == null || !(inputData.Length > 0);
			if (!w)
			{
				w = inputStream == null;
				if (w)
				{
					inputStream = new BufferStream(inputData);
				}
				a = inputStream;
			}
			else
			{
				a = GetStream();
			}
			return a;
		}
		public StreamWrapper GetDataStream()
		{
			StreamWrapper a = dataStream;
			return a;
		}
		public static byte[] BuildModeField(byte[] a)
		{
			byte[] w = new byte[8];
			FillModeField(a, w);
			byte[] aa = w;
			return aa;
		}
		/// <summary>
		/// w needs at least eight elements and a at least three: four fixed digit bytes, then the
		/// three permission digits, then a zero terminator.
		/// </summary>
		public static void FillModeField(byte[] a, byte[] w)
		{
			w[0] = 48;
			w[1] = 49;
			w[2] = 48;
			w[3] = 48;
			w[4] = a[0];
			w[5] = a[1];
			w[6] = a[2];
			w[7] = 0;
		}
	}
}
