/*
 * Buffers received bytes and returns them in pieces: each ReadUntilDelimiter call gives the bytes
 * before the next delimiter, a MaxLength chunk when no delimiter lies within reach, all unread
 * bytes when no delimiter is set, or null when more data is needed. stopPos marks where unread
 * data starts, and consumed bytes are dropped only when a search fails or everything has been
 * read.
 */
namespace ConnectionProperties
{
	/// <summary>
	/// Splits received data at a delimiter.
	/// </summary>
	internal sealed class DelimitedReader
	{
		/// <summary>
		/// Gets a value indicating whether a delimiter is set.
		/// </summary>
		public bool HasDelimiter()
		{
			bool result = delimiter.Length > 0;

			return result;
		}

		public void Append(byte[] additionalData)
		{
			cachedData.Append(additionalData);
		}

		public byte[] ReadUntilDelimiter(bool[] final)
		{
			byte[] result;

			// final[0] acts as an out flag: it is true only when the piece ended at a delimiter,
			// and the delimiter itself is skipped.
			final[0] = false;

			if (cachedData.GetLength() - stopPos == 0)
			{
				if (stopPos > 0)
				{
					cachedData.Reset();
					stopPos = 0;
				}
				result = null;
			}
			else{
				if (delimiter.Length == 0)
				{
					byte[] array = cachedData.SliceFrom(stopPos);

					cachedData.Reset();

					stopPos = 0;

					result = array;
				}
				else{
					// Example with MaxLength 2048 and 5000 unread bytes holding no delimiter: two
					// calls return 2048 bytes each, then the window passes the end, the search
					// fails, the 4096 consumed bytes are removed and null is returned.
					int num = stopPos + MaxLength;

					int num2;

					if (num > cachedData.GetLength())
					{
						num2 = cachedData.IndexOfFrom(delimiter, stopPos);

						if (num2 < 0)
						{
							if (stopPos > 0)
							{
								cachedData.RemoveRange(0, stopPos);

								stopPos = 0;
							}

							result = null;
						}
						else{
							final[0] = true;

							byte[] array = StringUtil.SubArray(cachedData.GetBuffer(), stopPos, num2 - stopPos);
							stopPos = num2 + delimiter.Length;
							result = array;
						}
					}
					else{
						num2 = cachedData.IndexOfWithin(delimiter, stopPos, num);

						if (num2 < 0)
						{
							byte[] array = StringUtil.SubArray(cachedData.GetBuffer(), stopPos, MaxLength);

							stopPos += MaxLength;

							result = array;
						}
						else{
							final[0] = true;

							byte[] array = StringUtil.SubArray(cachedData.GetBuffer(), stopPos, num2 - stopPos);
							stopPos = num2 + delimiter.Length;
							result = array;
						}
					}
				}
			}

			return result;
		}

		public byte[] delimiter = ConfigurableBase.EmptyBytes;

		public int MaxLength = 2048;

		private ByteBuffer cachedData = new ByteBuffer();

		private int stopPos = 0;
	}
}
