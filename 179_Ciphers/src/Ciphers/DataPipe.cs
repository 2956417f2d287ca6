/*
 * Reads and writes a frame made of two required parts and an optional third. ReadChunk consumes
 * the parts in order. Serialize writes them in the same order into an inner stream, which it wraps
 * as one segment tagged with Channel.
 */
using System.Security;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class DataPipe : FrameReader
	{
		internal LookupTable byteReader = new LookupTable();

		internal Compressor chunkWriter = new Compressor();

		internal DerReader mapper = new DerReader();

		private bool optionalChecked = false;

		public DataPipe()
		{
			Channel = 48;
		}

		public override void Serialize(BerStream b)
		{
			BerStream inner = new BerStream();
			this.byteReader.Serialize(inner);
			this.chunkWriter.Serialize(inner);
			if (this.mapper.IsActive())
			{
				this.mapper.Serialize(inner);
			}
			inner.SetStateLength(Channel);
			b.WriteSegment(inner.EncodeToSegment());
		}

		/// <summary>
		/// Each step returns the offset early while its reader is not Completed, so a later call
		/// with more data resumes at that part. The optional check runs only once, only when bytes
		/// remain, and must come before the mapper read.
		/// </summary>
		protected internal override int ReadChunk(byte[] b, int c)
		{
			c = this.byteReader.ReadFrame(b, c);
			if (!this.byteReader.Completed)
			{
				return c;
			}
			c = this.chunkWriter.ReadFrame(b, c);
			if (!this.chunkWriter.Completed)
			{
				return c;
			}
			if (!this.optionalChecked)
			{
				if (c >= b.Length)
				{
					return c;
				}
				this.CheckOptionalSequence(b, c);
			}
			if (this.mapper.IsActive())
			{
				c = this.mapper.ReadFrame(b, c);
			}
			c = SkipBytes(b, c);
			return c;
		}

		private void CheckOptionalSequence(byte[] b, int c)
		{
			// A byte of 48 at c turns the mapper on; any other value leaves it off, so only
			// SkipBytes runs.
			if (ReadByte(b, c) == 48)
			{
				this.mapper.SetActive(true);
			}
			this.optionalChecked = true;
		}

		[SecuritySafeCritical]
		static DataPipe()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static void SetSelection<T>(T b, int c, int e, char h) where T : TextBoxBase
		{
			b.SelectionStart = c;
		}

		internal sealed class StateBlock
		{
			internal uint[] Words;

			internal byte[] Data;

			internal int Length;
		}
	}
}
