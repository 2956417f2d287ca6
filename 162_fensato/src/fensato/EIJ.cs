/*
 * Encodes and decodes frames of the Cassandra native binary protocol. Reading starts in K, which
 * parses the header with m, rejects compression and tracing, moves past the optional custom
 * payload and warnings, then picks a result type by opcode; r, S, a, X and U decode the protocol's
 * string, list, bytes, value and map forms. Writing runs in a fixed order: V puts a header with a
 * zero length field into the EJO writer, the other writers append the body, and w patches the real
 * body length into the header. The rest translates between type codes, spec type names and nested
 * type descriptors.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace fensato
{
    internal class EIJ
    {
        public static System.Text.Encoding D
            = System.Text.Encoding.ASCII;
        public static System.Text.Encoding Q
            = System.Text.Encoding.Unicode;
        public static System.Text.Encoding dgy
            = System.Text.Encoding.UTF8;
        public static long O
            = 1;
        /// <summary>
        /// Returns the header size for a protocol version: 9 bytes from version 3 on and 8 before,
        /// matching the two layouts V writes and w patches.
        /// </summary>
        public static int K(byte c)
        {
            int about = c >= 3 ? 9 : 8;
            return about;
        }
        public static Edy m(EJW reader)
        {
            // The top bit of the first byte is masked off so only the version number is left to
            // choose the layout; for example 0x84 yields 4.
            byte stackID = (byte)(0x7f &
                reader.qM());
            int about = K(stackID);
            byte flag = (byte)
                reader.qM();
            short streamID;
            // Version 3 and above carry a two-byte stream id and older versions a single byte, the
            // same split used by the header layouts in V.
            if (stackID >= 3)
            {
                streamID = (short)
                    reader.qR();
            }
            else
            {
                streamID = (short)
                    reader.qM();
            }
            byte opCode = (byte)
                reader.qM();
            // This is the size of the body that follows the header, the same value w stores when a
            // frame is written.
            int length = reader.qi();
            var frame = new Edy(
                stackID,
                flag,
                streamID,
                opCode,
                length);
            return frame;
        }
        public static EJd
            K(EJW reader, VJI<string> warnings)
        {
            // Flags are handled in frame order: compression and tracing cannot be handled and
            // throw, while a custom payload and then warnings must be read before the body so the
            // reader sits at the body's start.
            var frame = m(reader);
            if ((frame.c() & 1) != 0)
            {
                throw EUU.h("",
                        "Unsupported Flag: {0}.",
                        "COMPRESSION");
            }
            if ((frame.c() & 2) != 0)
            {
                throw EUU.h("",
                        "Unsupported Flag: {0}.",
                        "TRACING");
            }
            if ((frame.c() & 4) != 0)
            {
                // The payload must be read so the reader moves past it to the next section.
                var customPayload = U(reader);
            }
            if ((frame.c() & 8) != 0)
            {
                var tempWarnings = S(reader);
                if (tempWarnings.dH() > 0)
                {
                    warnings.L(
                        tempWarnings);
                }
            }
            var opCode = frame.b();
            EJd result = null;
            // Each supported opcode maps to one result type that reads its own body from the same
            // reader; any other opcode throws, so an unknown response is not skipped.
            switch (opCode)
            {
                case 0:
                    result = new ETS(frame, reader);
                    break;
                case 2:
                    result = new EdS(frame, reader);
                    break;
                case 3:
                    result = new EJM(frame, reader);
                    break;
                case 8:
                    result = new EdJ(frame, reader);
                    break;
                case 12:
                    result = new ETb(frame, reader);
                    break;
                case 14:
                    result = new EJC(frame, reader);
                    break;
                case 16:
                    result = new EJN(frame, reader);
                    break;
                default:
                    throw EUU.h("parse",
                                "The OpCode '{0}' is not supported.",
                                frame.b());
            }
            return result;
        }
        public static string r(EJW reader)
        {
            // [string]
            // A [uint16] n, followed by n bytes
            // representing a UTF-8 string.
            int strLen = reader.qR();
            string retStr = reader.AG(strLen, dgy);
            return retStr;
        }
        public static VJI<string>
            S(EJW reader)
        {
            // [string list] 
            // A [short] n, followed by n [string].
            int count = reader.qR();
            var strings = new VJI<string>();
            // A count of zero or less gives an empty list.
            for (int i = 0; i < count; i++)
            {
                strings.Add(r(reader));
            }
            return strings;
        }
        public static byte[] a(EJW reader)
        {
            // [bytes]
            // A [int] n, followed by n bytes if n >= 0.
            // If n < 0, no byte should follow and
            // the value represented is `null`.
            int bytesCount = reader.qi();
            byte[] bytes;
            // Any negative count, not only -1, yields null, and no bytes are consumed.
            if (bytesCount < 0)
            {
                bytes = null;
            }
            else
            {
                bytes = reader.yi(bytesCount);
            }
            return bytes;
        }
        public static byte[] X(EJW reader)
        {
            // [value]
            // A [int] n, followed by n bytes if n >= 0.
            // If n == -1 no byte should follow and
            // the value represented is `null`.
            // If n == -2 no byte should follow and
            // the value represented is `not set` not resulting in any change to the existing value.
            // n < -2 is an invalid value and results in an error.
            int valueSize = reader.qi();
            byte[] valueBytes;
            // Every negative size, including -1 and -2, returns null and consumes no bytes.
            if (valueSize < 0)
            {
                valueBytes = null;
            }
            else
            {
                valueBytes = reader.yi(valueSize);
            }
            return valueBytes;
        }
        public static OJM<string, byte[]>
            U(EJW reader)
        {
            // A [string bytes] n, followed by n pairs of <string> <bytes>.
            int mapCount = reader.qR();
            // A negative count returns null instead of an empty map; a count of zero returns an
            // empty map.
            if (mapCount < 0)
            {
                return null;
            }
            var ret = new OJM<string, byte[]>();
            for (int i = 0; i < mapCount; i++)
            {
                // Each key is a [string] and each value a [bytes], so a value may be null.
                string key = r(reader);
                byte[] value = a(reader);
                ret.n(key, value);
            }
            return ret;
        }
        public static void V(EJO writer,
            byte version, byte flag, short stream, byte opCode)
        {
            byte[] header;
            // From version 3 the header is 9 bytes with the stream id split big-endian into two
            // bytes, before that 8 bytes with only the low byte of the stream id; in both the last
            // four bytes are a zero length placeholder that w fills once the body is written.
            // Example: stream 300 (0x012C) gives 0x01 then 0x2C.
            if (version >= 3)
            {
                byte boundary1 = (byte)(0xFF
                    & (stream >> 8));
                byte boundary2 = (byte)(0xFF
                    & stream);
                header = new byte[]
                    {
                        version,
                        flag,
                        boundary1,
                        boundary2,
                        opCode,
                        0,
                        0,
                        0,
                        0
                    };
            }
            else
            {
                header = new byte[]
                    {
                        version,
                        flag,
                        (byte)(0xFF & stream),
                        opCode,
                        0,
                        0,
                        0,
                        0
                    };
            }
            writer.yl(header);
        }
        // string
        public static void r(EJO writer, string s)
        {
            byte[] strBytes = EJO.S(s, dgy);
            // The prefix counts the bytes of the encoded form, not the characters of s.
            writer.yE((short)strBytes.Length);
            writer.yl(strBytes);
        }
        // long string
        public static void S(EJO writer, string s)
        {
            byte[] strBytes = EJO.S(s, dgy);
            // Same layout as the [string] writer but the length is passed as an int instead of
            // being narrowed to short.
            writer.yB(strBytes.Length);
            writer.yl(strBytes);
        }
        // bytes, The bytes can be null
        public static void a(EJO writer, byte[] bytes)
        {
            // Null is written as length -1 with no payload and an empty array as length 0 with no
            // payload; only a positive length is followed by the bytes.
            int bytesCount = -1;
            if (null == bytes)
            {
                bytesCount = -1;
            }
            else if (bytes.Length == 0)
            {
                bytesCount = 0;
            }
            else
            {
                bytesCount = bytes.Length;
            }
            writer.yB(bytesCount);
            if (bytesCount > 0)
            {
                writer.yl(bytes);
            }
        }
        // value
        public static void r(
            EJO writer,
            int type, object value)
        {
            // The EIU sentinel is checked before null and written as size -2 (not set) and null as
            // -1; any other value is written as a size followed by its encoding for the given type
            // code.
            if (value is EIU)
            {
                writer.yB(-2);
            }
            else if (null == value)
            {
                writer.yB(-1);
            }
            else
            {
                var valueBytes = new byte[0];
                // The casts below unbox or cast exactly, so the value's runtime type must match:
                // code 2 needs a long, codes 9, 19 and 20 an int, code 4 a bool and code 3 a
                // byte[]; anything else throws InvalidCastException.
                switch (type)
                {
                    case 1: // ascii
                        var valueStr = value.ToString();
                        valueBytes = PP.MU(valueStr,
                            "US-ASCII");
                        writer.yB(valueBytes.Length);
                        writer.yl(valueBytes);
                        break;
                    case 2: // bigint
                        writer.yB(8);
                        writer.yd((long)value);
                        break;
                    case 3: // blob
                        valueBytes = (byte[])value;
                        writer.yB(valueBytes.Length);
                        writer.yl(valueBytes);
                        break;
                    case 4: // boolean
                        var valueBool = (bool)value;
                        if (valueBool)
                        {
                            valueBytes = new byte[] { 0x01 };
                        }
                        else
                        {
                            valueBytes = new byte[] { 0x00 };
                        }
                        writer.yB(1);
                        writer.yl(valueBytes);
                        break;
                    case 13: // UTF8
                        valueStr = value.ToString();
                        valueBytes = PP.MU(valueStr,
                            "utf-8");
                        writer.yB(valueBytes.Length);
                        writer.yl(valueBytes);
                        break;
                    case 19: // short
                        // smallint and tinyint arrive as int and are written with sizes 2 and 1.
                        writer.yB(2);
                        writer.yE((int)value);
                        break;
                    case 20: // tinyint
                        writer.yB(1);
                        writer.yt((int)value);
                        break;
                    case 9: // int
                        writer.yB(4);
                        writer.yB((int)value);
                        break;
                    default:
                        // Codes without an encoder here, such as uuid or timestamp, throw rather
                        // than write a partial value.
                        throw EUU.h("",
                                "Unsupported type code: {0}.",
                                type);
                }
            }
        }
        // string map
        public static void X(EJO writer,
            OJM<string, string> map)
        {
            // After the prefix, each key and the value looked up for it are written as two
            // [string] entries through r.
            writer.yE(map.n());
            for (var enu = map.V();
                enu.qN(); )
            {
                string key = (string)enu.qW();
                string value = map.m(key);
                EIJ.r(writer,
                    key);
                EIJ.r(writer,
                    value);
            }
        }
        // string list
        public static void U(EJO writer,
            VJI<string> list)
        {
            // Same shape as the string map: a prefix, then each element as a [string] in iteration
            // order.
            writer.yE(list.dH());
            using (var iterator = list.m())
            {
                while (iterator.MoveNext())
                {
                    string str = iterator.get_Current();
                    EIJ.r(writer, str);
                }
            }
        }
        public static byte[] w(EJO writer, byte stackID)
        {
            // Fill the length field in header.
            byte[] body = writer.qF();
            // lenFieldIndex is the header size (8, or 9 from version 3) and offset is where the
            // four-byte length field starts inside the header (4, or 5).
            int lenFieldIndex = 8;
            int offset = 4;
            if (stackID >= 3)
            {
                lenFieldIndex = 9;
                offset = 5;
            }
            // Total length of [bytes] minus total length of header.
            // That's, exclude header length from total length.
            int bodyLen = body.Length - lenFieldIndex;
            // Convert positive integer to [bytes].
            body[offset] = (byte)(0xff &
                (bodyLen >> 0x18));
            body[offset + 1] = (byte)(0xff &
                (bodyLen >> 0x10));
            body[offset + 2] = (byte)(0xFF &
                (bodyLen >> 0x08));
            body[offset + 3] = (byte)(0xff & bodyLen);
            return body;
        }
        public static string w(int optionId)
        {
            // Several codes share a name (ascii and varchar give string, double and float give
            // double, int and smallint give int) and any unlisted code, including 10, becomes
            // string, so o cannot always recover the code that went in.
            string retStr = "";
            switch (optionId)
            {
                case 0: //custom
                    retStr = "cassandra:Custom";
                    break;
                case 1://ascii
                    retStr = "string";
                    break;
                case 2://bigint
                    retStr = "long";
                    break;
                case 3://blob
                    retStr = "binary";
                    break;
                case 4://boolean
                    retStr = "boolean";
                    break;
                case 5://counter
                    retStr = "cassandra:Counter";
                    break;
                case 6://decimal
                    retStr = "decimal";
                    break;
                case 7://double
                    retStr = "double";
                    break;
                case 8://float
                    retStr = "double";
                    break;
                case 9: //int
                    retStr = "int";
                    break;
                case 11: //timestamp
                    retStr = "datetime";
                    break;
                case 12: //uuid
                    retStr = "cassandra:Uuid";
                    break;
                case 13: //varchar
                    retStr = "string";
                    break;
                case 14: //varint
                    retStr = "cassandra:Varint";
                    break;
                case 15: //timeuuid
                    retStr = "cassandra:Timeuuid";
                    break;
                case 16: //inet
                    retStr = "cassandra:Inet";
                    break;
                case 17: //date
                    retStr = "date";
                    break;
                case 18: //time
                    retStr = "time";
                    break;
                case 19: //smallint
                    retStr = "int";
                    break;
                case 20: //tinyint
                    retStr = "tinyint";
                    break;
                case 32: //list
                    retStr = "cassandra:List";
                    break;
                case 33: //map
                    retStr = "cassandra:Map";
                    break;
                case 34: //set
                    retStr = "cassandra:Set";
                    break;
                case 48: //udt
                    retStr = "cassandra:UDT";
                    break;
                case 49: //tuple
                    retStr = "cassandra:Tuple";
                    break;
                default:
                    retStr = "string";
                    break;
            }
            return retStr;
        }
        public static int o(String specType)
        {
            // Reverse of w but not an exact inverse: each shared name maps back to one code, so
            // string gives 13, double 7 and int 9, and any unmatched name also gives 13. Example:
            // smallint 19 becomes int through w and then 9 here.
            int retInt;
            if (PP.xc(
                    "cassandra:Custom",
                    specType))
            {
                retInt = 0;
            }
            else if (PP.xc(
                    "string",
                    specType))
            {
                retInt = 13;
            }
            else if (PP.xc(
                    "long",
                    specType))
            {
                retInt = 2;
            }
            else if (PP.xc(
                    "binary",
                    specType))
            {
                retInt = 3;
            }
            else if (PP.xc(
                    "boolean",
                    specType))
            {
                retInt = 4;
            }
            else if (PP.xc(
                    "cassandra:Counter",
                    specType))
            {
                retInt = 5;
            }
            else if (PP.xc(
                    "decimal",
                    specType))
            {
                retInt = 6;
            }
            else if (PP.xc(
                    "double",
                    specType))
            {
                retInt = 7;
            }
            else if (PP.xc(
                    "int",
                    specType))
            {
                retInt = 9;
            }
            else if (PP.xc(
                    "tinyint",
                    specType))
            {
                retInt = 20;
            }
            else if (PP.xc(
                    "datetime",
                    specType))
            {
                retInt = 11;
            }
            else if (PP.xc(
                    "cassandra:Uuid",
                    specType))
            {
                retInt = 12;
            }
            else if (PP.xc(
                    "cassandra:Timeuuid",
                    specType))
            {
                retInt = 15;
            }
            else if (PP.xc(
                    "date",
                    specType))
            {
                retInt = 17;
            }
            else if (PP.xc(
                    "time",
                    specType))
            {
                retInt = 18;
            }
            else if (PP.xc(
                    "cassandra:Inet",
                    specType))
            {
                retInt = 16;
            }
            else if (PP.xc(
                    "cassandra:List",
                    specType))
            {
                retInt = 32;
            }
            else if (PP.xc(
                    "cassandra:Map",
                    specType))
            {
                retInt = 33;
            }
            else if (PP.xc(
                    "cassandra:Set",
                    specType))
            {
                retInt = 34;
            }
            else if (PP.xc(
                    "cassandra:UDT",
                    specType))
            {
                retInt = 48;
            }
            else if (PP.xc(
                    "cassandra:Tuple",
                    specType))
            {
                retInt = 49;
            }
            else
            {// default Specification Type
                retInt = 13;
            }
            return retInt;
        }
        public static int P(int optionId)
        {
            // Maps a protocol type code into a separate numbering; custom, text, uuid, inet,
            // collection, user type, tuple and unknown codes all share the result 16, and bigint,
            // varint and counter share 12.
            int retInt;
            switch (optionId)
            {
                case 0: // custom
                case 1: // ascii
                case 12: // uuid
                case 13: // UTF8
                case 15: // timeuuid
                case 16: // inet
                case 32: // list
                case 33: // map
                case 34: // set
                case 48: // udt
                case 49: // tuple
                    retInt = 16;
                    break;
                case 2: // bigint
                    retInt = 12;
                    break;
                case 3: // blob
                    retInt = 1;
                    break;
                case 4: // boolean
                    retInt = 3;
                    break;
                case 6: // decimal
                    retInt = 7;
                    break;
                case 7: // double
                    retInt = 8;
                    break;
                case 8: // float
                    retInt = 15;
                    break;
                case 9: // int
                    retInt = 11;
                    break;
                case 14: // varint
                    retInt = 12;
                    break;

                case 5: // counter
                    retInt = 12;
                    break;
                case 11: // timestamp
                    retInt = 6;
                    break;
                case 17: // date
                    retInt = 5;
                    break;
                case 18: // time
                    retInt = 17;
                    break;
                case 19: // smallint
                    retInt = 10;
                    break;
                case 20: // tinyint
                    retInt = 2;
                    break;
                default:
                    retInt = 16;
                    break;
            }
            return retInt;
        }
        /// <summary>
        /// Reads a user-defined type: keyspace and type name strings, a field count, then for each
        /// field its name, its type code and any nested descriptor through m, so nested types are
        /// read recursively.
        /// </summary>
        private static DataTypeDescriptor L(EJW reader)
        {
            // <type>[<type>...] 
            // Indicates the content type for rows.
            string ksName = r(reader);
            string name = r(reader);
            int colsCount = reader.qR();
            string[] colsName = new string[colsCount];
            int[] optionIds = new int[colsCount];
            DataTypeDescriptor[] optionValues = new DataTypeDescriptor[colsCount];
            for (int i = 0; i < colsCount; i++)
            {
                colsName[i] = r(reader);
                optionIds[i] = reader.qR();
                optionValues[i] = m(reader, optionIds[i]);
            }
            var specVal = new DataTypeDescriptor(ksName,
                            name, optionIds,
                            optionValues, colsName);
            return specVal;
        }
        /// <summary>
        /// Reads n element types, each a type code followed by its nested descriptor from m; lists
        /// and sets pass 1, maps pass 2 (key then value), and tuples pass -1.
        /// </summary>
        private static DataTypeDescriptor o(EJW reader, int n)
        {
            // [short] 
            // n, followed by n [option] representing the types of
            // the arguments of the query.
            if (-1 == n)
            {
                // Only the tuple case reaches here, reading its element count from the stream
                // before the elements.
                n = reader.qR();
            }
            var columnIds = new int[n];
            var optionValues = new DataTypeDescriptor[n];
            for (int i = 0; i < n; i++)
            {
                columnIds[i] = reader.qR();
                optionValues[i] = m(reader, columnIds[i]);
            }
            // Element descriptors carry no keyspace, type name or field names.
            var specVal = new DataTypeDescriptor(null, null,
                            columnIds, optionValues, null);
            return specVal;
        }
        /// <summary>
        /// Reads the extra type information that follows a type code: a string for custom, element
        /// types for collections and tuples, field definitions for user types. Simple types carry
        /// nothing more and return null without reading, which keeps the reader aligned for the
        /// next field.
        /// </summary>
        public static DataTypeDescriptor m(EJW reader, int optionId)
        {
            // If custom type, the type is followed by an immediate value.
            if (0 == optionId)
            {
                var customType = r(reader);
                var specVal = new DataTypeDescriptor(customType);
                return specVal;
            }
            else if (32 == optionId || 34 == optionId)
            {
                //list, set
                //one value
                var oneValue = o(reader, 1);
                return oneValue;
            }
            else if (33 == optionId)
            {
                //map
                //key value
                var oneKeyValue = o(reader, 2);
                return oneKeyValue;
            }
            else if (48 == optionId)
            {
                //udt
                var udtValue = L(reader);
                return udtValue;
            }
            else if (49 == optionId)
            {
                //tuple
                var tupleValue = o(reader, -1);
                return tupleValue;
            }
            return null;
        }
    }
    /// <summary>
    /// A simple value holder type. Represents the <code>not set</code> value.
    /// </summary>
    internal sealed class EIU
    {
        /// <summary>
        /// The private constructor leaves K as the only instance, which the value writer recognises
        /// by type to write the not-set size -2.
        /// </summary>
        private EIU()
        {
        }
        public static EIU K
            = new EIU();
    }
}
