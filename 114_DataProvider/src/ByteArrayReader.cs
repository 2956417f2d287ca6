namespace DataProvider
{
	/// <summary>
	/// A reader over a byte array.
	/// </summary>
	internal class ByteArrayReader : BinaryReaderBase
	{
		/// <summary>
		/// The backing array.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Offset into the real buffer.
		/// </summary>
		private int index;
		/// <summary>
		/// A private index.
		/// </summary>
		private int limit;
		private static byte[] empty = new byte[0];
		private int mark;

		public override void Mark()
		{
			this.mark = index;
		}

		public override void Reset()
		{
			// A negative mark means there is no mark and Reset does nothing; a Reset always clears
			// the mark.
			if (this.mark > -1)
			{
				index = this.mark;
			}
			this.mark = -1;
		}

		public override void Seek(int position)
		{
			// Sets index one below the target so the next read starts at position.
			index = position - 1;
		}

		public override int Remaining()
		{
			int v = limit - (index + 1);
			return v;
		}

		public override bool HasMore()
		{
			bool v = index + 1 < limit;
			return v;
		}

		public override void Skip(int count)
		{
			index += count;
		}

		public override int ReadByte()
		{
			int qch = 255 & data[index = index + 1];

			return qch;
		}

		public override int ReadInto(byte[] target, int start, int count)
		{
			// No check against limit; the array copy throws when the read passes the end of data.
			Clock.ArrayCopy(this.data, index + 1, target, start, count);
			index += count;
			int readlen = count;

			return readlen;
		}
	}
}
