using rxo220B;

namespace rxo220B
{
	//Splits a byte buffer into pieces that end with '>'
	internal sealed class TagByteScanner
	{
		/// <summary>
		/// position is where scanning resumes; tagStart marks the start of the piece that MoveNext
		/// last read.
		/// </summary>
		private byte[] data;
		private int position = 0;
		private int tagStart = 0;

		public TagByteScanner(byte[] data)
		{
			this.data = data;
		}

		/// <summary>
		/// Moves to the next piece ending with '>'.
		/// </summary>
		/// <returns>Returns <i>false</i> if no complete piece was found.</returns>
		public bool MoveNext()
		{
			int length = data.Length;
			bool retVal;
			if (position >= length)
			{
				retVal = false;
			}
			else
			{
				tagStart = position;
				byte current = 0;
				while (position < length)
				{
					current = data[position];
					position++;
					if (current == '>')
					{
						break;
					}
				}
				// The buffer ran out before a '>' was found, so the trailing piece is reported as
				// incomplete; GetTag and GetRemainder still give that piece.
				retVal = current == '>';
			}
			return retVal;
		}

		/// <summary>
		/// Gets the current piece as text.
		/// </summary>
		public string GetTag()
		{
			string retVal = pEG.XT(data, tagStart, position - tagStart);
			return retVal;
		}

		/// <summary>
		/// Gets the unfinished rest of the buffer, or <i>null</i> if the buffer ends with '>'.
		/// </summary>
		public byte[] GetRemainder()
		{
			byte[] retVal;
			// A buffer ending in '>' has no leftover bytes, and an empty buffer also returns null.
			if (data.Length > 0 && data[data.Length - 1] != '>')
			{
				// Only meaningful once MoveNext has returned false, when position has reached the
				// end and tagStart marks the unfinished piece.
				byte[] rest = new byte[position - tagStart];
				Rok.F(data, tagStart, rest, 0, position - tagStart);
				retVal = rest;
			}
			else
			{
				retVal = null;
			}
			return retVal;
		}
	}//end class TagByteScanner
}//end namespace
