/*
 * Reads the records that a BtrieveRequest returns in batches and decodes typed column values from
 * their raw bytes. The constructor works out each column's byte offset within a record. Initialize
 * sends the position buffer through the request and loads a batch whose header holds its record
 * count. MoveNext walks that batch and calls Initialize again for the next batch until the status
 * is 9. GetValue and ConvertValue read the current record through ReadField and ReadValue, which
 * switch on the column's data type to pick an integer, string, packed, zoned or date decoder.
 * Close releases the request and drops the data.
 */
using System;

using App.Networking;

namespace App.Networking
{
    internal class RecordCursor : IQueryResult
    {
        /// <summary>
        /// Walks the fields list and sets each FieldDefinition.Index to the running sum of the
        /// sizes before it. A nullable column takes one extra byte, a null flag placed before its
        /// value. Example: sizes 4, nullable 2 and 8 give Index 0, 4 and 7, and the record data
        /// takes 15 bytes. The running total in length is not kept after the loop.
        /// </summary>
        internal RecordCursor(ConnectionHandle connection, BtrieveRequest request, ObjectList<FieldDefinition> fields)
        {
            this.connection = connection;
            this.request = request;
            this.fields = fields;

            // No record is current until Initialize has loaded a batch and MoveNext has been
            // called.
            recordCount = 0;
            recordIndex = -1;
            // 9 is the status at which MoveNext stops fetching further batches.
            status = 9;

            int length = 0;
            int columnNumber = 0;
            for (; columnNumber < this.fields.Ij(); ++columnNumber)
            {
                FieldDefinition column = fields.OO(columnNumber);
                column.Index = length;
                if (column.IsNullable)
                {
                    length += column.Size + 1;
                }
                else
                {
                    length += column.Size;
                }
            }

            recordOffset = 0;
            recordLength = 0;
            converter = new ValueConverter();

            // The fallback converter is used only by ConvertValue when targetType is 16.
            fallbackConverter = this.connection.WR();
        }

        /// <summary>
        /// Keeps a reference to the caller's buffer. Initialize sends it with the request and
        /// writes bytes 2 and 3, so it must be set, with at least 4 bytes, before the first
        /// Initialize.
        /// </summary>
        public void SetBuffer(byte[] buffer, int length)
        {
            positionBuffer = buffer;
            positionLength = length;
        }

