/*
 * Describes one field of an RFC record (name, type code, length, decimals, offset, alignment,
 * binary flag) and holds its current value as raw bytes, optionally with a kept text copy.
 * LoadValue sets the descriptor and then converts incoming bytes by type code. Fixed-size numbers
 * become decimal text, character types are decoded or trimmed, type 6 is reworked while it starts
 * with '0', type 2 goes through connection.ConvertCharToBcd, and other types keep a slice of the
 * bytes. SetRawValue is the write path in the other direction: it validates integer types and
 * length limits before storing. SetTextValue and SetRawSlice both go through it.
 */
using System;
using System.Runtime.CompilerServices;

namespace SapConnector
{
    internal sealed class RfcField : IRecordSource
    {
        public string name = "";
        public int dataType = 0;
        public int length = 0;
        public int decimals = 0;
        public int offset = 0;
        public int alignment = 0;
        public int index = 0;
        public bool isBinary = false;
        /// <summary>
        /// Starts as an empty array. LoadValue leaves it untouched when data is empty or a fixed
        /// numeric size does not match, so an earlier value survives those cases.
        /// </summary>
        public byte[] rawValue = new byte[0];

        /// <summary>
        /// LoadValue fills this only for character types, and only when the connection's
        /// GetIncludeColumnStr() is true; otherwise the earlier text stays.
        /// </summary>
        public string stringValue = "";

        /// <summary>
        /// Leaves index at its initializer 0, whereas SetDescriptor sets it to -1.
        /// </summary>
        public RfcField()
        {
            this.name = "";
            this.dataType = 0;
            this.length = 0;
            this.decimals = 0;
            this.isBinary = false;
            this.offset = 0;
            this.alignment = 0;
        }

        public RfcField(string fieldName, int fieldLength, int fieldType, int fieldDecimals, int fieldOffset, int fieldAlignment, bool binary)
        {
            this.SetDescriptor(fieldName, fieldLength, fieldType, fieldDecimals, fieldOffset, fieldAlignment, binary);
        }

        /// <summary>
        /// Sets index to -1 on every call, so re-describing a field through LoadValue discards any
        /// index given by SetIndex. Returns 0.
        /// </summary>
        public int SetDescriptor(string fieldName, int fieldLength, int fieldType, int fieldDecimals, int fieldOffset, int fieldAlignment, bool binary)
        {
            this.name = fieldName;
            this.dataType = fieldType;
            this.length = fieldLength;
            this.decimals = fieldDecimals;
            this.offset = fieldOffset;
            this.isBinary = binary;
            this.index = -1;
            this.alignment = fieldAlignment;
            int result = 0;
            return result;
        }

