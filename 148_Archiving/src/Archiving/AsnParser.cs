using System;

#region AsnParser
namespace Archiving
{
	/// <summary>
	/// Contains methods for parsing BER metadata of ASN.1/BER certificates.
	/// </summary>
	internal sealed class AsnParser
	{
		/// <param name="prmData">Data to read from.</param>
		/// <param name="prmOffset">Start position.</param>
		/// <remarks>Create a <c>AsnParser</c> on the specified memory buffer.</remarks>
		public AsnParser(byte[] prmData, int prmOffset)
		{
			m_abSourceArray = prmData;
			m_iCurrentOffset = prmOffset;
			m_iTotalLength = prmData.Length;
		}

		/// <summary>
		/// Ensure that the number of bytes specified are available for use by <c>AsnParser</c>.
		/// </summary>
		private void EnsureAvailable(int size)
		{   
			if ( Available() < size )
			{
				throw new EdiException(447,"CAsnParser: no more ASN.1 data to read.");
			}
		}

		/// <summary>
		/// Returns the number of bytes of data available to the parser to be consumed.
		/// </summary>
		/// <returns>Total bytes available.</returns>
		private int Available()
		{
			int iRetVal = m_iTotalLength - m_iCurrentOffset;
			return iRetVal;
		}

		/// <summary>
		/// Ensures that a certain amount of data is available to the parser for consumption and then skips over it.
		/// </summary>
		/// <param name="cb">Bytes to skip.</param>
		private void Skip(int cb)
		{
			ReadBytes(cb);
		}

		/// <summary>
		/// Retrieve the next ASN.1 data element tag.
		/// </summary>
		/// <returns>Tag value.</returns>
		private int ReadByte()
		{
			byte[] b = ReadBytes(1);
			int iRetVal = (((Byte) b[0]) & 0xFF);
			return iRetVal;
		}

		/// <summary>
		/// Retrieve specified number of bytes from internal buffer.
		/// </summary>
		/// <param name="prmBytes">Number of bytes to be retrieved.</param>
		/// <returns>Bytes read.</returns>
		private byte[] ReadBytes(int prmBytes)
		{
			EnsureAvailable(prmBytes);
			byte[] baRetVal = ByteConverter.BQ(m_abSourceArray, m_iCurrentOffset,prmBytes);
			m_iCurrentOffset += prmBytes;
			TrackLength(prmBytes);
			if (m_oSignatureTracker != null)
			{
				m_oSignatureTracker.e(baRetVal);}
			return baRetVal;
		}

		/// <summary>
		/// Retrieve characters till NULL character.
		/// </summary>
		/// <returns>UTF-16 stream.</returns>
		private byte[] ReadUntilNull()
		{
			int intMarker = m_iCurrentOffset;

			while( intMarker < m_iTotalLength - 1 )
			{
				if (( m_abSourceArray[intMarker] == NULLCHAR) && (m_abSourceArray[intMarker + 1] == NULLCHAR) )
				{
					byte[] result = ReadBytes(intMarker - m_iCurrentOffset);
					Skip(2 /* Skip NULL Char */);
					return result;
				}
				intMarker++;
			}

			throw new EdiException(446, "CAsnParser: Can not find the 0x00, 0x00.");
		}
        /// <summary>
        /// Track the length of the element.
        /// </summary>
        /// <param name="cb">Length of current element.</param>
        private void TrackLength(int cb)
        {
            LengthNode pCurr = m_pCurrElement;
            while(pCurr != null)
            {
                pCurr.Length += cb;
                pCurr = pCurr.Next;
            }
        }


		/// <summary>
		/// Gets the current location in the <b><i>ASN.1 stream</i></b>.
		/// </summary>
		/// <returns>Current location.</returns>
		public int GetPosition()
		{
			int iRetVal = m_iCurrentOffset;
			return iRetVal;
		}

		// ASN.1 Message Get

		/// <summary>
		/// Read the next tag value.
		/// </summary>
		/// <returns>Next tag value.</returns>
		public int ReadTag()
		{
			int iRetVal = ReadByte();
			return iRetVal;
		}

		/// <summary>
		/// Read the length element.
		/// </summary>
		/// <returns>Next length value.</returns>
		public long ReadLength()
		{
			long cbData = 0;

			int cbRaw = ReadByte();

			// Check if length is in long form (10000100)
			if ((cbRaw & 0x80) > 0)
			{
				// Long form
				cbRaw &= 0x7F;

				if (cbRaw == 0)
				{
					// Indefinite length, terminated by End-Of-Content - "00 00"
					return -1;
				}

				if (cbRaw > sizeof(long))
				{
					throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
				}

				cbData = 0;
				byte[] b = ReadBytes(cbRaw); // cbRaw - number of bytes the element length ( that follows ) consumes
				for (int i = 0; i < cbRaw; i++)
				{
					cbData = (cbData << 8) | (((Byte) b[i]) & 0xFF);
				}
			}
			else
			{
				// Short form
				cbData = cbRaw;
			}

			if (cbData < 0)
			{
				throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
			}

			return cbData;
		}

        /// <summary>
        /// Check if we are at the end of content.
        /// </summary>
        /// <returns>True if "00 00" - the end of content.</returns>
	    public bool IsEndOfContents()
	    {
	        bool fRetVal = Available() >= 2 && m_abSourceArray[m_iCurrentOffset] == NULLCHAR && m_abSourceArray[m_iCurrentOffset + 1] == NULLCHAR;
            return fRetVal;
	    }

		/// <summary>
		/// Reads an entire element which includes a tag, a length and a data element. The data element value is returned as a byte array.
		/// </summary>
		/// <returns>Returns the bytes read. On failure no bytes are read.</returns>
		public byte[] ReadElement()
		{
			int tag = ReadByte();
            long cbData = ReadLength();

            if(cbData == -1)
            {
                // Element has indefinite length - read up to the end-of-contents marker
                if((tag & 0x20) != 0)
                {
                    throw new EdiException(446, "CAsnParser: Indefinite element contains children.");
                }
                
                return ReadUntilNull();
            }
            
            if (cbData <= int.MaxValue)
			{
				return ReadBytes((int)cbData);
			}
			throw new EdiException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
		}

		#region Private Variables

        /// <summary>
        /// Value of the NULL character.
        /// </summary>
        private const byte NULLCHAR = 0;

        /// <summary>
        /// Stores the ASN.1 data element to be parsed.
        /// </summary>
        private byte[] m_abSourceArray = AuthenticatorBase.d;


		/// <summary>
		/// Start position of the ASN.1 stream.
		/// </summary>
		private int m_iCurrentOffset;


		/// <summary>
		/// Total length of the ASN.1 stream.
		/// </summary>
		private int m_iTotalLength;


        /// <summary>
        /// Starting point for tracking the length of elements
        /// </summary>
        private LengthNode m_pCurrElement = null;


        /// <summary>
        /// Track the bytes consumed from the outermost read and update the signature tracker.
        /// </summary>
        private Int32[] m_stackCallDepth = null;


        /// <summary>
        /// The signature tracker.
        /// </summary>
        private ArrayComparer m_oSignatureTracker = null;

	    #endregion
    }
}
#endregion
