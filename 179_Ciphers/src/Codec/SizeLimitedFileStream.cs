/*
 * Writes bytes to a file through an inner stream and, when a positive size limit is set, switches
 * to a fresh file each time that many bytes have been written. Every write overload ends up in
 * either the chunking byte-array Write or Write(int), and both call Open to roll over once
 * bytesWritten reaches sizeLimit. Open closes the previous inner stream, resets the byte count
 * and, when the name holds the marker, rewrites it from rollIndex so each roll gets a new name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed class SizeLimitedFileStream : CoreStream
	{
		internal CoreStream InnerStream = null;

		private long sizeLimit;
		private long bytesWritten;

		private int rollIndex = 0;

		static SizeLimitedFileStream()
		{
			PacketCodec.RegisterResourceResolver();
		}

		/// <summary>
		/// The startpos argument becomes the size limit, and zero or less disables rolling. The
		/// first Open runs here, so construction fails if the file cannot be created, or if it
		/// already exists and append is off.
		/// </summary>
		public SizeLimitedFileStream(string file, long startpos, bool append)
		{
			base.Ⴅ = StringResolver.Decode(4, typeof(IArchiveCursor), 2007796684, file);
			this.sizeLimit = 0;
			this.bytesWritten = 0;
			this.rollIndex = 0;
			this.sizeLimit = startpos;
			base.Ⴅ = file;
			this.Ⴍ = append;
			this.Open(file);
		}

		private void Open(string file)
		{
			try
			{
				if (InnerStream != null)
				{
					InnerStream.Close();
				}
			}
			catch (IOException)
			{
				throw new DecodeException(304, ErrorFormatter.Ⴈ(13, 1143085437, file, 7) + file + BlockTransformer.DecodeString(208580162, null, 14, 0));
			}

			this.bytesWritten = 0;
			// Renaming applies only with a limit. The '?' characters counted from the marker
			// onward are replaced by rollIndex, left-padded until it is at least that long, and
			// rollIndex then advances.
			if (this.sizeLimit > 0 && file.IndexOf(AssemblyLoader.DecodeString(127056484, 0, null)) >= 0)
			{
				int start = file.IndexOf(AssemblyLoader.DecodeString(127056485, 1, null));
				int count = 0;
				for (int j = start; j < file.Length; j++)
				{
					if (file[j] == '?')
					{
						count++;
					}
				}

				string r = StringResolver.Decode(5, typeof(FinalDecoder), 2007796685, null) + rollIndex;
				while (count > r.Length)
				{
					r = MelmeTro.core.ConfigSetting.Ⴅ(8, 233230674, typeof(ResourceKind)) + r;
				}
				file = Converter.GetSubstring(file, 0, start) + r + Converter.GetSubstring(file, start + count);
				rollIndex++;
			}

			bool exists = new JavaFile(file).ႠႠ();
			// Without append, an existing file is refused rather than overwritten.
			if (!this.Ⴍ && exists)
			{
				throw new DecodeException(8, AssemblyLoader.DecodeSecondary('¶', 695925581, 5, 10) + file + ConstantLookup.Ⴍ(8, 824810556, 30));
			}

			try
			{
				InnerStream = new FileWriterStream(file);
			} catch (IOException)
			{
				throw new DecodeException(3, NodeWriter.DecryptString(typeof(MelmeTro.core.CertificateGeneratorForm), 7, 2032559118, '\u007F') + file + BlockTransformer.DecodeString(208580163, null, 28, 1));
			}
		}

		public override void Write(string d)
		{
			this.Write(DataConverter.ႭႥ().GetBytes(d));
		}

		public override void Write(long i)
		{
			this.Write((int)i);
		}

		public override void Write(char i)
		{
			this.Write((int)i);
		}

		public override void Write(byte[] b)
		{
			this.Write(b, 0, b.Length);
		}

		public override void Write(byte[] b, int c, int e)
		{
			if (b == null)
			{
				throw new NullReferenceException();
			}
			if ((c < 0) || (c > b.Length) || (e < 0) || (c + e > b.Length) || (c + e < 0))
			{
				throw new Exception();
			}
			else if (e == 0)
			{
				return;
			}

			// Each pass writes at most the bytes left before the limit, then rolls over. With a
			// limit of 100, 90 bytes written and 25 requested, 10 bytes go to the current file,
			// the loop reopens, and 15 go to the next. Reaching the limit exactly also reopens
			// before the loop exits.
			while (true)
			{
				if (this.sizeLimit > 0)
				{
					if (this.bytesWritten >= this.sizeLimit)
					{
						this.Open(base.Ⴅ);
					}
				}
				if (e <= 0) break;
				int etr = e;
				if (this.sizeLimit > 0)
				{
					etr = (int)(Math.Min(e, (this.sizeLimit - this.bytesWritten)));
				}
				InnerStream.Write(b, c, etr);
				c += etr;
				e -= etr;
				bytesWritten += etr;
			}
		}

		public override void Flush()
		{
			InnerStream.Flush();
		}

		public override void Close()
		{
			InnerStream.Close();
		}

		public override void Write(int i)
		{
			if ((this.sizeLimit > 0) && (this.bytesWritten >= this.sizeLimit))
			{
				this.Open(base.Ⴅ);
			}
			try
			{
				InnerStream.Write(i);
			}
			catch (IOException)
			{
				throw new DecodeException(3, NodeWriter.DecryptString(typeof(EqualityChecker), 2, 2032559115, 'Î') + base.Ⴅ + BlockTransformer.DecodeString(208580161, null, 31, 3));
			}

			// Each single-value write counts as one byte toward the limit.
			this.bytesWritten += 1;
		}

		/// <summary>
		/// Returns the index the next renamed file will use, which stays zero if the name never
		/// held the marker.
		/// </summary>
		public int GetRollIndex()
		{
			return this.rollIndex;
		}

		internal static void SetControlLocation<T0>(T0 control, Point location, short check, char mask) where T0 : Control
		{
			// The location is applied only when mask XOR check equals 93.
			if ((mask ^ check) - 93 == 0)
			{
				control.Location = location;
			}
		}

		internal sealed class Table
		{
			internal int[] Values;
			internal Table()
			{
			}
		}
	}
}
