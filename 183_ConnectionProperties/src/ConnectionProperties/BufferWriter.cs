using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Text and byte writer over a ByteBuffer. Every mutator returns 0.
	/// </summary>
	internal sealed class BufferWriter
	{
		public BufferWriter()
		{
			buffer_ = new ByteBuffer();
		}

		/// @~english 
		/// <summary> store data
		/// psData usually not null, if null then do nothing
		/// 
		/// @param psData
		/// @return  0
		/// </summary>
		public int AppendText(string psData)
		{
			if (psData != null)
			{
				buffer_.Append(StringUtil.nF(psData));
			}
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param psData
		/// @param uiLength
		/// @return  0
		/// </summary>
		public int AppendTextPrefix(string psData, int uiLength)
		{
			if (uiLength > 0)
			{
				// The second argument is an end index, so this keeps the first uiLength
				// characters.
				buffer_.Append(StringUtil.nF(StringUtil.wt(psData, 0, uiLength)));
			}
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param abData
		/// @return  0
		/// </summary>
		public int AppendBytes(byte[] abData)
		{
			if (abData != null)
			{
				buffer_.Append(abData);
			}
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param abData
		/// @param uiLength
		/// @return  0
		/// </summary>
		public int AppendBytesPrefix(byte[] abData, int uiLength)
		{
			if (uiLength > 0)
			{
				buffer_.AppendRange(abData, 0, uiLength);
			}
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param abData
		/// @param uiStartIndex
		/// @param uiLength
		/// @return  0
		/// </summary>
		public int AppendBytesRange(byte[] abData, int uiStartIndex, int uiLength)
		{
			if (uiLength > 0)
			{
				// AppendRange takes an end index, so the count is turned into start plus length.
				buffer_.AppendRange(abData, uiStartIndex, uiStartIndex + uiLength);
			}
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param iValue value
		/// @return  0
		/// </summary>
		public int AppendInt(int iValue)
		{
			buffer_.Append(StringUtil.nF("" + iValue));
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param psData value , null means empty string
		/// @return  0
		/// </summary>
		public int SetText(string psData)
		{
			if (psData == null)
			{
				psData = "";
			}

			buffer_.AssignAll(StringUtil.nF(psData));
			return 0;
		}

		/// @~english 
		/// <summary> store data
		///  
		/// @param abData value , null empties the buffer
		/// @return  0
		/// </summary>
		public int SetBytes(byte[] abData)
		{
			if (abData == null)
			{
				return Reset();
			}
			buffer_.AssignAll(abData);
			return 0;
		}

		/// @~english 
		/// <summary> store data
		/// @param abData value , null empties the buffer
		/// @return  0
		/// </summary>
		public int AppendFirstBytes(byte[] abData, int uiLength)
		{
			return AppendByteSegment(abData, 0, uiLength);
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param abData array value
		/// @return  0
		/// </summary>
		public int AppendByteSegment(byte[] abData, int uiStartIndex, int uiLength)
		{
			if (abData == null)
			{
				return Reset();
			}
			// Assign replaces the content, so despite its name this method and AppendFirstBytes
			// overwrite and do not append. A null array clears the buffer.
			if (uiLength >= 0)
			{
				buffer_.Assign(abData, uiStartIndex, uiLength);
			}
			return 0;
		}

		/// @~english 
		/// <summary> append
		/// 
		/// @param cValue value
		/// @return  0
		/// 
		/// </summary>
		public int AppendChar(char cValue)
		{
			// The cast keeps only the low byte of the char.
			buffer_.AppendByte((byte)cValue);
			return 0;
		}

		/// @~english 
		/// <summary> append
		/// @param bValue
		/// @return  0
		/// 
		/// </summary>
		public int AppendByte(byte bValue)
		{
			buffer_.AppendByte(bValue);
			return 0;
		}

		/// @~english 
		/// <summary> keep data between start index and end index
		/// 
		/// @param uiStartIndex     start index
		/// @param uiEndIndex       end index
		/// @return  0
		/// 
		/// </summary>
		public int KeepRange(int uiStartIndex, int uiEndIndex)
		{
			buffer_.AssignAll(buffer_.Slice(uiStartIndex, uiEndIndex));
			return 0;
		}

		/// @~english 
		/// <summary> remove data before index
		/// 
		/// @param uiStartIndex    keep from index to end
		/// @return  0
		/// 
		/// </summary>
		public int KeepFrom(int uiStartIndex)
		{
			buffer_.AssignAll(buffer_.SliceFrom(uiStartIndex));
			return 0;
		}

		/// @~english 
		/// <summary> test equals
		/// @param data
		/// @return return
		/// </summary>
		public bool EqualsText(string psData)
		{
			if (psData == null)
			{
				psData = "";
			}
			return GetText().Equals(psData);
		}

		/// @~english 
		/// <summary> test equals
		/// @param data
		/// @return return
		/// </summary>
		public bool StartsWithBytes(byte[] abData, int uiLength)
		{
			// A null array matches only when the buffer is empty. With a non-empty buffer a null
			// array reaches abData.Length below.
			if (abData == null && Length() == 0)
			{
				return true;
			}
			// Equality, not a prefix test: the buffer length must equal uiLength exactly.
			if (Length() != uiLength || abData.Length < uiLength)
			{
				return false;
			}
			return ByteBuffer.RangeEquals(buffer_.ToArray(), 0, abData, 0, uiLength);
		}

		/// @~english 
		/// <summary> append data of another buffer
		/// @param other
		/// @return 0
		/// </summary>
		public int AppendBuffer(BufferWriter other)
		{
			return AppendBytesPrefix(other.GetBytes(), other.Length());
		}

		/// @~english 
		/// <summary> 
		///  append
		/// @param segment
		/// @return  0
		/// 
		/// </summary>
		public int AppendSegment(ByteBuffer2 segment)
		{
			return AppendFirstBytes(segment.O(), segment.E());
		}

		/// @~english 
		/// <summary>  
		///  get data as string.
		///  
		///  not recommended for common use 
		///  because of data memory copy.
		///  
		/// @return string
		/// </summary>
		public string GetText()
		{
			return StringUtil.nR(buffer_.ToArray());
		}

		/// @~english 
		/// <summary>  
		///  get arraydata.
		///  
		///  usually caller know the array content. not recommended for common use 
		///  because of data memory copy.
		///  
		/// @return b
		/// </summary>
		public byte[] GetBytes()
		{
			return buffer_.ToArray();
		}

		/// @~english 
		/// <summary>  
		///  get arraydata.
		///  
		///  remark : usually caller only read the array. not write to this array.
		///  
		/// @return b
		/// </summary>
		public byte[] GetBuffer()
		{
			return buffer_.GetBuffer();
		}

		/// @~english 
		/// <summary> remove all data 
		/// 
		/// @return  0
		/// 
		/// </summary>
		public int Reset()
		{
			buffer_.Reset();
			return 0;
		}

		/// @~english 
		/// <summary> get store length
		/// @return  length
		/// </summary>
		public int Length()
		{
			return buffer_.GetLength();
		}

		/// @~english 
		/// <summary> convert storage data to lowercase.
		/// 
		/// @return  0
		/// </summary>
		public int ToLowerInPlace()
		{
			SetText(GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			return 0;
		}

		/// @~english 
		/// <summary> convert storage data to a number.
		/// 
		/// @return  number
		/// </summary>
		public int ToInt()
		{
			return ParseInt(GetText());
		}

		// convert really data to a number.
		private int ParseInt(string psData)
		{
			if (psData == null || psData.Length == 0)
			{
				return 0;
			}

			// Leading digits are parsed and parsing stops at the first non-digit. "-12ab" gives
			// -12, and "abc" and "-" give 0. Overflow wraps without a check.
			int iMut = 1;	// default positive
			int iStart = 0;

			if ('-' == psData[0])
			{
				iMut = -1;	// negative
				iStart++;
			}

			int ibuf = 0;
			while (iStart < psData.Length)
			{
				if (psData[iStart] >= '0' && psData[iStart] <= '9')
				{
					ibuf = 10 * ibuf + (psData[iStart] - '0');
					iStart++;
				}
				else
				{
					return iMut * ibuf;
				}
			}
			return iMut * ibuf;
		}


		/// @~english 
		/// <summary> 
		///  get bytes from offset ,not change writeoffset.
		/// 
		/// @param iOffset
		/// @return  bytes from offset, null if index is out of bound
		/// </summary>
		public byte[] GetFrom(int iOffset)
		{
			// Returns null, not an empty array, for an offset at or past the end.
			if (iOffset < 0 || iOffset >= Length())
			{
				return null;
			}
			return buffer_.SliceFrom(iOffset);
		}

		/// @~english 
		/// <summary> get char from current position .not change the write position .
		/// 
		/// @param iOffset offset position
		/// @return  default if index is out of bound
		/// </summary>
		public char CharAt(int iOffset)
		{
			// A negative offset is not caught here and goes on to GetByte.
			if (iOffset >= buffer_.GetLength())
			{
				return '\0';
			}
			return (char)buffer_.GetByte(iOffset);
		}

		/// @~english 
		/// <summary> iMinLength &lt; current data length ,keep the first iMinLength bytes
		/// iMinLength &gt; current data length ,append chr32	(blank) to data length
		/// 
		/// @param iMinLength min length
		/// @return  0
		/// </summary>
		public int PadTo(int iMinLength)
		{
			if (buffer_.GetLength() == iMinLength)
			{
				return 0;
			}
			if (buffer_.GetLength() > iMinLength)
			{
				return KeepRange(0, iMinLength);
			}
			// Grows with spaces, while SetLength below grows with zero bytes.
			for (int i = buffer_.GetLength(); i < iMinLength; i++)
			{
				AppendChar(' ');
			}
			return 0;
		}

		/// @~english 
		/// <summary>set feature length </summary> 
		public void SetLength(int iLength)
		{
			if (buffer_.GetLength() == iLength)
			{
				return;
			}
			if (buffer_.GetLength() > iLength)
			{
				this.buffer_.Truncate(iLength);
			}
			else
			{
				// fill data to iLength
				this.buffer_.Append(new byte[iLength - this.buffer_.GetLength()]);
			}
		}

		/// @~english 
		/// <summary> remove the first iCount bytes,
		/// iCount is limited to the data length
		/// 
		/// @param iCount
		/// @return  0
		/// 
		/// </summary>
		public int KeepFirst(int iCount)
		{
			// Despite the name, this drops the first iCount bytes and keeps the rest.
			if (iCount > buffer_.GetLength())
			{
				iCount = buffer_.GetLength();
			}
			this.buffer_.AssignAll(this.buffer_.SliceFrom(iCount));
			return 0;
		}

		/// @~english 
		/// <summary>  
		/// 	convert storage data
		///  
		/// @return  0
		/// 
		/// </summary>
		public int EncodeBytes()
		{
			buffer_.AssignAll(StringUtil.y(buffer_.ToArray()));
			return 0;
		}

		/// @~english 
		/// <summary>  
		///  same as equals(@see string)
		///  
		///  if data is String, call string.equals. else call superobject's equals
		///  
		/// @param obj
		/// @return  boolean
		///
		/// </summary>
		public override bool Equals(object obj)
		{
			// Compares equal to a string with the same text, but GetHashCode stays per-instance,
			// so the two do not agree for hashing.
			if (obj is string)
			{
				return EqualsText((string)obj);
			}
			return base.Equals(obj);
		}

		/// @~english 
		/// <summary> make hashcode with super</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// @~english 
		/// <summary>  
		///  convert storage data to string
		///  
		/// @return  string
		/// 
		/// </summary>
		public override string ToString()
		{
			return GetText();
		}

		//*****************************************************************************
		// attribute
		//*****************************************************************************

		// store buffer
		private ByteBuffer buffer_;
	}
}
