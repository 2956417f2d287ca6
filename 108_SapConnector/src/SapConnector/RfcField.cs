/*
 * Describes one field or column: its name, numeric type code, length, precision, buffer size,
 * scale, Unicode flag and position index, together with its value. The value is kept as a byte
 * array and, optionally, as a separate string. FillValue takes raw native data plus the metadata
 * and, when asked to convert, turns it into text bytes according to the type code. SetValueBytes
 * and its two wrappers check the incoming value against the type code and the length, then store a
 * copy. SetMetadata sets the index back to -1 each time, so SetIndex has to be called after it or
 * after FillValue.
 */
using System;

namespace SapConnector
{
	
	
	
	internal sealed class RfcField:RfcParamBase
	{
		public int dataType;
		public int length;
		public int precision;
		public int bufferSize;
		public int scale;
		public int index;
		public bool isUnicode;
		public string name = "";
		public byte[] valueBytes = new byte[0];
		public string stringValue = "";
		/// <summary>
		/// Unlike SetMetadata, this constructor leaves index at 0 rather than -1.
		/// </summary>
		public RfcField()
		{
			name = "";
			dataType = 0;
			length = 0;
			precision = 0;
			isUnicode = false;
			bufferSize = 0;
			scale = 0;
		}
		public RfcField(string fieldName, int fieldLength, int fieldType, int fieldPrecision, int fieldBufferSize, int fieldScale, bool unicode)
		{
			this.SetMetadata(fieldName, fieldLength, fieldType, fieldPrecision, fieldBufferSize, fieldScale, unicode);
		}
		public int SetMetadata(string fieldName, int fieldLength, int fieldType, int fieldPrecision, int fieldBufferSize, int fieldScale, bool unicode)
		{
			this.name = fieldName;
			this.dataType = fieldType;
			this.length = fieldLength;
			this.precision = fieldPrecision;
			this.bufferSize = fieldBufferSize;
			this.isUnicode = unicode;
			this.index = - 1;
			this.scale = fieldScale;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Metadata is always replaced first. Empty data returns at once and keeps whatever
		/// valueBytes held before. With convert false, the caller's array itself is stored, not a
		/// copy, so later changes to it show through.
		/// </summary>
		public int FillValue(string fieldName, int fieldLength, int fieldType, int fieldPrecision, int fieldBufferSize, int fieldScale, bool unicode, byte[] data, RfcNativeBinding binding, bool convert)
		{
			this.SetMetadata(fieldName, fieldLength, fieldType, fieldPrecision, fieldBufferSize, fieldScale, unicode);
			int dataSize = data.Length;
			if (dataSize == 0)
			{
				return 0;
			}
			if (!convert)
			{
				this.valueBytes = data;
				return 0;
			}
			// Numeric type codes 8, 9, 10 and 7 each need an exact byte count (4, 2, 1 and 8). Any
			// other size returns 0 and keeps the previous value unchanged.
			if (fieldType == 8)
			{
				if (dataSize != 4)
				{
					return 0;
				}
				this.valueBytes = BufferHelper.IB(System.Convert.ToString(NativeConvert.ReadInt32(data, precision, this.isUnicode)));
				return 0;
			}
			if (fieldType == 9)
			{
				if (dataSize != 2)
				{
					return 0;
				}
				this.valueBytes = BufferHelper.IB(System.Convert.ToString(NativeConvert.ReadInt16(data, precision, this.isUnicode)));
				return 0;
			}
			if (fieldType == 10)
			{
				if (dataSize != 1)
				{
					return 0;
				}
				this.valueBytes = BufferHelper.IB(System.Convert.ToString(NativeConvert.ReadByte(data)));
				return 0;
			}
			if (fieldType == 7)
			{
				if (dataSize != 8)
				{
					return 0;
				}
				this.valueBytes = BufferHelper.Id(System.Convert.ToString(NativeConvert.ReadDouble(data)));
				return 0;
			}
			// Text-like type codes need binding to actually be an RfcConnection; the cast throws
			// InvalidCastException otherwise. stringValue is filled only when the connection asks
			// for column strings, and it keeps the text before trailing spaces are trimmed.
			if (fieldType == 0 || fieldType == 29 || fieldType == 28 || fieldType == 1 || fieldType == 3)
			{
				RfcConnection connection = (RfcConnection) ((System.Object) binding);
				bool includeColumnStr = connection.GetIncludeColumnStr();
				if (this.isUnicode)
				{
					System.String str = NativeConvert.DecodeString(data, 0, dataSize, this.isUnicode);
					if (includeColumnStr)
					{
						this.stringValue = str;
					}
					this.valueBytes = BufferHelper.Id(NativeConvert.TrimEndWhitespace(str));
				}
				else
				{
					// A non-negative fieldLength caps the bytes kept. For example, with
					// fieldLength 5 and the 8 bytes "AB      ", the value is cut to "AB   " and
					// then trimmed to "AB".
					if (fieldLength >= 0)
					{
						data = BufferHelper.M(data, 0, ((dataSize > fieldLength)?fieldLength:dataSize));
					}
					if (includeColumnStr)
					{
						this.stringValue = BufferHelper.U(data);
					}
					this.valueBytes = NativeConvert.TrimTrailingSpaceBytes(data);
				}
			}
			else if (fieldType == 6)
			{
				// Leading zeros are stripped but at least one character is kept: "000120" becomes
				// "120" and "000" becomes "0".
				System.String str = NativeConvert.DecodeString(data, 0, dataSize, this.isUnicode);
				while (str.StartsWith("0") && str.Length > 1)
				{
					str = BufferHelper.WW(str, 1);
				}
				this.valueBytes = BufferHelper.Id(str);
			}
			else if (fieldType == 2)
			{
				// binding.d writes its result into a fixed 128-byte buffer, and all 128 bytes are
				// decoded.
				byte[] converted = new byte[128];
				binding.d(data, data.Length, bufferSize, converted, 128);
				System.String text = NativeConvert.DecodeString(converted, 0, 128, this.isUnicode);
				text.Trim();
				this.valueBytes = BufferHelper.Id(text);
			}
			else
			{
				// Any other type code stores a copy, truncated to fieldLength when that is
				// non-negative.
				this.valueBytes = BufferHelper.M(data, 0, ((fieldLength >= 0 && dataSize > fieldLength)?fieldLength:dataSize));
			}
			return 0;
		}
		public string GetName()
		{
			string result = this.name;
			return result;
		}
		public int GetNameLength()
		{
			int result = this.name.Length;
			return result;
		}
		public int GetDataType()
		{
			int result = this.dataType;
			return result;
		}
		public int GetLength()
		{
			int result = this.length;
			return result;
		}
		public int GetScale()
		{
			int result = this.scale;
			return result;
		}
		public int GetBufferSize()
		{
			int result = this.bufferSize;
			return result;
		}
		public int GetIndex()
		{
			int result = this.index;
			return result;
		}
		public int SetIndex(int value)
		{
			this.index = value;
			int result = 0;
			return result;
		}
		public byte[] GetValueBytes()
		{
			byte[] result = this.valueBytes;
			return result;
		}
		public string GetValueText()
		{
			string result = BufferHelper.U(this.valueBytes);
			return result;
		}
		public string GetStringValue()
		{
			string result = this.stringValue;
			return result;
		}
		public void SetStringValue(string value)
		{
			this.stringValue = value;
		}
		/// <summary>
		/// An empty value is stored as an empty copy without any type check. Every other value is
		/// checked first and then copied, so later changes to the caller's array do not affect the
		/// field.
		/// </summary>
		public int SetValueBytes(byte[] value)
		{
			int valueSize = value.Length;
			if (valueSize == 0)
			{
				this.valueBytes = BufferHelper.M(value, 0, valueSize);
				return 0;
			}
			int pos = 0;
			switch (this.GetDataType())
			{
				
				// Integer codes accept one optional leading '+' or '-' (43 or 45), then only ASCII
				// digits 48 to 57. "-42" passes and "4.2" throws. A lone sign also passes, because
				// nothing is left to check after it.
				case 8: 
				case 9: 
				case 10: 
				{
					pos = 0;
					if (value[pos] == 43 || value[pos] == 45)
					{
						pos++;
					}
					while (pos < valueSize)
					{
						if (value[pos] < 48 || value[pos] > 57)
						{
							throw new RfcException(- 1, "This column may only contain integer data.");
						}
						pos++;
					}
					break;
				}
				
				// Type codes 2, 7 and 5 are stored without content or length checks.
				case 2: 
				case 7: 
					break;
				
				case 5: 
					break;
				
				default: 
				{
					// A negative length means no limit; otherwise a value longer than length bytes
					// is rejected before anything is stored.
					if (this.length >= 0 && valueSize > this.length)
					{
						throw new RfcException(- 1, "Value exceeds maximum length for this column.");
					}
					break;
				}
				
			}
			this.valueBytes = BufferHelper.M(value, 0, valueSize);
			return 0;
		}
		/// <summary>
		/// Converts the text to bytes with Id and sends it through the same checks as
		/// SetValueBytes.
		/// </summary>
		public int SetValueText(string value, int size)
		{
			int result = this.SetValueBytes(BufferHelper.Id(value));
			return result;
		}
		/// <summary>
		/// Copies only count bytes starting at offset, then checks and stores that slice.
		/// </summary>
		public int SetValueRange(byte[] value, int offset, int count)
		{
			int result = this.SetValueBytes(BufferHelper.M(value, offset, count));
			return result;
		}
	}
}