        /// <summary>
        /// Every path returns 0, so the outcome shows only in rawValue and stringValue. The
        /// descriptor is replaced first, even when data is empty. With convert false, the caller's
        /// array itself is stored by reference, so later changes to it show up in rawValue.
        /// </summary>
        public int LoadValue(string fieldName, int fieldLength, int fieldType, int fieldDecimals, int fieldOffset, int fieldAlignment, bool binary, byte[] data, RfcConnection2 connection, bool convert)
        {
            this.SetDescriptor(fieldName, fieldLength, fieldType, fieldDecimals, fieldOffset, fieldAlignment, binary);
            int size = data.Length;
            bool flag = size == 0;
            int result;
            if (flag)
            {
                result = 0;
            }
            else
            {
                flag = !convert;
                if (flag)
                {
                    this.rawValue = data;
                    result = 0;
                }
                else
                {
                    // Fixed-size numbers need an exact byte count: type 8 needs 4, 9 needs 2, 10
                    // needs 1 and 7 needs 8. Any other size returns 0 with rawValue unchanged. The
                    // number is read with MarshalHelper, turned into decimal text and passed
                    // through CertificateEncoder into rawValue. Types 8 and 9 also pass decimals
                    // and isBinary to the reader.
                    flag = (fieldType == 8);
                    if (flag)
                    {
                        flag = (size == 4);
                        if (flag)
                        {
                            this.rawValue = CertificateEncoder.vP("" + MarshalHelper.ReadInt32(data, this.decimals, this.isBinary));
                            result = 0;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    else
                    {
                        flag = (fieldType == 9);
                        if (flag)
                        {
                            flag = (size == 2);
                            if (flag)
                            {
                                this.rawValue = CertificateEncoder.vP("" + MarshalHelper.ReadInt16(data, this.decimals, this.isBinary));
                                result = 0;
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        else
                        {
                            flag = (fieldType == 10);
                            if (flag)
                            {
                                flag = (size == 1);
                                if (flag)
                                {
                                    this.rawValue = CertificateEncoder.vP("" + MarshalHelper.ReadByte(data));
                                    result = 0;
                                }
                                else
                                {
                                    result = 0;
                                }
                            }
                            else
                            {
                                flag = (fieldType == 7);
                                if (flag)
                                {
                                    flag = (size == 8);
                                    if (flag)
                                    {
                                        // Convert.ToString(double) formats with the current
                                        // culture, so the decimal separator in the stored text
                                        // follows the thread's culture.
                                        this.rawValue = CertificateEncoder.vw(System.Convert.ToString(MarshalHelper.ReadDouble(data)));
                                        result = 0;
                                    }
                                    else
                                    {
                                        result = 0;
                                    }
                                }
                                else
                                {
                                    // Type codes 0, 29, 28, 1 and 3 are handled as text; what is
                                    // stored depends on isBinary and on the connection's
                                    // column-text flag.
                                    bool isCharType = fieldType == 0 || fieldType == 29 || fieldType == 28 || fieldType == 1 || fieldType == 3;
                                    flag = isCharType;
                                    if (flag)
                                    {
                                        // The cast through object requires connection to be an
                                        // RfcConnection at runtime; any other RfcConnection2
                                        // throws InvalidCastException here.
                                        RfcConnection rfcConnection = (RfcConnection)(object)connection;
                                        bool keepText = rfcConnection.GetIncludeColumnStr();
                                        flag = this.isBinary;
                                        if (flag)
                                        {
                                            // With isBinary set, MarshalHelper.DecodeString
                                            // decodes the whole buffer. The untrimmed text goes
                                            // into stringValue, and rawValue is built from the
                                            // text after TrimTrailingSpaces.
                                            string text = MarshalHelper.DecodeString(data, 0, size, this.isBinary);
                                            flag = keepText;
                                            if (flag)
                                            {
                                                this.stringValue = text;
                                            }
                                            this.rawValue = CertificateEncoder.vw(MarshalHelper.TrimTrailingSpaces(text));
                                        }
                                        else
                                        {
                                            // A negative fieldLength means no limit. Otherwise the
                                            // count given to CertificateEncoder.P is the smaller
                                            // of size and fieldLength; for example, 12 bytes
                                            // against a length of 10 gives 10. Both the kept text
                                            // and rawValue work from that result, rawValue after
                                            // TrimTrailingBlanks.
                                            flag = (fieldLength >= 0);
                                            if (flag)
                                            {
                                                data = CertificateEncoder.P(data, 0, (size > fieldLength) ? fieldLength : size);
                                            }
                                            flag = keepText;
                                            if (flag)
                                            {
                                                this.stringValue = CertificateEncoder.vG(data);
                                            }
                                            this.rawValue = MarshalHelper.TrimTrailingBlanks(data);
                                        }
                                        result = 0;
                                    }
                                    else
                                    {
                                        flag = (fieldType == 6);
                                        if (flag)
                                        {
                                            string digits = MarshalHelper.DecodeString(data, 0, size, this.isBinary);
                                            // The Length > 1 test stops the loop at a single
                                            // character, so a lone "0" is never passed to qq.
                                            while (digits.StartsWith("0") && digits.Length > 1)
                                            {
                                                digits = CertificateEncoder.qq(digits, 1);
                                            }
                                            this.rawValue = CertificateEncoder.vw(digits);
                                            result = 0;
                                        }
                                        else
                                        {
                                            flag = (fieldType == 2);
                                            if (flag)
                                            {
                                                // A fixed 128-byte buffer receives the output of
                                                // connection.ConvertCharToBcd, which is called with
                                                // the whole input and this field's offset. All 128
                                                // bytes are decoded, and Trim() removes surrounding
                                                // whitespace before the text is stored.
                                                byte[] converted = new byte[128];
                                                connection.ConvertCharToBcd(data, data.Length, this.offset, converted, 128);
                                                string number = MarshalHelper.DecodeString(converted, 0, 128, this.isBinary);
                                                number = number.Trim();
                                                this.rawValue = CertificateEncoder.vw(number);
                                                result = 0;
                                            }
                                            else
                                            {
                                                // Any other type keeps the bytes as given, with the
                                                // count capped at fieldLength when fieldLength is
                                                // non-negative and smaller than size.
                                                this.rawValue = CertificateEncoder.P(data, 0, (fieldLength >= 0 && size > fieldLength) ? fieldLength : size);
                                                result = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        public string GetName()
        {
            string value = this.name;
            return value;
        }

        public int GetNameLength()
        {
            int value = this.name.Length;
            return value;
        }

        public int GetDataType()
        {
            int value = this.dataType;
            return value;
        }

        public int GetLength()
        {
            int value = this.length;
            return value;
        }

        public int GetAlignment()
        {
            int value = this.alignment;
            return value;
        }

        public int GetOffset()
        {
            int value = this.offset;
            return value;
        }

        public int GetIndex()
        {
            int value = this.index;
            return value;
        }

        public int SetIndex(int value)
        {
            this.index = value;
            int result = 0;
            return result;
        }

        public byte[] GetRawValue()
        {
            byte[] value = this.rawValue;
            return value;
        }

        /// <summary>
        /// Builds the text from rawValue with CertificateEncoder.vG. LoadValue uses the same call
        /// for the kept text of non-binary character fields.
        /// </summary>
        public string GetText()
        {
            string value = CertificateEncoder.vG(this.rawValue);
            return value;
        }

        public string GetStringValue()
        {
            string value = this.stringValue;
            return value;
        }

        public void SetStringValue(string value)
        {
            this.stringValue = value;
        }

        /// <summary>
        /// Returns 0 whenever it stores. Invalid input throws RfcException2 with code -1 before
        /// rawValue is touched. An empty array skips every type check.
        /// </summary>
        public int SetRawValue(byte[] value)
        {
            int size = value.Length;
            bool invalid = size == 0;
            int result;
            if (invalid)
            {
                this.rawValue = CertificateEncoder.P(value, 0, size);
                result = 0;
            }
            else
            {
                int position;
                switch (this.GetDataType())
                {
                    // Integer types 8, 9 and 10 accept an optional leading '+' or '-' (ASCII 43
                    // and 45) followed only by ASCII digits 48 to 57. For example, "-42" passes
                    // and "4.2" throws at the '.'. The number is not checked against the type's
                    // size.
                    case 8:
                    case 9:
                    case 10:
                        position = 0;
                        invalid = (value[position] == 43 || value[position] == 45);
                        if (invalid)
                        {
                            position++;
                        }
                        while (position < size)
                        {
                            invalid = (value[position] < 48 || value[position] > 57);
                            if (invalid)
                            {
                                throw new RfcException2(-1, "This column may only contain integer data.");
                            }
                            position++;
                        }
                        break;
                    // Types 2, 5 and 7 are stored with neither a content check nor a length check.
                    case 2:
                    case 5:
                    case 7:
                        break;
                    default:
                        // Other types throw when a non-negative length is exceeded; for example,
                        // length 10 rejects 11 bytes. A negative length means no limit.
                        invalid = (this.length >= 0 && size > this.length);
                        if (invalid)
                        {
                            throw new RfcException2(-1, "Value exceeds maximum length for this column.");
                        }
                        break;
                }
                this.rawValue = CertificateEncoder.P(value, 0, size);
                result = 0;
            }
            return result;
        }

        public int SetTextValue(string text, int reserved)
        {
            // The bytes from CertificateEncoder.vw pass through SetRawValue, so text input gets
            // the same type and length checks as raw input.
            int result = this.SetRawValue(CertificateEncoder.vw(text));
            return result;
        }

        public int SetRawSlice(byte[] source, int start, int count)
        {
            // The slice returned by CertificateEncoder.P is what gets validated and stored.
            int result = this.SetRawValue(CertificateEncoder.P(source, start, count));
            return result;
        }
    }
}
