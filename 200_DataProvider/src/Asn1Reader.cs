namespace DataProvider
{
	/// <summary> Class that parses ASN.1 data.
	/// 
	/// </summary>
	internal sealed class Asn1Reader
	{
		// Class private members
		private byte[] asn1Data = ByteConstants.DefaultKey;
		private int currentPosition = 0;
		private int totalCount = 0;
		
		// Parsing members
		private LengthNode currentElement = null;
		private ByteBuffer hmac = null;

		/// <summary> Initializes a new instance of the reader with the ASN.1 data and the
		/// position where parsing starts.
		/// </summary>
		/// <param name="data">ASN.1 data to be parsed.
		/// </param>
		/// <param name="pos">Position where ASN.1 needs to be parsed.
		/// </param>
		public Asn1Reader(byte[] data, int pos)
		{
			// Save the inputs.
			asn1Data = data;
			currentPosition = pos;
			// Save total count.
			totalCount = data.Length;
		}

		// ------------------------------------------------------------------------
		// Method:
		//
		//		void CheckBufferSize(int len)
		//
		// Description:
		//
		// Make sure we are in the range of parsing. If we are out of range, then
		// we throw an exception.
		// ------------------------------------------------------------------------
		/// <summary> 
		/// Make sure we are in the range of parsing. If we are out of range, then
		/// we throw an exception.
		/// 
		/// </summary>
		private void  CheckBufferSize(int len)
		{
            bool a10E = this._GetRemainingLength() >= len;
            if (a10E)
            {
                return;
            }
            throw new ArchiveException(447, "CAsnParser: no more ASN.1 data to read.");
        }

		/// <summary>  Get how many bytes are left in the buffer </summary>
		private int _GetRemainingLength()
		{
			int remain = totalCount - currentPosition;
			return remain;
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		SetCurrentLocation(int pos)
		//
		// Description:
		//
		// Skip the given number of bytes.
		// ------------------------------------------------------------------------
		/// <summary>
		/// Skip the given number of bytes.
		/// </summary>
		private void SetCurrentLocation(int pos)
		{
			byte[] data = ParseData(pos);
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		int ParseTag()
		//
		// Description:
		//
		// Parse the tag of an element from the ASN.1 data.
		// ------------------------------------------------------------------------
		private int ParseTag()
		{
			byte[] buf = ParseData(1);
			int tmp = (buf[0] & 0xFF);
			return tmp;
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		long ReadLength()
		//
		// Description:
		//
		// Parse the length of an element from the ASN.1 data.
		// ------------------------------------------------------------------------
		public long ReadLength()
		{
			long retVal = 0;
			int tmpByte = ParseTag();

			if ((tmpByte & 0x80) > 0)
			{
				tmpByte = tmpByte & 0x7F;

				if (tmpByte == 0)
				{
					retVal = -1;
					return retVal;
				}

				if (tmpByte > 8)
				{
					throw new ArchiveException(446, "CAsnParser: Invalid encoding for the element length.");
				}

				retVal = 0;

				byte[] theBytes = ParseData(tmpByte);
				int i;

				for (i = 0; i < tmpByte; ++i)
				{
					retVal = ((retVal << 8) | (theBytes[i] & 0xFF));
				}
			}
			else
			{
				retVal = tmpByte;
			}

			if (retVal < 0)
			{
				throw new ArchiveException(446, "CAsnParser: Invalid encoding for the element length.");
			}

			return retVal;
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		bool AtEndOfContents()
		//
		// Description:
		//
		// Check the two-zero bytes.
		// ------------------------------------------------------------------------
		public bool AtEndOfContents()
		{
			if (this._GetRemainingLength() >= 2 && asn1Data[currentPosition] == 0 && asn1Data[currentPosition + 1] == 0)
				return true;
			return false;
		}
		
		

		// ------------------------------------------------------------------------
		// Method:
		//
		//		byte[] ParseIndefData()
		//
		// Description:
		//
		// Parse indefinite data.
		// ------------------------------------------------------------------------
		private byte[] ParseIndefData()
		{
			int index = currentPosition;

			while (index < (totalCount - 1))
			{
				if (asn1Data[index] == 0 && asn1Data[index + 1] == 0)
				{
					byte[] retVal2 = ParseData(index - currentPosition);
					SetCurrentLocation(2);

					return retVal2;
				}

				index++;
			}

			throw new ArchiveException(446, "CAsnParser: Can not find the 0x00, 0x00.");
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		AddCurrentPosition(int increment)
		//
		// Description:
		//
		// Add the increment to the size of every element in the chain.
		// ------------------------------------------------------------------------
		private void AddCurrentPosition(int increment)
		{
			LengthNode tmpElement = currentElement;

			for (; tmpElement != null; tmpElement = tmpElement.Next)
			{
				tmpElement.Size += increment;
			}
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		byte[] ParseData(int len)
		//
		// Description:
		//
		// Parse a block data from the ASN.1 data.
		// ------------------------------------------------------------------------
		private byte[] ParseData(int len)
		{
			// Check if we are returning anything.
			this.CheckBufferSize(len);

			// Increase the pointer and return the buffer.
			byte[] retVal = StringHelper.yV(asn1Data, currentPosition, len);
			currentPosition += len;

			// Increase the current location.
			this.AddCurrentPosition(len);

			// Append to hmac if necessary
			if (hmac != null)
			{
				hmac.Append(retVal);
			}

			return retVal;
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		byte[] ReadContent()
		//
		// Description:
		//
		// Parse the content of an element, whether its length is definite or
		// indefinite.
		// ------------------------------------------------------------------------
		public byte[] ReadContent()
		{
			int tag = ParseTag();
			long len = ReadLength();

			if (len == -1)
			{
				// Check to see whether this is a constructed string.
				// We do not accept the complex nested ASN.1 data.
				if ((tag & 0x20) != 0)
				{
					throw new ArchiveException(446, "CAsnParser: Indefinite element contains children.");
				}

				return ParseIndefData();
			}

			if (len <= int.MaxValue)
			{
				return ParseData((int) len);
			}

			throw new ArchiveException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
		}
		
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		int Position()
		//
		// Description:
		//
		// Return the current position in the ASN.1 data.
		// ------------------------------------------------------------------------
		public int Position()
		{
			int retVal = currentPosition;
			return retVal;
		}
		
		// ------------------------------------------------------------------------
		// Method:
		//
		//		int ReadTag()
		//
		// Description:
		//
		// Parse the type of data.
		// ------------------------------------------------------------------------
		public int ReadTag()
		{
			int retVal = ParseTag();
			return retVal;
		}
	}

	internal sealed class LengthNode
	{
		public long Size;
		public LengthNode Next = null;
		public LengthNode Previous = null;
	}
}