        /// <summary>
        /// The filter is read only when GetFieldReaders first builds its cached readers, so it must
        /// be set before that call to have any effect.
        /// </summary>
        public void SetFilter(ITableCursor filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Runs one fetch. It sends the position buffer, stores the resulting status and replaces
        /// records with the returned data, whose value at offset 0 is this batch's record count. It
        /// then puts the cursor before the first record and returns the status, which MoveNext
        /// later compares with 9.
        /// </summary>
        public int Initialize()
        {
            request.SetDataBuffer(positionBuffer, positionLength);
            status = BtrieveStatusChecks.CheckExtendedGetStatus(request);
            records = request.GetDataBytes();
            recordCount = ByteOrderReader.m(records, 0);
            recordIndex = -1;
            recordOffset = HeaderSize;
            // These two bytes are overwritten after every fetch, so each later Initialize sends
            // these values instead of the ones the caller first stored.
            positionBuffer[2] = 69;
            positionBuffer[3] = 71;
            return status;
        }

        public bool IsClosed()
        {
            bool isOk = false;

            return isOk;
        }

        /// <summary>
        /// Moves to the next record and leaves recordOffset on its first data byte. When the batch
        /// is used up, it fetches another one unless the last status was 9; a fetched batch with
        /// zero records makes the loop fetch again. Example: with 3 records, the first three calls
        /// land on indexes 0, 1 and 2. The fourth call reaches index 3 and either returns false
        /// (status 9) or calls Initialize and moves to index 0 of the new batch.
        /// </summary>
        public bool MoveNext()
        {
            bool isOk;

            // Without a prior Initialize, or after Close, there is no data, so no row is reported.
            if (records == null)
            {
                isOk = false;
            }
            else
            {
                isOk = true;
                recordIndex++;
                while (recordIndex >= recordCount)
                {
                    if (status == 9)
                    {
                        isOk = false;
                        break;
                    }

                    Initialize();
                    // Initialize leaves the index at -1. It is set to 0 here because this call
                    // already consumes the first record of the new batch.
                    recordIndex = 0;
                }

                if (isOk)
                {
                    // The offset has moved past the header only after the first record of a batch.
                    // From then on, it skips the previous record's data to reach the next length
                    // field. Example: for the first record the length is read at 2 and the data
                    // starts at 8; if that record is 20 bytes, the next length is read at 28 and
                    // its data starts at 34.
                    if (recordOffset > HeaderSize)
                    {
                        recordOffset += recordLength;
                    }

                    // The length is kept so that the next call can jump over this record's data.
                    recordLength = ByteOrderReader.m(records, recordOffset);

                    recordOffset += RecordHeaderSize; // seek pointer of record length
                }
            }

            return isOk;
        }

        public bool IsNullAt(int index)
        {
            bool isOk = false;

            return isOk;
        }

        /// <summary>
        /// The request is released at most once, since it is nulled afterwards. Clearing records
        /// makes later MoveNext calls return false.
        /// </summary>
        public void Close()
        {
            if (request != null)
            {
                request.Release();
                request = null;
            }

            recordIndex = -1;
            recordCount = 0;
            records = null;
        }

        /// <summary>
        /// Builds the column readers once, from the field list, the connection's dialect options
        /// and the filter, then returns the same cached array on every later call.
        /// </summary>
        public ColumnInfo[] GetFieldReaders()
        {
            if (readers == null)
            {
                readers = new IColumnDescriptor[fields.Ij()];
                DialectOptions options = connection.tC();
                for (int i = 0; i < fields.Ij(); ++i)
                {
                    readers[i] = ColumnFactory.CreateField(i, fields.OO(i), options, filter);
                }
            }

            return readers;
        }

        public object GetValue(int columnIndex)
        {
            FieldDefinition column = fields.OO(columnIndex);
            object value = ReadField(column);

            return value;
        }

        /// <summary>
        /// Reads the current record's value for the column and returns it in the form that
        /// targetType asks for. When the column's type and size already make ReadValue produce that
        /// form, the value is returned unchanged; otherwise it goes through converter or
        /// fallbackConverter. Example: targetType 11 on a type 1 column of size 4 returns the value
        /// as read, but at size 2 it is passed to converter.WC with default 0.
        /// </summary>
        public object ConvertValue(int columnIndex, int targetType) // (Column, Convert Type)
        {
            FieldDefinition column = fields.OO(columnIndex);
            object origObject = ReadField(column);
            object result;

            // A null from ReadField, meaning the column's null flag was set, is returned for every
            // targetType, including those that would otherwise throw.
            if (origObject == null)
            {
                result = origObject;
            }
            else if (16 == targetType)
            {
                // Types 0, 11, 25 and 26 are the ones ReadValue returns as strings, or as raw
                // bytes for type 0 with the 4096 flag, so they pass through; other types go to the
                // fallback converter.
                switch (column.DataType)
                {
                    case 0:
                    case 11:
                    case 25:
                    case 26:
                        result = origObject;
                        break;

                    case 21:
                        if ((column.Length & 2048) > 0)
                        {
                            result = origObject;
                        }
                        else if ((column.Length & 4096) > 0)
                        {
                            result = fallbackConverter.lO(origObject);
                        }
                        else
                        {
                            result = origObject;
                        }
                        break;

                    default:
                        result = fallbackConverter.lO(origObject);
                        break;
                }
            }
            else if (11 == targetType)
            {
                // Each integer target keeps the value unchanged only for the size whose ReadValue
                // branch already yields it: 4 here, 2 for targetType 10, 1 for targetType 2 and 8
                // for targetType 12.
                switch (column.DataType)
                {
                    case 1:
                    case 14:
                        if (column.Size == 4)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.WC(origObject, 0);
                        }
                        break;

                    case 15:
                        if (column.Size == 4)
                        {
                            result = origObject;
                        }
                        else if (column.Size == 2)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.WC(origObject, 0);
                        }
                        break;

                    default:
                        result = converter.WC(origObject, 0);
                        break;
                }
            }
            else if (10 == targetType)
            {
                switch (column.DataType)
                {
                    case 1:
                    case 14:
                        if (column.Size == 2)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.Wj(origObject, 0);
                        }
                        break;

                    default:
                        result = converter.Wj(origObject, 0);
                        break;
                }
            }
            else if (2 == targetType)
            {
                switch (column.DataType)
                {
                    case 1:
                    case 14:
                        if (column.Size == 1)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.Wd(origObject, 0);
                        }
                        break;

                    default:
                        result = converter.Wd(origObject, 0);
                        break;
                }
            }
            else if (12 == targetType)
            {
                switch (column.DataType)
                {
                    case 1:
                    case 14:
                        if (column.Size == 8)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.WY(origObject, 0L);
                        }
                        break;

                    default:
                        result = converter.WY(origObject, 0L);
                        break;
                }
            }
            else if (7 == targetType)
            {
                // decimal
                switch (column.DataType)
                {
                    case 6:
                        // Money is read as double, so it is converted here.
                        result = Convert.ToDecimal(origObject);
                        break;

                    // These types are decoded by the packed and zoned readers, which already
                    // return decimal.
                    case 5:
                    case 8:
                    case 17:
                    case 18:
                    case 28:
                    case 29:
                    case 31:
                        result = origObject;
                        break;

                    // Any other column type, integers included, throws instead of going through a
                    // converter.
                    default:
                        throw new Exception("Not support to convert the value '" + origObject + "' to decimal.");
                }
            }
            else if (6 == targetType)
            {
                // date
                switch (column.DataType)
                {
                    // Type 30 comes from ReadDateTime and type 20 from DateValue, so both are
                    // returned as read.
                    case 20:
                    case 30:
                        result = origObject;
                        break;

                    default:
                        result = converter.Ws(origObject, (IFormatProvider)null);
                        break;
                }
            }
            else if (3 == targetType)
            {
                // bool
                switch (column.DataType)
                {
                    case 16:
                        result = origObject;
                        break;

                    default:
                        result = converter.WP(origObject, false);
                        break;
                }
            }
            else if (5 == targetType)
            {
                // Datetime
                switch (column.DataType)
                {
                    // Only type 3, decoded by ReadDate, is returned as read.
                    case 3:
                        result = origObject;
                        break;

                    default:
                        result = converter.Ws(origObject, (IFormatProvider)null);
                        break;
                }
            }
            else if (17 == targetType)
            {
                // Ole Date Time
                switch (column.DataType)
                {
                    // Only type 4, decoded by ReadTime, is returned as read.
                    case 4:
                        result = origObject;
                        break;

                    default:
                        result = converter.Ws(origObject, (IFormatProvider)null);
                        break;
                }
            }
            else if (15 == targetType)
            {
                // single float
                switch (column.DataType)
                {
                    case 2:
                        if (column.Size == 4)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.WF(origObject, 0f);
                        }
                        break;

                    default:
                        result = converter.WF(origObject, 0f);
                        break;
                }
            }
            else if (8 == targetType)
            {
                // double float
                switch (column.DataType)
                {
                    case 2:
                        if (column.Size == 8)
                        {
                            result = origObject;
                        }
                        else
                        {
                            result = converter.WG(origObject, 0d);
                        }
                        break;

                    // Type 6 comes from ReadMoney and type 19 from the scaled integer read, and
                    // both are already doubles.
                    case 6:
                    case 19:
                        result = origObject;
                        break;

                    default:
                        result = converter.WG(origObject, 0d);
                        break;
                }
            }
            else if (1 == targetType)
            {
                // binary
                switch (column.DataType)
                {
                    // Binary is allowed only when the column's Length has the 4096 flag; for type
                    // 0, that is the case where ReadValue copies the raw bytes.
                    case 0:
                    case 21:
                        if ((column.Length & 4096) > 0)
                        {
                            result = origObject;
                        }
                        else
                        {
                            throw new Exception("Not support to convert the value '" + origObject + "' to binary.");
                        }
                        break;

                    default:
                        throw new Exception("Not support to convert the value '" + origObject + "' to binary.");
                }
            }
            else
            {
                throw BtrieveErrorCatalog.CreateException("Btrieve", "It doesn't support type '{0}' size '{1}'.",
                    new Object[] { targetType, column.Size });
            }

            return result;
        }

        public int GetFieldCount()
        {
            int columnsCount = fields.Ij();
            return columnsCount;
        }

        public int GetDepth()
        {
            int rowsCount = 0;

            return rowsCount;
        }

        public void SetReporter(ProgressSink reporter)
        {
        }

        // -------- Private methods --------------
        private object ReadField(FieldDefinition column)
        {
            object obj;

            // The offsets come from the constructor. For a nullable column, Index points at the
            // flag byte, a value of 1 there means null, and the value itself starts one byte
            // later.
            if (column.IsNullable)
            {
                if (1 == records[recordOffset + column.Index])
                {
                    obj = null;
                }
                else
                {
                    obj = ReadValue(records, recordOffset + column.Index + 1, column.DataType, column.Size,
                        column.Decimals, column.Length);
                }
            }
            else
            {
                obj = ReadValue(records, recordOffset + column.Index, column.DataType, column.Size,
                    column.Decimals, column.Length);
            }

            return obj;
        }

        /// <summary>
        /// Decodes one value of the given type from data at offset. Size sets the width, dec the
        /// scale, and flag supplies the 2048 and 4096 bits taken from the column's Length. Integer,
        /// identity and float types accept only the sizes listed and throw for any other; type 9
        /// and unlisted types always throw.
        /// </summary>
        private object ReadValue(byte[] data, int offset, int type, int size, int dec, int flag)
        {
            object obj;

            switch (type)
            {
                case 1:
                case 14:
                    if (size == 4)
                    {
                        obj = ByteOrderReader.r(data, offset);
                    }
                    else if (size == 2)
                    {
                        obj = (System.Int16)ByteOrderReader.m(data, offset);
                    }
                    else if (size == 1)
                    {
                        obj = (byte)ByteOrderReader.a(data, offset);
                    }
                    else if (size == 8)
                    {
                        obj = ByteOrderReader.h(data, offset);
                    }
                    else
                    {
                        throw BtrieveErrorCatalog.CreateException("It doesn't support type '{0}' size '{1}'.", "Integer",
                            new object[] {size});
                    }

                    break;

                case 16:
                    // True when the lowest bit of the value read at offset is set; the other bits
                    // are ignored.
                    obj = (ByteOrderReader.a(data, offset) & 1) > 0;
                    break;

                case 19:
                    // The stored integer carries four implied decimal places. Example: 123450
                    // becomes 12.345.
                    Int64 i = ByteOrderReader.h(data, offset);
                    double j = System.Math.Pow(10, 4);
                    obj = i / j;
                    break;

                case 6:
                    obj = ReadMoney(data, offset, size);
                    break;

                case 5:
                    obj = ReadPackedDecimal(data, offset, size, dec);
                    break;

                case 8:
                    obj = ReadTrailingZonedA(data, offset, size, dec);
                    break;

                case 18:
                    obj = ReadTrailingZonedB(data, offset, size, dec);
                    break;
                
                case 28:
                    obj = ReadLeadingZoned(data, offset, size, dec);
                    break;
                
                case 29:
                    obj = ReadLeadingSeparate(data, offset, size, dec);
                    break;

                case 31:
                    obj = ReadTrailingZonedD(data, offset, size, dec);
                    break;

                case 17:
                    obj = ReadTrailingSeparate(data, offset, size, dec);
                    break;

                case 0:
                    // With the 4096 flag, the field comes back as a copied byte array of exactly
                    // size bytes; otherwise it comes back as an ASCII string of the full width,
                    // with no trimming.
                    if ((flag & 4096) > 0)
                    {
                        byte[] value = new byte[size];
                        ArrayCopier.V(data, offset, value, 0, size);
                        obj = value;
                    }
                    else
                    {
                        obj = ByteOrderReader.i(data, offset, size, BtrieveRequest.AsciiEncoding);
                    }

                    break;

                // Type 11 stops at the first zero byte, type 25 decodes the full width as Unicode,
                // and type 26 stops at a two-byte zero.
                case 11:
                    obj = ReadZString(data, offset, size);
                    break;

                case 25:
                    obj = ByteOrderReader.i(data, offset, size, BtrieveRequest.UnicodeEncoding);
                    break;

                case 26:
                    obj = ReadWideZString(data, offset, size);
                    break;

                case 20:
                    DateValue date = new DateValue(ByteOrderReader.h(data, offset));
                    obj = date.U();
                    break;

                case 4:
                    obj = ReadTime(data, offset);
                    break;

                case 3:
                    obj = ReadDate(data, offset);
                    break;
    
                case 30:
                    obj = ReadDateTime(data, offset);
                    break;

                case 15:
                    if (size == 2)
                    {
                        obj = ByteOrderReader.m(data, offset);
                    }
                    else if (size == 4)
                    {
                        obj = ByteOrderReader.r(data, offset);
                    }
                    else
                    {
                        throw BtrieveErrorCatalog.CreateException("Btrieve", "It doesn't support type '{0}' size '{1}'.",
                            new object[] {"Identity", size});
                    }

                    break;

                case 2:
                    switch (size)
                    {
                        case 4:
                            obj = (float)ByteOrderReader.N(data, offset);
                            break;

                        case 8:
                            obj = (double)ByteOrderReader.K(data, offset);
                            break;

                        default:
                            throw BtrieveErrorCatalog.CreateException("Btrieve", "It doesn't support type '{0}' size '{1}'.",
                                new object[] {"Float", size});
                    }
                    break;

                case 21:
                    if ((flag & 4096) > 0)
                    {
                        obj = null;
                    }
                    else if ((flag & 2048) > 0)
                    {
                        obj = null;
                    }
                    else
                    {
                        obj = null;
                    }

                    break;

                case 9:
                    throw BtrieveErrorCatalog.CreateException("Btrieve", "It doesn't support type '{0}' size '{1}'.",
                                new object[] {"BFloat", size});
                
                default:
                    throw BtrieveErrorCatalog.CreateException("Btrieve", "It doesn't support type '{0}' size '{1}'.",
                                new object[] {type, size});
            }

            return obj;
        }

        /// <summary>
        /// Decodes ASCII up to the first zero byte within the field, or the whole field when there
        /// is none. Example: bytes A, B, 0, C with size 4 give "AB".
        /// </summary>
        private string ReadZString(byte[] data, int offset, int size)
        {
            int pos = offset;
            int endOffset = offset + size;
            for (; pos < endOffset; ++pos)
            {
                if (data[pos] == 0x00)
                {
                    break;
                }
            }

            string str = ByteOrderReader.i(data, offset, pos - offset, BtrieveRequest.AsciiEncoding);
            return str;
        }

        /// <summary>
        /// Steps two bytes at a time and stops at the first pair where both bytes are zero, so a
        /// terminator is only found at an even distance from offset. The bytes before it are
        /// decoded as Unicode.
        /// </summary>
        private string ReadWideZString(byte[] data, int offset, int size)
        {
            int pos = offset;
            int endOffset = offset + size;
            for (; pos < endOffset; pos += 2)
            {
                if ((data[pos] == 0x00) && (data[pos + 1] == 0x00))
                {
                    break;
                }
            }

            string str = ByteOrderReader.i(data, offset, pos - offset, BtrieveRequest.UnicodeEncoding);
            return str;
        }

        /// <summary>
        /// Decodes a packed value in which every byte gives two decimal digits, one per nibble, and
        /// a 0x0D low nibble in the last byte means negative. That last nibble is the sign and is
        /// left out of the parsed text, and the result is divided by 100. Example: bytes 0x12 0x34
        /// 0x5D give "-12345", then -123.45.
        /// </summary>
        private double ReadMoney(byte[] data, int offset, int size)
        {
            double v;

            try
            {
                int pos;
                if (0x0D == (data[offset + size - 1] & 0x0F))
                {
                    digits[0] = '-';
                }
                else
                {
                    digits[0] = '+';
                }

                // Digits start at index 1 because index 0 holds the sign. With 128 slots, a field
                // can be at most 63 bytes; anything longer fails and is rethrown below.
                pos = 0x01;
                for (int i = 0; i < size; ++i)
                {
                    byte b = data[offset + i];
                    digits[pos] = Convert.ToChar(((b & 0xF0) >> 4) + 0x30);
                    digits[pos + 1] = Convert.ToChar((b & 0x0F) + 0x30);
                    pos += 2;
                }

                double v1 = double.Parse(new string(digits, 0, pos - 1));
                double v2 = Math.Pow(10, 2);
                v = v1 / v2;
            }
            catch (Exception ex)
            {
                // Any failure, such as a nibble above 9 making the text unparsable, is rethrown as
                // a new Exception built from ConnectionKeys.hC, without the original attached as
                // InnerException.
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Uses the same digit and sign layout as ReadMoney, but takes the scale from dec and
        /// converts to decimal from a double. Example: bytes 0x01 0x23 0x4C with dec 3 give
        /// "+01234", then 1.234.
        /// </summary>
        private decimal ReadPackedDecimal(byte[] data, int offset, int size, int dec)
        {
            decimal  v;

            try
            {
                int pos;
                if (0x0D == (data[offset + size - 1] & 0x0F))
                {
                    digits[0] = '-';
                }
                else
                {
                    digits[0] = '+';
                }

                pos = 0x01;
                for (int i = 0; i < size; ++i)
                {
                    byte b = data[offset + i];
                    digits[pos] = Convert.ToChar(((b & 0xF0) >> 4) + 0x30);
                    digits[pos + 1] = Convert.ToChar((b & 0x0F) + 0x30);
                    pos += 2;
                }

                Double v1 = Double.Parse(new string(digits, 0, pos - 1));
                Double v2 = Math.Pow(10, dec);
                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Copies the field's bytes as characters into digits from index 1, stopping at a zero byte
        /// or the field's end. The last copied character carries the sign: MarkValidCharA of it
        /// becomes the leading character and MapCharToDigitA of it replaces it. The whole text is
        /// then parsed and divided by 10 to the power dec.
        /// </summary>
        private decimal ReadTrailingZonedA(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x01;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                // pos - 1 is the last copied character; when the first byte is zero, nothing was
                // copied and index 0 itself is used.
                digits[0] = CharCodec.MarkValidCharA(digits[pos - 1]);
                digits[pos - 1] = CharCodec.MapCharToDigitA(digits[pos - 1]);

                double v1 = Double.Parse(new string(digits, 0, pos));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Same steps as ReadTrailingZonedA, using the B variants of the CharCodec sign and digit
        /// mapping.
        /// </summary>
        private decimal ReadTrailingZonedB(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x01;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                digits[0] = CharCodec.MarkValidCharB(digits[pos - 1]);
                digits[pos - 1] = CharCodec.MapCharToDigitB(digits[pos - 1]);

                double v1 = Double.Parse(new string(digits, 0, pos));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Like the trailing readers, except that the sign is taken from the first copied
        /// character, at index 1, which is then mapped back to a digit.
        /// </summary>
        private decimal ReadLeadingZoned(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x01;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                digits[0] = CharCodec.MarkValidCharC(digits[1]);
                digits[1] = CharCodec.MapCharToDigitC(digits[1]);

                double v1 = Double.Parse(new string(digits, 0, pos));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Copying starts at index 0, so the first byte lands in the sign slot, where MarkSign
        /// rewrites it with no digit mapping; the remaining characters are parsed as they are.
        /// </summary>
        private decimal ReadLeadingSeparate(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x0;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                digits[0] = CharCodec.MarkSign(digits[0]);

                double v1 = Double.Parse(new string(digits, 0, pos));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Same steps as ReadTrailingZonedA, using the D variants of the CharCodec sign and digit
        /// mapping.
        /// </summary>
        private decimal ReadTrailingZonedD(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x01;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                digits[0] = CharCodec.MarkValidCharD(digits[pos - 1]);
                digits[pos - 1] = CharCodec.MapCharToDigitD(digits[pos - 1]);

                double v1 = Double.Parse(new string(digits, 0, pos));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// The last copied character serves only as the sign: MarkSignAlt of it becomes the leading
        /// character, and pos - 1 leaves it out of the parsed text. Example: copied characters 1,
        /// 2, 3, 4 and a sign parse as that sign followed by 1234, which is then scaled by dec.
        /// </summary>
        private decimal ReadTrailingSeparate(byte[] data, int offset, int size, int dec)
        {
            decimal v;
            try
            {
                int pos = 0x01;
                int end = offset + size;
                for (int i = offset; i < end; ++i)
                {
                    if (0 == data[i])
                    {
                        break;
                    }

                    digits[pos] = (char)data[i];
                    ++pos;
                }

                digits[0] = CharCodec.MarkSignAlt(digits[pos - 1]);

                double v1 = Double.Parse(new string(digits, 0, pos - 1));
                double v2 = Math.Pow(10, dec);

                v = new decimal(v1/v2);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }

            return v;
        }

        /// <summary>
        /// Reads four single values at offset through offset + 3 and passes them to DateValue after
        /// the fixed arguments 1970, 1, 1, in the reverse of the order they were read.
        /// </summary>
        private DateValue ReadTime(byte[] data, int offset)
        {
            try
            {
                Int32 day = ByteOrderReader.a(data, offset);
                Int32 month = ByteOrderReader.a(data, offset + 1);
                Int32 year = ByteOrderReader.a(data, offset + 2);
                Int32 wday = ByteOrderReader.a(data, offset + 3);

                return new DateValue(1970, 1, 1, wday, year, month, day);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }
        }

        /// <summary>
        /// Day and month take one read each, at offset and offset + 1, and the year is read from
        /// offset + 2.
        /// </summary>
        private DateValue ReadDate(byte[] data, int offset)
        {
            try
            {
                Int32 day = ByteOrderReader.a(data, offset);
                Int32 month = ByteOrderReader.a(data, offset + 1);
                Int32 year = ByteOrderReader.m(data, offset + 2);

                return new DateValue(year, month, day);
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }
        }

        /// <summary>
        /// The two halves are read from offset and offset + 4 and applied to a DateValue that
        /// starts at 1900, 1, 1 with zero time; the time value is applied before the date value.
        /// </summary>
        private DateValue ReadDateTime(byte[] data, int offset)
        {
            try
            {
                Int32 date = ByteOrderReader.r(data, offset);
                Int32 time = ByteOrderReader.r(data, offset + 4);

                DateValue dt = new DateValue(1900, 1, 1, 0, 0, 0, 0);
                dt.N(time);
                dt.r(date);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception(ConnectionKeys.hC(ex));
            }
        }

        // ---------- Private members ----------
        private BtrieveRequest request;
        private ObjectList<FieldDefinition> fields;
        /// <summary>
        /// Owned by the caller; it is sent with the request on every Initialize and partly
        /// overwritten there.
        /// </summary>
        private byte[] positionBuffer;
        /// <summary>
        /// Result of the last fetch; 9 stops MoveNext from fetching again.
        /// </summary>
        private int status;
        /// <summary>
        /// Current batch: a header holding the record count, then, for each record, a length, a
        /// position and the record bytes. Null before Initialize and after Close.
        /// </summary>
        private byte[] records;
        private int positionLength;
        /// <summary>
        /// After MoveNext, the first data byte of the current record; column Index values are added
        /// to it.
        /// </summary>
        private int recordOffset;
        /// <summary>
        /// Position of the current record within the batch; -1 before the first MoveNext of a
        /// batch.
        /// </summary>
        private int recordIndex;
        private IColumnDescriptor[] readers;
        private ConnectionHandle connection;
        private ValueConverter converter;
        private FallbackConverter fallbackConverter;
        /// <summary>
        /// Data length of the current record, which the next MoveNext uses to skip over it.
        /// </summary>
        private int recordLength;
        private int recordCount;
        private ITableCursor filter;

        /// <summary>
        /// Scratch space shared by every numeric decoder on this cursor, so two decodes on one
        /// instance must not overlap.
        /// </summary>
        private char[] digits = new char[128];

        /// <summary>
        /// Bytes before the first record of a batch, where the record count sits.
        /// </summary>
        static readonly int HeaderSize  = 2;
		static readonly int LengthSize  = 2;
		static readonly int PositionSize  = 4;
		/// <summary>
		/// Each record has a 6-byte prefix; only the 2-byte length is read, and the 4 position
		/// bytes are skipped.
		/// </summary>
		static readonly int RecordHeaderSize  = LengthSize + PositionSize;
    }
}
