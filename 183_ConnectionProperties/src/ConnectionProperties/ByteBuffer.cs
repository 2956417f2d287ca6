using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Growable byte buffer. Only the bytes below the write offset are content; the backing array
	/// can be longer and hold stale bytes past it.
	/// </summary>
	internal sealed class ByteBuffer
	{
		public void SetGrowable(bool value)
		{
			bDynamic = value;
		}

		/// <summary> default construct </summary>
		internal ByteBuffer()
			: this(256)
		{
		}

		/// <summary> construct </summary>
		internal ByteBuffer(byte[] abData)
			: this(abData, 0, abData.Length)
		{
		}

		/// <summary> construct </summary>
		internal ByteBuffer(byte[] abData,int uiStartIndex,int uiLength)
			: this(256)
		{
			// Assign replaces the content, so this constructor ends with exactly uiLength bytes
			// from the source.
			Assign(abData, uiStartIndex, uiLength);
		}

		/// <summary> construct </summary>
		internal ByteBuffer(int uiCapacity)
		{
			abData_ = new byte[uiCapacity];
			uiCapacity_ = uiCapacity;
		}

		/// @~english 
		/// <summary> Set default charset,ISO8859-1 default
		/// @param psCharsetName charsetname
		/// @return return 
		/// </summary>
		public ByteBuffer SetEncoding(string psCharsetName)
		{
			sCharsetName = psCharsetName;
			return this;
		}

		/// @~english 
		/// <summary> empty buffer
		/// </summary>
		public void Reset()
		{
			dwWriteOffset = 0;
			// Reset drops a grown array and reallocates at the configured capacity, unlike Clear,
			// which keeps the array and its old bytes.
			if (abData_.Length != uiCapacity_)
			{
				abData_ = new byte[uiCapacity_];
			}
		}

		/// @~english 
		/// <summary> set buffer offset ,all data is still exist in buffer
		/// </summary>
		public void Clear()
		{
			dwWriteOffset = 0;
		}

		/// @~english 
		/// <summary> set buffer size
		/// </summary>
		public void SetCapacity(int value)
		{
			uiCapacity_ = value;
			// Takes effect at once: Reset reallocates, so the current content is lost.
			Reset();
		}

		/// @~english 
		/// <summary> copy data to buffer
		/// 
		/// @param abData  data array
		/// @param uiStartIndex index for data in source data array
		/// @param uiLength  length
		/// @return  this buffer
		/// </summary>
		public ByteBuffer Assign(byte[] abData, int uiStartIndex, int uiLength)
		{
			// The copy path needs the array strictly longer than uiLength; an equal length takes
			// the other branch.
			if (this.abData_.Length > uiLength)
			{
				IoUtil.CopyArray(abData, uiStartIndex, this.abData_, 0, uiLength);
			}
			else
			{
				this.abData_ = StringUtil.w(abData, uiStartIndex, uiLength);
			}
			dwWriteOffset = uiLength;
			return this;
		}

		/// @~english 
		/// <summary> copy data to buffer
		/// 
		/// @param abData  data array
		/// @param uiLength  length	  
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AssignFirst(byte[] abData, int uiLength)
		{
			return Assign(abData, 0, uiLength);
		}

		/// @~english 
		/// <summary> copy data to buffer
		/// 
		/// @param abData  data array
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AssignAll(byte[] abData)
		{
			return AssignFirst(abData, abData.Length);
		}

		/// @~english 
		/// <summary> copy string to buffer
		/// 
		/// @param psData  string data	
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AssignText(string psData)
		{
			return AssignAll(StringUtil.DQ(psData, sCharsetName));
		}

		/// @~english 
		/// <summary> copy or add data to buffer 
		/// 
		/// @param abData  data array
		/// @return  this buffer
		/// </summary>
		public ByteBuffer Put(byte[] abData)
		{
			// On an empty buffer this replaces the array content; otherwise it appends at the
			// write offset.
			return dwWriteOffset == 0 ? AssignAll(abData) : Append(abData);
		}

		/// @~english 
		/// <summary> copy or add data to buffer
		/// 
		/// @param abData  data array
		/// @param uiStartIndex  index for data in source data array
		/// @param uiLength  length	  
		/// @return  this buffer
		/// </summary>
		public ByteBuffer PutRange(byte[] abData, int uiStartIndex, int uiLength)
		{
			return dwWriteOffset == 0 ? Assign(abData, uiStartIndex, uiLength)
				: AppendRange(abData, uiStartIndex, uiStartIndex + uiLength);
		}

		/// @~english 
		/// <summary> write string to buffer
		/// @param psData  string data	
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AppendText(string psData)
		{
			return Append(StringUtil.DQ(psData, sCharsetName));
		}

		/// @~english 
		/// <summary> append data
		/// 
		/// @param abData    array
		/// @return  this buffer
		/// 
		/// </summary>
		public ByteBuffer Append(byte[] abData)
		{
			return AppendRange(abData, 0, abData.Length);
		}

		/// @~english 
		/// <summary> store data
		/// 
		/// @param abData array
		/// @param uiStartIndex  data source index
		/// @param uiLength end index in data source
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AppendRange(byte[] abData, int uiStartIndex, int uiLength)
		{
			if (abData != null)
			{
				// The third argument is an end index, not a count. Start 2 and length 10 write 8
				// bytes.
				int uiReallyWriteLength = uiLength - uiStartIndex;
				EnsureCapacity(uiReallyWriteLength); // enough length
				IoUtil.CopyArray(abData, uiStartIndex, this.abData_, dwWriteOffset, uiReallyWriteLength);

				dwWriteOffset += uiReallyWriteLength;
			}
			return this;
		}

		/// @~english 
		/// <summary> data append
		/// 
		/// @param value value   
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AppendInt(int value)
		{
			return Append(StringUtil.GT(value));
		}

		/// @~english 
		/// <summary> data append
		/// 
		/// @param value i value   
		/// @param uiLength  length
		/// @return  this buffer</summary>
		public ByteBuffer AppendPair(int value, int uiLength)
		{
			return Append(StringUtil.U(value, uiLength));
		}

		/// @~english 
		/// <summary> append long
		/// 
		/// @param value   value
		/// @return  this buffer
		/// 
		/// </summary>
		public ByteBuffer AppendLong(long value)
		{
			return Append(StringUtil.Dl(value, 8));
		}

		/// @~english 
		/// <summary> data append
		/// 
		/// @param value   value
		/// @return  this buffer
		/// </summary>
		public ByteBuffer AppendByte(byte value)
		{
			EnsureCapacity(1);
			abData_[dwWriteOffset++] = value;
			return this;
		}

		/// @~english  
		/// <remarks>
		/// delete a section data
		/// </remarks>
		/// @param dwStartIndex
		/// @param uiEndIndex
		/// @return
		public ByteBuffer RemoveRange(int dwStartIndex, int uiEndIndex)
		{
			// Out of range or empty ranges are ignored silently. Removing [2,5) from 10 bytes
			// moves bytes 5..9 down to 2 and leaves 7.
			if (0 <= dwStartIndex && dwStartIndex < uiEndIndex && uiEndIndex <= dwWriteOffset)
			{
				IoUtil.CopyArray(abData_, uiEndIndex, abData_, dwStartIndex, dwWriteOffset - uiEndIndex);
				dwWriteOffset -= uiEndIndex - dwStartIndex;
			}
			return this;
		}

		/// @~english 
		/// <summary> remove 
		/// @param dwStartIndex start index
		/// @return  return object
		/// </summary>
		public ByteBuffer Truncate(int dwStartIndex)
		{
			return RemoveRange(dwStartIndex, dwWriteOffset);
		}

		/// @~english 
		/// <summary> Replace target with value,using offset.
		/// 
		/// @param abTarget
		/// @param abValue
		/// @param iOffset
		/// @return
		/// 
		/// </summary>
		public ByteBuffer ReplaceAll(byte[] abTarget, byte[] abValue, int iOffset)
		{
			// An offset at or past the write offset replaces nothing, so an empty buffer is never
			// changed.
			if (0 <= iOffset && iOffset < dwWriteOffset)
				while (true)
				{
					int pos = IndexOfFrom(abTarget, iOffset);
					if (pos == -1) break;
					int end = pos + abTarget.Length;
					int end2 = pos + abValue.Length;
					int diff = end2 - end;

					// A negative diff, when the value is shorter than the target, asks for no
					// growth; the tail move then shrinks the content.
					EnsureCapacity(diff);

					// move data	
					IoUtil.CopyArray(abData_, end, abData_, end2, dwWriteOffset - end);
					// copy data
					IoUtil.CopyArray(abValue, 0, abData_, pos, abValue.Length);

					// Searching resumes after the inserted value, so a value that contains the
					// target is not replaced again.
					iOffset = pos + abValue.Length;
					dwWriteOffset += diff;
				}
			return this;
		}

		/// @~english  
		///  replace target with value ,using default offset 0.
		/// \param abTarget
		/// \param abValue
		/// \return
		public ByteBuffer ReplaceAll(byte[] abTarget, byte[] abValue)
		{
			return ReplaceAll(abTarget, abValue, 0);
		}

		// if need data is small than uiLength . recheck buffer to enough for need length.
		// eg. we need append 1024 length to data . then when call this method . 
		// if data_.length - writeoffset <  1024 . recheckbuffer to enough length. 
		private void EnsureCapacity(int uiLength)
		{
			// need length
			int iSize = dwWriteOffset + uiLength;
			// Growth only happens when the write offset plus the request overflows the array.
			if (this.abData_.Length < iSize)
			{
				// enough length
				int uiNeedSize = iSize + (iSize / 4);
				if (bDynamic)
				{
					// Dynamic growth doubles the current size. 256 with 700 needed becomes 1024. A
					// zero-length array never grows here.
					uiNeedSize = this.abData_.Length;
					while (uiNeedSize < iSize)
					{
						uiNeedSize *= 2;
					}
				}

				byte[] abDataNew = new byte[uiNeedSize];
				// Only the bytes below the write offset are carried over to the new array.
				IoUtil.CopyArray(this.abData_, 0, abDataNew, 0, dwWriteOffset);
				this.abData_ = abDataNew;
				if (bClearMemoryImmediately)
				{
					GC.Collect();
				}
			}
		}

		/// @~english 
		/// <summary> test is head with parameter
		/// @param abHeadData
		/// @return	  
		/// </summary>
		public bool StartsWith(byte[] abHeadData)
		{
			if (dwWriteOffset < abHeadData.Length)
			{
				return false;
			}
			for (int i = 0; i < abHeadData.Length; i++)
			{
				if (this.abData_[i] != abHeadData[i])
				{
					return false;
				}
			}
			return true;
		}

		/// @~english 
		/// <summary> test is head with parameter
		/// @param abHeadData
		/// @return	  
		/// </summary>
		public static bool StartsWith(byte[] abData, byte[] abHeadData)
		{
			if (abData.Length < abHeadData.Length)
			{
				return false;
			}
			for (int i = 0; i < abHeadData.Length; i++)
			{
				if (abData[i] != abHeadData[i])
				{
					return false;
				}
			}
			return true;
		}

		/// @~english 
		/// <summary> test is end with parameter
		/// @param abTailData
		/// @return	  
		/// </summary>
		public static bool EndsWith(byte[] abData, byte[] abTailData)
		{
			if (abData.Length < abTailData.Length)
			{
				return false;
			}
			for (int i = 1; i <= abTailData.Length; i++)
			{
				if (abData[abData.Length - i] != abTailData[abTailData.Length - i])
				{
					return false;
				}
			}
			return true;
		}

		/// @~english 
		/// <summary> test pattern start from offset
		/// @param abData   src data
		/// @param abPattern pattern data
		/// @param uiOffset particalize srcdata  {abdata[offset],abdata[offset+1] ...}
		/// @return	  
		/// </summary>
		public static int IndexOfFrom(byte[] abData, byte[] abPattern, int uiOffset)
		{
			int returnValue = IndexOfWithin(abData, abPattern, uiOffset, abData.Length);
			return returnValue;
		}

		/// @~english 
		/// <summary> test pattern start from offset,with max size
		/// @param abData   src data
		/// @param abPattern pattern data
		/// @param uiOffset particalize srcdata  {abdata[offset],abdata[offset+1] ...}
		/// @param uiMaxSearchSize max size
		/// @return	  
		/// </summary>
		public static int IndexOfWithin(byte[] abData, byte[] abPattern, int uiOffset, int uiMaxSearchSize)
		{

			// max searchsize
			int uiMaxSearchSizeQ = uiMaxSearchSize - abPattern.Length + 1;

			// An empty pattern never matches and returns -1 rather than 0.
			if (abPattern.Length == 0 || uiMaxSearchSizeQ < 0)
			{
				return -1;
			}

			byte atemp = abPattern[0];
			int iReallyOffset = uiOffset;
			int iLengthCount;

			while (iReallyOffset < uiMaxSearchSizeQ)
			{
				if (abData[iReallyOffset] == atemp)
				{
					//test pattern
					for (iLengthCount = 1; iLengthCount < abPattern.Length; iLengthCount++)
					{
						if (abData[iReallyOffset + iLengthCount] != abPattern[iLengthCount])
						{
							break;
						}
					}
					if (iLengthCount == abPattern.Length)
					{
						return iReallyOffset;
					}
				}
				// match next
				iReallyOffset++;
			}
			return -1;
		}

		/// @~english 
		/// <summary> test pattern start from offset
		/// @param abData   src data
		/// @param abPattern pattern data
		/// @return	  
		/// </summary>
		public static int IndexOf(byte[] abData, byte[] abPattern)
		{
			return IndexOfWithin(abData, abPattern, 0, abData.Length);
		}

		/// @~english 
		/// <summary> start from offset,implement position count
		/// 
		/// @param abPattern pattern for search
		/// @param uiStartIndex offset
		/// @return return value	
		/// 
		/// </summary>
		public int IndexOfFrom(byte[] abPattern, int uiStartIndex)
		{
			return IndexOfWithin(abData_, abPattern, uiStartIndex, dwWriteOffset);
		}

		/// @~english 
		/// <summary> start from offset,implement position count
		/// 
		/// @param abPattern pattern for search
		/// @param uiStartIndex offset
		/// @return return value	
		/// 
		/// </summary>
		public int IndexOfWithin(byte[] abPattern, int uiStartIndex, int uiMaxSearchSize)
		{
			return IndexOfWithin(abData_, abPattern, uiStartIndex, uiMaxSearchSize);
		}

		/// @~english 
		/// <summary> same as index(abPattern,0)
		/// @param abPattern
		/// @return
		/// 
		/// </summary>
		public int IndexOf(byte[] abPattern)
		{
			return IndexOfWithin(abData_, abPattern, 0, dwWriteOffset);
		}

		/// @~english 
		/// <summary> search pattern backwards from offset
		/// @param abData   src data
		/// @param abPattern pattern data
		/// @param uiOffset particalize srcdata  {abdata[offset],abdata[offset+1] ...}
		/// @return	  
		/// </summary>
		public static int LastIndexOfWithin(byte[] abData, byte[] abPattern, int uiOffset, int uiMinIndex)
		{
			// The offset is an index of the last byte. It moves back so the whole pattern fits
			// from the start position.
			uiOffset -= abPattern.Length - 1;
			if (uiOffset < 0)
			{
				return -1;
			}
			byte atemp = abPattern[0];
			int iReallyOffset = uiOffset;
			int iLengthCount;

			// The minimum index is exclusive, so callers pass -1 to include position 0.
			while (iReallyOffset > uiMinIndex)
			{
				if (abData[iReallyOffset] == atemp)
				{
					//test pattern
					for (iLengthCount = 1; iLengthCount < abPattern.Length; iLengthCount++)
					{
						if (abData[iReallyOffset + iLengthCount] != abPattern[iLengthCount])
						{
							break;
						}
					}
					if (iLengthCount == abPattern.Length)
					{
						return iReallyOffset;
					}
				}
				// match next
				iReallyOffset--;
			}
			return -1;
		}

		/// @~english 
		/// <summary> search pattern backwards from end
		/// @param abData   src data
		/// @param abPattern pattern data
		/// @return	  
		/// </summary>
		public static int LastIndexOf(byte[] abData, byte[] abPattern)
		{
			return LastIndexOfWithin(abData, abPattern, abData.Length - 1, -1);
		}

		/// @~english 
		/// <summary>return -1 if not find
		/// 
		/// @param abPattern
		/// @return
		/// 
		/// </summary>
		public int LastIndexOf(byte[] abPattern)
		{
			return LastIndexOfWithin(abData_, abPattern, dwWriteOffset - 1, -1);
		}

		/// @~english 
		/// <summary> search data character
		/// 
		/// @param uiOffset   index		
		/// @return byte value
		/// </summary>
		public byte GetByte(int uiOffset)
		{
			return abData_[uiOffset];
		}

		/// @~english 
		/// <summary> get buffer
		/// </summary>
		public byte[] ToArray()
		{
			// Returns a copy of the content only; later writes do not affect it.
			byte[] ab = new byte[dwWriteOffset];
			IoUtil.CopyArray(abData_, 0, ab, 0, dwWriteOffset);
			return ab;
		}

		/// @~english 
		/// <summary> get buffer
		/// </summary>
		public byte[] Slice(int uiStartIndex, int uiEndIndex)
		{
			byte[] ab = new byte[uiEndIndex - uiStartIndex];
			IoUtil.CopyArray(abData_, uiStartIndex, ab, 0, uiEndIndex - uiStartIndex);
			return ab;
		}

		/// @~english 
		/// <summary> get buffer 
		/// </summary>
		public byte[] SliceFrom(int uiStartIndex)
		{
			return Slice(uiStartIndex, dwWriteOffset);
		}

		/// @~english 
		/// <summary> get buffer length
		/// </summary>
		public int GetLength()
		{
			return dwWriteOffset;
		}

		/// @~english 
		/// <summary> get buffer array
		/// </summary>
		public byte[] GetBuffer()
		{
			// Returns the live backing array, which can be longer than GetLength and is replaced
			// when the buffer grows.
			return abData_;
		}

		/// @~english 
		/// <summary> test equals between 2 arrays
		/// 
		/// @param src array
		/// @param dest array
		/// 
		/// @return boolean
		/// </summary>
		public static bool ContentEquals(byte[] abA, byte[] abB)
		{
			if (abA == null || abB == null || abA.Length != abB.Length)
			{
				return false;
			}
			for (int i = 0; i < abA.Length; i++)
			{
				if (abA[i] != abB[i])
				{
					return false;
				}
			}
			return true;
		}

		/// @~english 
		/// <summary> test equals between 2 arrays
		/// 
		/// @param src array
		/// @param dest array
		/// @param srcOffset
		/// @param destOffset
		/// @param length
		/// 
		/// @return boolean
		/// </summary>
		public static bool RangeEquals(byte[] abA, int iSrcOffset, byte[] abB, int iDestOffset, int iLength)
		{
			if (abA == null || abB == null)
			{
				return false;
			}
			if (iSrcOffset < 0)
			{
				iSrcOffset = 0;
			}
			if (iDestOffset < 0)
			{
				iDestOffset = 0;
			}
			// invalid parameter
			if (((abA.Length - iSrcOffset) < iLength) || ((abB.Length - iDestOffset) < iLength))
			{
				return false;
			}

			for (int i = 0; i < iLength; i++)
			{
				if (abA[iSrcOffset + i] != abB[iDestOffset + i])
				{
					return false;
				}
			}
			return true;
		}

		/// @~english 
		/// <summary> convert data to string 
		/// @return  string
		/// </summary>
		public string ToDefaultText()
		{
			return StringUtil.ww(abData_, 0, dwWriteOffset);
		}

		/// @~english 
		/// <summary> convert data to string 
		/// 
		/// @param uiStartIndex index for data in source data array
		/// @param uiLength end index	  
		/// @return  string
		/// </summary>
		public string SliceText(int uiStartIndex, int uiLength)
		{
			// The second argument is an end index. The length passed on is end minus start.
			return StringUtil.M(abData_, uiStartIndex, uiLength - uiStartIndex, sCharsetName);
		}

		/// @~english 
		/// <summary> convert data to string 
		/// 
		/// @return  string
		/// </summary>
		public String ToText()
		{
			String returnValue = StringUtil.M(abData_, 0, dwWriteOffset, sCharsetName);
			return returnValue;
		}

		//*****************************************************************************
		// attribute
		//*****************************************************************************

		// the data array. default length is 256
		private byte[] abData_;

		// the writeable offset
		private int dwWriteOffset = 0;

		//the whole length of buffer
		private int uiCapacity_;

		// is dynamic reset memory
		private bool bDynamic = false;

		// charset
		private string sCharsetName = StringUtil.v().WebName;

		// if need clear memory immediately
		private bool bClearMemoryImmediately = false;
	}
}
