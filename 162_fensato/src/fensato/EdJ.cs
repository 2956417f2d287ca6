/*
 * Parses a result message body from reader inside the constructor. ReadBody reads the kind first
 * and routes to one reader, which fills columns, rows, keyspace, preparedId or schemaChange. For
 * rows, it reads column metadata, a row count and then every row, decoding each cell through
 * DecodeValue, which recurses through DataTypeDescriptor slots for collections, maps, named fields
 * and tuples. Callers then walk the rows with a cursor that starts at -1: Q advances it, n places
 * it, T returns the current row's values, and K drops the decoded rows.
 */
using System;

using System.Runtime.CompilerServices;



namespace fensato

{

    internal class EdJ : EJd

    {

        /// <summary>
        /// Guards rowIndex changes made by n and Q.
        /// </summary>
        private object syncRoot = new object();



        /// <summary>
        /// Kind read first from the body; 2 is the one kind for which X reports rows and Q allows
        /// stepping.
        /// </summary>
        private int resultKind;



        private string keyspace;



        private byte[] pagingState;



        private EIQ[] columns;



        private int rowCount;



        /// <summary>
        /// -1 means the cursor sits before the first row.
        /// </summary>
        private int rowIndex;



        private EJW reader;



        /// <summary>
        /// One DecodedRow per row, in the order read from the body; null after K or for kinds other
        /// than 2.
        /// </summary>
        private VJI<DecodedRow> rows;



        private ETI schemaChange;



        private byte[] preparedId;



        /// <summary>
        /// reader has to be set before ReadBody, because the whole body is decoded here, so a
        /// malformed body throws from the constructor.
        /// </summary>
        public EdJ(Edy frame, EJW input) : base(frame)

        {

            reader = input;

            ReadBody(frame);

        }





        public string g()

        {

            string result = keyspace;

            return result;

        }



        public EIQ[] V()

        {

            EIQ[] result = columns;

            return result;

        }



        public byte[] L()

        {

            byte[] result = preparedId;

            return result;

        }



        public ETI c()

        {

            ETI result = schemaChange;

            return result;

        }



        /// <summary>
        /// Accepts -1 through rowCount-1 and leaves the cursor alone otherwise. With rowCount 3,
        /// n(2) returns true and n(3) returns false.
        /// </summary>
        public bool n(int index)

        {

            lock (syncRoot)

            {

                if (index >= -1 && index < rowCount)

                {

                    rowIndex = index;

                    return true;

                }

                return false;

            }

        }



        /// <summary>
        /// Reports rowCount for kind 2 and 0 for every other kind.
        /// </summary>
        public int X()

        {

            int result;

            if (resultKind == 2) {

                result = rowCount;

            } else {

                result = 0;

            }

            return result;

        }



