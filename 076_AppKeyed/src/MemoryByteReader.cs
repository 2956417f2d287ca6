/*
 * Reads from an in-memory byte array. The field position holds the index of the last byte read, so
 * the next byte is at position + 1 and a new reader starts at -1. Reads do no bounds checks of
 * their own.
 */
namespace App.Keyed
{
	internal class MemoryByteReader : BinaryReaderBase
	{
		private byte[] data;
		private int position;
		private int length;
		private int mark;
		private static byte[] EmptyBytes = new byte[0];

		public MemoryByteReader(byte[] a)
		{
			this.mark = -1;
			this.position = -1;
			bool b = a == null;

			if (!b)
			{
				this.data = a;
				this.length = a.Length;
			}
			else
			{
				// A null array is read as empty, so HasMore is false from the start.
				this.data = MemoryByteReader.EmptyBytes;
				this.length = 0;
			}
		}

		public override void Mark()
		{
			this.mark = this.position;
		}

		public override void Reset()
		{
			// Reset without a prior Mark leaves the position alone. Either way the mark is
			// cleared, so each Mark serves one Reset.
			bool a = this.mark > -1;

			if (a)
			{
				this.position = this.mark;
			}
			this.mark = -1;
		}

		public override void SetPosition(int a)
		{
			// SetPosition(p) stores p - 1 so the next read takes data[p]; with 5 bytes,
			// SetPosition(2) leaves GetRemaining at 3.
			this.position = a - 1;
		}

		public override int GetRemaining()
		{
			int a = this.length - (this.position + 1);
			return a;
		}

		public override bool HasMore()
		{
			bool a = this.position + 1 < this.length;
			return a;
		}

		public override void Skip(int a)
		{
			this.position += a;
		}

		public override int ReadByte()
		{
			int a = 255 & (int) this.data[this.position = this.position + 1];
			return a;
		}

		public override int ReadBytes(byte[] a, int b, int c)
		{
			ArrayCopier.n(this.data, this.position + 1, a, b, c);
			this.position += c;
			int d = c;
			return d;
		}
	}
}
