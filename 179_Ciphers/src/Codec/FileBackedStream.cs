/*
 * Reads bytes from a file, and when the name holds a run of '?' characters, reads a numbered
 * series of files one after another. Open fills the run with a padded open counter and replaces
 * the inner FileReaderStream. Read and Available call Open again whenever the current file is
 * drained. Only the first open can fail with DecodeException; a later missing file ends the
 * series.
 */
using System;
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed class FileBackedStream : MelmeTro.core.j2cs.CoreStream
	{
		private string fileName;
		private bool rolling;
		/// <summary>
		/// Stays 0 when the name has no '?' run, so any failure to open then counts as a first open
		/// and throws.
		/// </summary>
		private int openCount;
		private FileReaderStream inner;

		static FileBackedStream()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public FileBackedStream(string fileName)
		{
			rolling = false;
			openCount = 0;
			this.fileName = fileName;
			this.Open(fileName);
		}

		private void Open(string path)
		{
			try
			{
				if (inner != null)
				{
					inner.Close();
				}
			}
			catch (System.IO.IOException)
			{
				throw new DecodeException(304, string.Concat(ErrorFormatter.GetMessage(2, 1143085434, null, 0), path, BlockTransformer.DecodeString(208580162, null, 20, 0)));
			}

			int start = path.IndexOf(AssemblyLoader.DecodeString(127056492, 8, null));
			if (start > 0)
			{
				rolling = true;
				int width = 0;
				// Width is the length of the consecutive '?' run starting at the match.
				for (int i = start; i < path.Length && path[i] == '?'; i++)
				{
					width++;
				}
				string number = string.Concat(StringResolver.Decode(1, typeof(FileReaderStream), 2007796681, path), openCount);
				// Left-pads the counter text until it is at least as long as the run; longer text
				// is kept whole.
				while (width > number.Length)
				{
					number = string.Concat(MelmeTro.core.ConfigSetting.GetMessage(3, 233230681, typeof(ZalroRex.ProjectInstaller)), number);
				}
				path = string.Concat(path.Substring(0, start), number, path.Substring(start + width));
				// Incremented before the existence check, so the first numbered open sees 1 and
				// later ones see 2 or more.
				openCount++;
			}

			bool exists = new MelmeTro.core.j2cs.JavaFile(path).ႠႠ();
			if (openCount <= 1 && !exists)
			{
				throw new DecodeException(4, string.Concat(AssemblyLoader.DecodeSecondary('Æ', 695925581, 5, 7), path, NodeWriter.DecryptString(typeof(Marker), 2, 2032559510, '\u0014')));
			}

			try
			{
				inner = new FileReaderStream(path);
			}
			catch (System.IO.IOException)
			{
				// After the first file, a failed open ends the series: rolling stops, the counter
				// is rolled back and Read returns -1.
				if (openCount <= 1)
				{
					throw new DecodeException(4, MelmeTro.core.ConfigSetting.GetMessage(4, 233230773, typeof(CountHelper)) + path + AssemblyLoader.DecodeString(127056490, 2, null));
				}
				inner = null;
				rolling = false;
				openCount--;
			}
		}

		public override int Read()
		{
			if (rolling && Available() == 0)
			{
				this.Open(fileName);
			}
			return inner != null ? inner.Read() : -1;
		}

		public override int Read( byte[] deviceDataText)
		{
			return Read( deviceDataText, 0, deviceDataText.Length);
		}

		public override int Read( byte[] deviceDataText, int copyNum, int len)
		{
			if (deviceDataText == null)
			{
				throw new NullReferenceException();
			}
			if (copyNum < 0 || copyNum > deviceDataText.Length || len < 0 || copyNum + len > deviceDataText.Length || copyNum + len < 0)
			{
				throw new Exception();
			}
			if (len == 0)
			{
				return 0;
			}

			// Each byte goes through the single-byte Read, so one call can cross from one numbered
			// file into the next.
			int value = Read();
			if (value == -1)
			{
				return -1;
			}
			deviceDataText[copyNum] = (byte)value;

			int count = 1;
			// An IOException after the first byte stops the copy and returns the count of bytes
			// already stored.
			try
			{
				for (; count < len; count++)
				{
					value = Read();
					if (value == -1)
					{
						break;
					}
					deviceDataText[copyNum + count] = (byte)value;
				}
			}
			catch (System.IO.IOException)
			{
			}
			return count;
		}

		public override long Skip( long count)
		{
			return inner.Skip(count);
		}

		public override int Available()
		{
			// Calling Available can itself move on to the next file in the series.
			if (rolling && inner.Available() == 0)
			{
				this.Open(fileName);
			}
			return inner != null ? inner.Available() : 0;
		}

		public override void Close()
		{
			if (inner != null)
			{
				inner.Close();
			}
		}

		public override bool MarkSupported()
		{
			return inner.MarkSupported();
		}

		/// <summary>
		/// Reports how many numbered files have been opened so far.
		/// </summary>
		public int GetOpenCount()
		{
			return openCount;
		}
	}
}
