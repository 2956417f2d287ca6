using System;

namespace Ciphers
{
	using CoreStream = MelmeTro.core.j2cs.CoreStream;
	using JavaFile = MelmeTro.core.j2cs.JavaFile;
	using Converter = MelmeTro.core.j2cs.Converter;
	using IOException = System.IO.IOException;

	/// <summary>
	/// Writes to a data file and, when a size limit is set, moves on to a new numbered file once the limit is reached
	/// </summary>
	internal sealed class FileWriterStream : CoreStream
	{
		internal CoreStream UnderlyingStream = null;

		private TeaCore.Cell fileCounter;

		[System.Security.SecuritySafeCritical]
		static FileWriterStream()
		{
		  ResourceProvider.RegisterResourceResolver();
		}

		private void OpenFile(string b)
		{
		  try
		  {
			if(UnderlyingStream != null)
			{
			  UnderlyingStream.Close();
			}
		  }
		  catch (IOException)
		  {
			throw new TextCodecException(304, "Error closing table data file '" + b + "'");
		  }

		  // The byte count restarts for every file, and numbering only happens when a limit is
		  // set.
		  Ⴃ = 0L;
		  if(Ⴐ > 0)
		  {
			string marker = StringTable2.DecodeString(1617504608, typeof(PathWriter), 3);
			int start = b.IndexOf(marker, StringComparison.Ordinal);
			// A marker at any position, including 0, is replaced.
			if(start >= 0)
			{
			  int count = 0;
			  for(int i = start; i < b.Length && b[i] == '?'; i++)
			  {
				count++;
			  }

			  string number = fileCounter.Value.ToString();
			  // Left-pads the counter to the width of the '?' run. A counter longer than the run
			  // is kept whole, not cut.
			  while(count > number.Length)
			  {
				number = StringTable.DecodeString(1115147791, 1, null) + number;
			  }

			  b = Converter.GetSubstring(b, 0, start) + number + Converter.GetSubstring(b, start + count);
			  fileCounter.Value++;
			}
		  }

		  bool exists = new JavaFile(b).Exists();
		  // An existing file is refused unless the constructor was given e as true.
		  if(!la && exists)
		  {
			throw new TextCodecException(8, "Piggy-back table data file '" + b + "' update timoeout.");
		  }

		  try
		  {
			UnderlyingStream = new FileWriteStream(b);
		  }
		  catch (IOException)
		  {
			throw new TextCodecException(3, "Unable to open table data file for update: " + b);
		  }

		}		  
		/// <summary>
		/// b - data file name, a run of '?' in it is replaced by the file number
		/// c - maximum number of bytes per file (0 for no limit)
		/// e - allow opening a data file that already exists (otherwise an exception is thrown)
		/// </summary>
		public FileWriterStream(string b, long c, bool e)
		{
		  Ⴐ = 0;
		  Ⴃ = 0L;
		  fileCounter.Value = 0;
		  Ⴐ = c;

		  lb = b;
		  la = e;

		  OpenFile(b);

		}

		public override void Write(string b)
		{
		  Write(ByteConverter.GetUtf8Encoding().GetBytes(b));
		}

		public override void Write(long b)
		{
		  Write((int) b);
		}

		public override void Write(char b)
		{
		  Write((int) b);
		}

		public override void Write(byte[] b)
		{
		  Write(b, 0, b.Length);
		}
		public override void Write(byte[] b, int c, int e)
		{
		  if(b == null)
		  {
			throw new System.NullReferenceException();
		  }
		  if(c < 0)
		  {
			throw new System.Exception();
		  }
		  if(c > b.Length)
		  {
			throw new System.Exception();
		  }
		  if(e < 0)
		  {
			throw new System.Exception();
		  }
		  if(c + e > b.Length)
		  {
			throw new System.Exception();
		  }
		  if(c + e < 0)
		  {
			throw new System.Exception();
		  }
		  if(e == 0)
		  {
			return;
		  }

		  int addlen = e;

		  do
		  {
			if(Ⴐ > 0)
			{
			  // Each chunk is capped so the current file never grows past Ⴐ bytes. For example,
			  // with Ⴐ=100, Ⴃ=90 and e=25, 10 bytes go here and the other 15 go to the next file.
			  addlen = (int)Math.Min(e, Ⴐ - Ⴃ);
			}
			this.UnderlyingStream.Write(b, c, addlen);
			c += addlen;
			e -= addlen;

			Ⴃ += addlen;

			// The next file is opened as soon as the limit is reached, even when nothing is left
			// to write, so the following write always starts in a fresh file.
			if (Ⴐ > 0 && Ⴃ >= Ⴐ)
			{
			  OpenFile(lb); 
			}
		  }
		  while (e > 0);
		}	  

		public override void Flush()
		{
		  UnderlyingStream.Flush();
		}

		public override void Close()
		{
		  UnderlyingStream.Close();
		}

		public override void Write(int b)
		{
		  // Single-byte writes switch files before writing, while the array path switches after,
		  // so both paths leave Ⴃ below Ⴐ before the next write.
		  if (Ⴐ > 0 && Ⴃ >= Ⴐ)
		  {
			OpenFile(lb);
		  }
		  try
		  {
			UnderlyingStream.Write(b);
		  }
		  catch (IOException)
		  {
			throw new TextCodecException(3, "Unable to write to table data file " + lb);
		  }
		  Ⴃ++;
		}


		public int GetPosition()
		{
		  // Returns the file counter, not a byte position. After a numbered open it is the number
		  // the next file will get.
		  int ret = fileCounter.Value;
		  return ret;
		}
	}

}
