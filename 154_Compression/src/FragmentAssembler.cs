namespace Compression
{
	/// <summary>
	/// Splits data on a delimiter. A chunk ends at a delimiter, or every maxChunkSize bytes when
	/// none is found within that span.
	/// </summary>
	internal sealed class FragmentAssembler
	{
		#region Fields

		public byte[] delimiter = ByteDefaults.ekh;
		public int maxChunkSize = 2048;

		private ResultBuffer remainder = new ResultBuffer();
		private int remainderPosition = 0;

		#endregion

		#region Public and Overridden Functions

		public bool HasData()
		{
            bool ret = delimiter.Length > 0;
            return ret;
		}

		#endregion

		public void Append(byte[] a)
		{
			remainder.B(a);
		}

		/// <summary>
		/// Returns the next chunk or null when more data is needed. a[0] is true only when the
		/// chunk ended at a delimiter, which is dropped.
		/// </summary>
		public byte[] TryExtract(bool[] a)
		{
			a[0] = false;

			// If there's no data at all...
			if (remainder.h() - remainderPosition == 0)
			{
				if (remainderPosition > 0)
				{
					remainder.m();
					remainderPosition = 0;
				}

				// No complete data to return...
				return null;
			}
			// No delimiter is set, just return as much as we have...
			else if (delimiter.Length == 0)
			{
				byte[] retVal = remainder.th(remainderPosition);
				remainder.m();
				remainderPosition = 0;

				return retVal;
			}
			else
			{
				// Try to find the size needed to scan...
				int scanSize = remainderPosition + maxChunkSize;

				// Not possible to get bigger than what we have currently buffered...
				if (scanSize > remainder.h())
				{
					// Try and find the delimiter now...
					int end = remainder.B(delimiter, remainderPosition);
					if (end < 0)
					{
						// Drop the data that was already returned...
						if (remainderPosition > 0)
						{
							// Drops bytes already returned so the buffer does not grow with used
							// data.
							remainder.G(0, remainderPosition);
							remainderPosition = 0;
						}

						// We have to wait for more data before returning the chunk...
						return null;
					}
					else
					{
						// Got a delimiter...
						a[0] = true;
						byte[] retVal = ArrayUtilities.Q(remainder.v(), remainderPosition, end - remainderPosition);
						remainderPosition = end + delimiter.Length;

						return retVal;
					}
				}
				// Scan for a delimiter now...
				else
				{
					int pos = remainder.P(delimiter, remainderPosition, scanSize);
					if (pos < 0)
					{
						// Didn't find a delimiter, return a complete chunk...
						byte[] retVal = ArrayUtilities.Q(remainder.v(), remainderPosition, maxChunkSize);
						remainderPosition += maxChunkSize;

						// Returned a chunk of the maximum size...
						return retVal;
					}
					else
					{
						// Found a delimiter...
						a[0] = true;
						byte[] retVal = ArrayUtilities.Q(remainder.v(), remainderPosition, pos - remainderPosition);
						remainderPosition = pos + delimiter.Length;

						return retVal;
					}
				}
			}
		}
	}
}