        /// <summary>
        /// Increments before comparing, so the first call moves from -1 to 0. With rowCount 2,
        /// calls return true, true, false, and each later call keeps incrementing past the end.
        /// </summary>
        public bool Q()
        {
            if (resultKind != 2)
            {
                var operation = "read";
                var message = "The stream mode is not supported in the response type: {0}.";
                var args = new object[1];
                args[0] = resultKind;
                throw EUU.h(operation, message, args);
            }
            lock (syncRoot)
            {
                if ((rowIndex = rowIndex + 1) < rowCount)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Reads at rowIndex without moving it, so Q or n must place the cursor first, since the
        /// starting -1 is not a row. After K, rows is null and this cannot be used.
        /// </summary>
        public object[] T()

        {

            object[] result = rows.AR(rowIndex).h();

            return result;

        }



        /// <summary>
        /// True only when ReadRowsMetadata read a paging-state block under flag 2; other kinds
        /// never set pagingState.
        /// </summary>
        public bool j()

        {

            bool result = !(pagingState == null);

            return result;

        }



        public byte[] o()

        {

            byte[] result = pagingState;

            return result;

        }



        /// <summary>
        /// Releases the decoded rows; X still reports the original rowCount.
        /// </summary>
        public void K()

        {

            if (rows != null)

            {

                rows.Clear();

                rows = null;

            }

        }



        private void ReadBody(Edy frame)

        {

            // Reset before parsing, so kinds without rows report no rows and a cursor before the
            // start.
            rowCount = 0;

            rowIndex = -1;

            resultKind = reader.qi();

            // Kind 1 carries nothing after the kind value.
            if (resultKind == 1)

            {



            }

            else if (resultKind == 2)

            {

                ReadRows(reader);

            }

            else if (resultKind == 3)

            {

                ReadKeyspace(reader);

            }

            else if (resultKind == 4)

            {

                ReadPrepared(reader);

            }

            else if (resultKind == 5)

            {

                ReadSchemaChange(reader);

            }

            else
            {

                // Any kind outside 1 to 5 is rejected, with the kind value put into the message.
                var operation = "ResultResponse";

                var message = "Unknown response type: {0}.";

                var args = new object[1];

                args[0] = resultKind;

                throw EUU.h(operation, message, args);

            }

        }



        private void ReadSchemaChange(EJW input)

        {

            // Schema-change parsing also receives this.r, the same inherited member ReadRow uses
            // for the protocol version.
            schemaChange = ETb.I(this.r, input);

        }



        private void ReadKeyspace(EJW input)

        {

            keyspace = EIJ.r(input);

        }



        private void ReadPrepared(EJW input)

        {

            // The id is a length-prefixed block, read as a qR length followed by that many bytes;
            // the column metadata follows straight after it.
            int length = input.qR();

            preparedId = input.yi(length);

            columns = ReadPreparedMetadata(input);

        }



        private void ReadRows(EJW input)

        {

            // Stream order is metadata, then row count, then the rows, so these steps cannot be
            // reordered.
            columns = ReadRowsMetadata(input);

            rowCount = input.qi();

            rows = new VJI<DecodedRow>();

            for (int index = 0; index < rowCount; index++)

            {

                rows.Add(new DecodedRow(ReadRow(input)));

            }

        }



        private EIQ[] ReadRowsMetadata(EJW input)

        {

            // Cleared first so that a body without flag 2 reports no paging state.
            pagingState = null;

            int flags = input.qi();

            int columnCount = input.qi();

            // Flag bits tested here: 2 means a paging-state block follows, 4 means no column specs
            // follow, and 1 means one shared keyspace and table are read once instead of per
            // column. For example, flags 3 reads the paging state and then shared names.
            if ((flags & 2) > 0)

            {

                pagingState = EIJ.a(input);

            }

            if ((flags & 4) > 0)

            {

                // Returns before any names are read, though columnCount has already been consumed.
                // Rows decoded with these empty columns get zero cells.
                return new EIQ[0];

            }

            string globalKeyspace = null;

            string globalTable = null;

            if ((flags & 1) > 0)

            {

                globalKeyspace = EIJ.r(input);

                globalTable = EIJ.r(input);

            }

            VJI<EIQ> result = new VJI<EIQ>();

            // Each column spec is its names (shared or its own pair), the column name, a qR type
            // code and whatever further detail EIJ.m reads for that code into a descriptor.
            for (int index = 0; index < columnCount; index++)

            {

                string keyspaceName;

                string tableName;

                if ((flags & 1) > 0)

                {

                    keyspaceName = globalKeyspace;

                    tableName = globalTable;

                }

                else

                {

                    keyspaceName = EIJ.r(input);

                    tableName = EIJ.r(input);

                }

                string columnName = EIJ.r(input);

                int typeCode = input.qR();

                DataTypeDescriptor type = EIJ.m(input, typeCode);

                result.Add(new EIQ(keyspaceName, tableName, columnName, typeCode, null, type));

            }

            EIQ[] metadata = result.j(typeof(EIQ));

            return metadata;

        }



        /// <summary>
        /// Layout is flags, column count, key count and that many qR key indexes, then the same
        /// column specs as in rows metadata. The key indexes have to be consumed before the specs,
        /// and flags 2 and 4 are not checked here.
        /// </summary>
        private EIQ[] ReadPreparedMetadata(EJW input)

        {

            int flags = input.qi();

            int columnCount = input.qi();

            int keyCount = input.qi();

            int[] keyIndexes = new int[keyCount];

            int index;

            for (index = 0; index < keyIndexes.Length; index++)

            {

                int keyIndex = input.qR();

                keyIndexes[index] = keyIndex;

            }

            string globalKeyspace = null;

            string globalTable = null;

            if ((flags & 1) > 0)

            {

                globalKeyspace = EIJ.r(input);

                globalTable = EIJ.r(input);

            }

            VJI<EIQ> result = new VJI<EIQ>();

            for (index = 0; index < columnCount; index++)

            {

                string keyspaceName;

                string tableName;

                if ((flags & 1) > 0)

                {

                    keyspaceName = globalKeyspace;

                    tableName = globalTable;

                }

                else

                {

                    keyspaceName = EIJ.r(input);

                    tableName = EIJ.r(input);

                }

                string columnName = EIJ.r(input);

                int typeCode = input.qR();

                DataTypeDescriptor type = EIJ.m(input, typeCode);

                result.Add(new EIQ(keyspaceName, tableName, columnName, typeCode, null, type));

            }

            EIQ[] metadata = result.j(typeof(EIQ));

            return metadata;

        }



        private object[] ReadRow(EJW input)

        {

            // A null columns yields an empty array for each row.
            int count = columns == null ? 0 : columns.Length;

            object[] values = new object[count];

            // The protocol version decides how collection counts and elements are read inside
            // DecodeValue.
            byte protocolVersion = this.r.e();

            for (int index = 0; index < count; index++)

            {

                EIQ column = columns[index];

                // Each cell starts with a qi length; a negative length means null, and no bytes
                // follow it.
                int length = input.qi();

                if (length < 0)

                {

                    values[index] = null;

                }

                else

                {

                    // A zero length becomes null for every code except 13, which decodes the empty
                    // bytes.
                    if (length == 0 && column.Q() != 13)

                    {

                        values[index] = null;

                    }

                    else

                    {

                        byte[] data = input.yi(length);

                        values[index] = DecodeValue(protocolVersion, data, column.Q(), column.c());

                    }

                }

            }

            return values;

        }



        private static long UnixEpochTicks = 621355968000000000L;



        private static long TicksPerDay = 864000000000L;



        /// <summary>
        /// Switches on the type code; scalar codes decode big-endian bytes directly, while
        /// composite codes read nested counts and elements and recurse with the matching descriptor
        /// slots. Only code 0 and the composite codes consult type. Unknown codes throw.
        /// </summary>
        private static object DecodeValue(byte protocolVersion, byte[] data, int typeCode, DataTypeDescriptor type)
        {

            switch (typeCode)
            {
                case 0:

                    // Only a descriptor named by this DurationType string is handled; EdU turns
                    // its bytes into text such as "1y2mo3d", and any other name throws.
                    if (PP.xc(type.m(), "org.apache.cassandra.db.marshal.DurationType"))
                    {
                        EdU durationInfo = EdU.Y(data);

                        return durationInfo.a();
                    }
                    else
                    {

                        throw EUU.h("decodeValue", "Unsupported type code: {0}.", new object[] { typeCode });
                    }

                case 1:

                    return EJW.V(data, 0, data.Length, EIJ.D);

                case 2:
                case 5:

                    // Codes 2 and 5 both decode as an 8-byte big-endian long.
                    return ToLong(data);

                case 3:

                    // Returns a fresh array rather than data itself.
                    byte[] copy = new byte[data.Length];

                    EOT.L(data, 0, copy, 0, data.Length);

                    return copy;

                case 4:

                    // True only when the first byte is exactly 1, so a byte of 2 gives false.
                    return (data[0] == 1);

                case 6:

                    // The first 4 bytes give the int passed as precision, and the remainder is the
                    // byte value handed to EJW.D. For example, a 6-byte value splits into 4 header
                    // bytes and 2 value bytes.
                    int precision = EJW.I(data, 0);

                    byte[] bytesOnly = new byte[data.Length - 4];

                    EOT.L(data, 4, bytesOnly, 0, data.Length - 4);

                    return EJW.D(bytesOnly, precision);

                case 7:

                    return EJW.V(data);

                case 8:

                    return EJW.D(data);

                case 9:

                    return EJW.I(data, 0);

                case 11:

                    // Returned as the raw long with no conversion.
                    long time = ToLong(data);

                    return time;

                case 12:
                case 15:

                    // Codes 12 and 15 share the GUID byte reordering in ToGuid.
                    return ToGuid(data);

                case 13:

                    return EJW.V(data, 0, data.Length, EIJ.dgy);

                case 14:

                    EJQ address = new EJQ(data);
                    return address.ToString();

                case 16:

                    if (data.Length == 16)
                    {
                        return new System.Net.IPAddress(data).ToString();
                    }

                    return "" + (255 & data[0]) + "." + (255 & data[1]) + "." + (255 & data[2]) + "." + (255 & data[3]);

                case 17:

                    int b0 = (255 & data[0]);

                    int b1 = (255 & data[1]);

                    int b2 = (255 & data[2]);

                    int b3 = (255 & data[3]);

                    // Big-endian assembly, so bytes 00 00 01 00 give 256.
                    int intVal = ((b0 << 24) | (b1 << 16) | (b2 << 8) | (b3));

                    return intVal;

                case 18:

                    long nanos = ToLong(data);

                    // The long is divided down by a million, so 3,000,000,000 becomes 3000.
                    int millis = (int)(nanos / 1000000);

                    return millis;

                case 19:

                    // Two big-endian bytes narrowed to short, so FF FE gives -2.
                    return (short)((data[0] << 8) | data[1]);

                case 20:

                    // The sbyte cast makes 0xFF read as -1.
                    return (sbyte)data[0];

                case 34:

                    // A set decodes to DecodedSet and a list to a plain object array. Both read their
                    // element type from slot 0 of the descriptor.
                    EJV setInput = new EJV(data);

                    // The element count comes first, then each element with its own length prefix;
                    // CheckCount rejects counts that cannot fit the bytes before the array is
                    // allocated.
                    int setCount = CheckCount(ReadCount(setInput, protocolVersion), data);

                    DecodedSet set = new DecodedSet(setCount);

                    for (int setIndex = 0; setIndex < setCount; setIndex++)
                    {

                        byte[] setElement = ReadValue(setInput, protocolVersion);

                        set.e[setIndex] = DecodeValue(protocolVersion, setElement, type.K(0), type.j(0));

                    }

                    return set;

                case 32:

                    EJV listInput = new EJV(data);

                    int itemCount = CheckCount(ReadCount(listInput, protocolVersion), data);

                    object[] elementsOfList = new object[itemCount];

                    for (int listIndex = 0; listIndex < itemCount; listIndex++)
                    {

                        byte[] valueOfList = ReadValue(listInput, protocolVersion);

                        elementsOfList[listIndex] = DecodeValue(protocolVersion, valueOfList, type.K(0), type.j(0));

                    }

                    return elementsOfList;

                case 33:

                    EJV mapInput = new EJV(data);

                    // Each entry is a key block followed by a value block; keys decode with slot 0
                    // and values with slot 1.
                    int entryCount = CheckCount(ReadCount(mapInput, protocolVersion), data);

                    EEV dict = new EEV();

                    for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
                    {

                        byte[] keyBytes = ReadValue(mapInput, protocolVersion);

                        byte[] valueBytes = ReadValue(mapInput, protocolVersion);

                        object key = DecodeValue(protocolVersion, keyBytes, type.K(0), type.j(0));

                        object entryValue = DecodeValue(protocolVersion, valueBytes, type.K(1), type.j(1));

                        dict.f(key, entryValue);

                    }

                    return dict;

                case 48:

                    EJV udtInput = new EJV(data);

                    // Results are keyed by field name in descriptor slot order; a null type yields
                    // an empty EEV.
                    EEV dict2 = new EEV();

                    if (type != null)
                    {

                        for (int fieldIndex = 0; fieldIndex < type.e(); fieldIndex++)
                        {

                            string attributeName = type.h(fieldIndex);

                            // Fields whose name PP.sz accepts get no entry, and no bytes are read
                            // for them.
                            if (!PP.sz(attributeName))
                            {

                                int attributeInd = type.K(fieldIndex);

                                DataTypeDescriptor elementType = type.j(fieldIndex);

                                byte[] attributeValue = ReadValue(udtInput, protocolVersion);

                                // A field with null bytes is stored as the NullFieldValue.V marker, not as
                                // null, so it stays apart from a missing key.
                                object value2 = NullFieldValue.V;

                                if (attributeValue != null)
                                {

                                    value2 = DecodeValue(protocolVersion, attributeValue, attributeInd, elementType);

                                }

                                dict2.f(attributeName, value2);

                            }

                        }

                    }
                    return dict2;

                case 49:

                    // Tuple elements are read with EIJ.a whatever the protocol version, unlike the
                    // collections, which go through ReadValue.
                    EJV tupleInput = new EJV(data);

                    object[] elements3 = new object[type.e()];

                    if (type != null)
                    {

                        for (int position = 0; position < type.e(); position++)
                        {

                            int ind = type.K(position);

                            DataTypeDescriptor elmType = type.j(position);

                            // If the bytes run out early, the trailing positions are filled with
                            // the MissingTupleElement marker, so the array always has one slot per tuple element.
                            if (!tupleInput.qk())
                            {

                                for (int rest = position; rest < type.e(); rest++)
                                {

                                    elements3[rest] = MissingTupleElement.e();

                                }

                                break;

                            }

                            byte[] eValue3 = EIJ.a(tupleInput);

                            elements3[position] = DecodeValue(protocolVersion, eValue3, ind, elmType);

                        }

                    }

                    return elements3;

                default:

                    throw EUU.h("decodeValue", "Unsupported type code: {0}.", new object[] { typeCode });
            }

        }



        /// <summary>
        /// System.Guid's byte-array constructor reads its first three fields least-significant byte
        /// first, so bytes 0-3, 4-5 and 6-7 are reversed to keep the big-endian wire order. Wire
        /// bytes 00 11 22 33 44 55 66 77 … become the Guid 00112233-4455-6677-….
        /// </summary>
        private static object ToGuid(byte[] bytes)
        {

            byte[] mid = new byte[16];

            mid[0] = bytes[3];

            mid[1] = bytes[2];

            mid[2] = bytes[1];

            mid[3] = bytes[0];

            mid[4] = bytes[5];

            mid[5] = bytes[4];

            mid[6] = bytes[7];

            mid[7] = bytes[6];

            mid[8] = bytes[8];

            mid[9] = bytes[9];

            mid[10] = bytes[10];

            mid[11] = bytes[11];

            mid[12] = bytes[12];

            mid[13] = bytes[13];

            mid[14] = bytes[14];

            mid[15] = bytes[15];

            System.Guid obj_uuid = new Guid(mid);

            return obj_uuid;
        }



        /// <summary>
        /// Reads the first 8 bytes big-endian; a shorter array throws IndexOutOfRangeException.
        /// Bytes 00 00 00 00 00 00 01 2C give 300.
        /// </summary>
        private static long ToLong(byte[] bytes)
        {

            long ch1 = (255 & bytes[0]);

            long ch2 = (255 & bytes[1]);

            long ch3 = (255 & bytes[2]);

            long ch4 = (255 & bytes[3]);

            long ch5 = (255 & bytes[4]);

            long ch6 = (255 & bytes[5]);

            long ch7 = (255 & bytes[6]);

            long ch8 = (255 & bytes[7]);

            long ch = ((ch1 << 56) | (ch2 << 48) | (ch3 << 40) | (ch4 << 32) | (ch5 << 24) | (ch6 << 16) | (ch7 << 8) | (ch8 << 0));

            return ch;

        }



        /// <summary>
        /// With 10 bytes of data, a count of 11 or -1 throws, while 10 passes.
        /// </summary>
        private static int CheckCount(int count, byte[] data)
        {
            // every element carries at least a length prefix, so the count cannot exceed the encoded size
            if (count < 0 || count > data.Length)
            {
                throw EUU.h("decodeValue", "Invalid collection size: {0}.", new object[] { count });
            }
            return count;
        }



        /// <summary>
        /// Version 3 and above read the count with qi and older versions with qR; ReadValue
        /// switches on the same version, so the two stay consistent.
        /// </summary>
        private static int ReadCount(EJW input, byte protocolVersion)
        {

            int count;

            if (protocolVersion >= 3)
            {

                count = input.qi();

            }
            else
            {

                count = input.qR();
            }

            return count;

        }



        /// <summary>
        /// Version 3 and above read each element with EIJ.a and older versions with EIJ.X.
        /// </summary>
        private static byte[] ReadValue(EJW input, byte protocolVersion)
        {

            byte[] value;

            if (protocolVersion >= 3)
            {

                value = EIJ.a(input);

            }
            else
            {

                value = EIJ.X(input);
            }

            return value;

        }

    }

}
