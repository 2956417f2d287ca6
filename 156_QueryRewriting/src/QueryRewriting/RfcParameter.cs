/*
 * Describes one parameter: its name, type code, maximum length, decimals, buffer offset, mode and
 * unicode flag, with its value as bytes in Data and an optional logged Text. ConvertAndStore sets
 * the metadata through Initialize and then turns an incoming raw buffer into Data according to the
 * type code. SetBytes and its wrappers check an outgoing value against the type code before
 * copying it into Data.
 */
using System;

namespace QueryRewriting
{
    internal class RfcParameter
    {
        public int TypeCode;
        public int MaxLength;
        public int Decimals;
        public int BufferOffset;
        public int Mode;
        public int Index;
        public bool IsUnicode;
        public string Name = "";
        public byte[] Data = new byte[0];
        public string Text = "";

        public RfcParameter()
        {
            Name = "";
            TypeCode = 0;
            MaxLength = 0;
            Decimals = 0;
            IsUnicode = false;
            BufferOffset = 0;
            Mode = 0;
        }

        public RfcParameter(string name, int maxLength, int typeCode, int decimals, int bufferOffset, int mode, bool isUnicode)
        {
            Initialize(name, maxLength, typeCode, decimals, bufferOffset, mode, isUnicode);
        }

        /// <summary>
        /// Initialize sets Index to -1 and does not touch Data or Text, so both keep their earlier
        /// contents.
        /// </summary>
        public int Initialize(string name, int maxLength, int typeCode, int decimals, int bufferOffset, int mode, bool isUnicode)
        {
            Name = name;
            TypeCode = typeCode;
            MaxLength = maxLength;
            Decimals = decimals;
            BufferOffset = bufferOffset;
            IsUnicode = isUnicode;
            Index = -1;
            Mode = mode;
            return 0;
        }

        public int ConvertAndStore(string name, int maxLength, int typeCode, int decimals, int bufferOffset, int mode, bool isUnicode, byte[] buffer, int length, RfcClient client, bool convert)
        {
            Initialize(name, maxLength, typeCode, decimals, bufferOffset, mode, isUnicode);
            // A zero length returns after the metadata is updated, and Data keeps its previous
            // value.
            if (length == 0)
            {
                return 0;
            }
            if (!convert)
            {
                // Without conversion, Data refers to the caller's array itself, so later changes
                // to buffer also show through Data.
                Data = buffer;
                return 0;
            }
            if (typeCode == 8)
            {
                // Decimals is passed as the byte-order argument and IsUnicode as keepHalves, so a
                // Decimals of 1 triggers swapping. Any length other than 4 leaves Data unchanged.
                if (length == 4)
                {
                    Data = EncodingHelper.H(ByteConverter.ReadInt32(buffer, Decimals, IsUnicode).ToString());
                }
                return 0;
            }
            if (typeCode == 9)
            {
                if (length == 2)
                {
                    Data = EncodingHelper.H(ByteConverter.ReadInt16(buffer, Decimals, IsUnicode).ToString());
                }
                return 0;
            }
            if (typeCode == 10)
            {
                if (length == 1)
                {
                    Data = EncodingHelper.H(ByteConverter.ReadByte(buffer).ToString());
                }
                return 0;
            }
            if (typeCode == 7)
            {
                if (length == 8)
                {
                    // Convert.ToString(double) uses the current culture, so the decimal separator
                    // depends on the thread's culture.
                    Data = EncodingHelper.W(Convert.ToString(ByteConverter.ReadDouble(buffer)));
                }
                return 0;
            }
            if (typeCode == 0 || typeCode == 29 || typeCode == 28 || typeCode == 1 || typeCode == 3)
            {
                // The cast throws InvalidCastException if client is not an RfcConnection. Text is
                // filled only when IsProcessLogged is true.
                RfcConnection connection = (RfcConnection)(object)client;
                bool logged = connection.IsProcessLogged();
                if (IsUnicode)
                {
                    // Unicode values lose their trailing UTF-16 spaces before they are decoded and
                    // passed to EncodingHelper.W.
                    buffer = ByteConverter.TrimTrailingNullPairs(buffer, length);
                    string text = ByteConverter.BytesToString(buffer, 0, buffer.Length, true);
                    if (logged)
                    {
                        Text = text;
                    }
                    Data = EncodingHelper.W(text);
                }
                else
                {
                    // A non-negative maxLength shorter than length limits the buffer first. The
                    // space trim then works on the whole buffer.Length, not on length.
                    if (maxLength >= 0 && maxLength < length)
                    {
                        buffer = ArrayHelper.N(buffer, 0, maxLength);
                    }
                    Data = ByteConverter.TrimTrailingSpaceBytes(buffer);
                    if (logged)
                    {
                        Text = EncodingHelper.E(Data);
                    }
                }
                return 0;
            }
            if (typeCode == 6)
            {
                string digits = ByteConverter.BytesToString(buffer, 0, length, IsUnicode);
                // The Length > 1 test stops the loop at a single character, so input made only of
                // zeros still keeps one character.
                while (digits.StartsWith("0") && digits.Length > 1)
                {
                    digits = StringHelper.N(digits, 1);
                }
                Data = EncodingHelper.W(digits);
                return 0;
            }
            if (typeCode == 2)
            {
                byte[] converted = new byte[128];
                // All 128 bytes of converted are decoded whatever UV writes, and Trim then removes
                // the surrounding white space.
                client.UV(buffer, buffer.Length, BufferOffset, converted, 128);
                string number = ByteConverter.BytesToString(converted, 0, 128, IsUnicode);
                number = number.Trim();
                Data = EncodingHelper.W(number);
                return 0;
            }
            // At most maxLength bytes are copied when maxLength is non-negative: length 10 with
            // maxLength 6 copies 6, and maxLength -1 copies all 10.
            Data = ArrayHelper.N(buffer, 0, maxLength >= 0 && length > maxLength ? maxLength : length);
            return 0;
        }

        public string GetName()
        {
            return Name;
        }

        public int GetNameLength()
        {
            return Name.Length;
        }

        public int GetTypeCode()
        {
            return TypeCode;
        }

        public int GetMaxLength()
        {
            return MaxLength;
        }

        public int GetMode()
        {
            return Mode;
        }

        public int GetBufferOffset()
        {
            return BufferOffset;
        }

        public int GetIndex()
        {
            return Index;
        }

        public int SetIndex(int index)
        {
            Index = index;
            return 0;
        }

        public byte[] GetData()
        {
            return Data;
        }

        public string GetDataText()
        {
            return EncodingHelper.E(Data);
        }

        public string GetText()
        {
            return Text;
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public int SetBytes(byte[] value)
        {
            int length = value.Length;
            if (length == 0)
            {
                // An empty value skips every type check.
                Data = ArrayHelper.N(value, 0, length);
                return 0;
            }
            int typeCode = GetTypeCode();
            switch (typeCode)
            {
                case 8:
                case 9:
                case 10:
                    // The integer types accept only ASCII digits and '+', '-' or '/'. "-12"
                    // passes, while "1.5" throws at '.'.
                    foreach (byte b in value)
                    {
                        if (b != 43 && b != 45 && b != 47)
                        {
                            if (!(b >= 48 && b <= 57))
                            {
                                throw new DataException(-1, "This column may only contain integer data.");
                            }
                        }
                    }
                    break;
                case 2:
                case 7:
                    break;
                case 23:
                case 24:
                    break;
                case 5:
                    break;
                case 1:
                case 3:
                case 51:
                    break;
                default:
                    // Character types 0, 28, 29 and 30 have no length check. Any other unlisted
                    // type code throws when the value is longer than a non-negative MaxLength.
                    bool isCharacter = typeCode == 0 || typeCode == 28 || typeCode == 29 || typeCode == 30;
                    if (!isCharacter)
                    {
                        if (MaxLength >= 0 && length > MaxLength)
                        {
                            throw new DataException(-1, "Value exceeds maximum length for this column.");
                        }
                    }
                    break;
            }
            Data = ArrayHelper.N(value, 0, length);
            return 0;
        }

        public int SetString(string value)
        {
            return SetBytes(EncodingHelper.W(value));
        }

        public int SetStringLimited(string value, int limit)
        {
            return SetBytes(EncodingHelper.W(value));
        }

        public int SetBytesRange(byte[] value, int offset, int count)
        {
            // The range is cut out with ArrayHelper.N first, so the type checks see only those
            // bytes.
            return SetBytes(ArrayHelper.N(value, offset, count));
        }
    }
}
