/*
 * Reads and writes the framed binary messages of a Cassandra-style wire protocol. Each frame has a
 * header of version, flags, stream id, opcode and body length, followed by length-prefixed
 * strings, blobs, string lists, string-to-bytes maps and nested type descriptors. M is the read
 * entry point: it decodes the header through V, rejects or consumes flag-driven sections, then
 * hands the reader to one response class per opcode. Writing takes two steps: X lays down a header
 * with a zeroed length, body helpers append to the same writer, and L then patches the real body
 * length into the finished frame. The type tables convert between numeric type codes and type
 * names in both directions.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace rcp240Y
{
	internal class COq
	{

		public static Encoding B = Encoding.ASCII;
		public static Encoding dfq = Encoding.Unicode;

		/// <summary>
		/// Encoding used for every length-prefixed string read by d and written by E and a(writer,
		/// string).
		/// </summary>
		public static Encoding C = Encoding.UTF8;
		public static long dfr = 1L;

        /// <summary>
        /// From version 3 on, the stream id takes two bytes instead of one, so the header grows
        /// from 8 to 9 bytes; L uses the same split to find the length field.
        /// </summary>
        public static int F(byte version)
		{
			int headerLength = (version >= 3) ? 9 : 8;
			return headerLength;
		}
		public static Csd V(Cie reader)
		{
			// Masking with 127 clears the top bit of the version byte, so a raw value of 0x84
			// yields version 4.
			byte version = (byte)((byte)(127 & reader.Nr()));
			byte flags = (byte)reader.Nr();
			short stream;
			// The stream id is read with Nm from version 3 on and with Nr below it, mirroring the
			// two-byte and one-byte stream fields that X writes.
			if (version >= 3)
			{
			    stream = (short)reader.Nm();
			}
			else
			{
			    stream = (short)reader.Nr();
			}
			byte opCode = (byte)reader.Nr();
			int length = reader.NQ();

			Csd header = new Csd(version, flags, stream, opCode, length);
			return header;
		}
		/// <summary>
		/// Reads one whole response: the header, then the optional flag sections in the order the
		/// bits are tested, then the opcode body, since each step leaves the reader at the start of
		/// the next.
		/// </summary>
		public static Ciz M(Cie reader, KJV<string> warnings)
		{
			Csd header = V(reader);
			// Bits 1 and 2 cannot be handled here and abort parsing with an exception before any
			// body is read.
			if ((header.R() & 1) != 0)
			{
				throw CXs.X("", "Unsupported Flag: {0}.", new object[]
				{
					"COMPRESSION"
				});
			}
			if ((header.R() & 2) != 0)
			{
				throw CXs.X("", "Unsupported Flag: {0}.", new object[]
				{
					"TRACING"
				});
			}
			// The bit-4 section is a string-to-bytes map whose value is discarded; the call only
			// moves the reader past it so that the opcode body starts at the right position.
			if ((header.R() & 4) != 0)
			{
				h(reader);
			}
			// Bit 8 carries a string list that is merged into the caller's warnings only when it
			// is non-empty, so warnings is touched only for frames that really carry warnings.
			if ((header.R() & 8) != 0)
			{
				KJV<string> headerWarnings = a(reader);
				if (headerWarnings.mB() > 0)
				{
					warnings.E(headerWarnings);
				}
			}
			byte opCode = header.L();
			Ciz response = null;
			// Only these seven opcodes are understood; each constructor receives the decoded
			// header and continues reading the body from the same reader, and any other opcode
			// throws rather than returning null.
			switch (opCode)
			{
				case 0:
					response = new CqX(header, reader);
					break;
				case 2:
					response = new CsX(header, reader);
					break;
				case 3:
					response = new CXK(header, reader);
					break;
				case 8:
					response = new Csq(header, reader);
					break;
				case 12:
					response = new CqO(header, reader);
					break;
				case 14:
					response = new CXl(header, reader);
					break;
				case 16:
					response = new CXF(header, reader);
					break;
				default:
					throw CXs.X("parse", "The OpCode '{0}' is not supported.", new object[]
					{
						header.L()
					});
			}
			return response;
		}
		/// <summary>
		/// The length read by Nm is passed straight to mw together with C, so it is a byte count of
		/// UTF-8 data, not a character count.
		/// </summary>
		public static string d(Cie reader)
		{
			int length = reader.Nm();
			string value = reader.mw(length, C);
			return value;
		}
		/// <summary>
		/// A count followed by that many strings read through d; a count of zero or below gives an
		/// empty list.
		/// </summary>
		public static KJV<string> a(Cie reader)
		{
			int count = reader.Nm();
			KJV<string> list = new KJV<string>();
			for (int index = 0; index < count; index++)
			{
				list.Add(d(reader));
			}
			KJV<string> result = list;
			return result;
		}
		/// <summary>
		/// The length is read with NQ; a negative length means null, matching what P writes, while
		/// zero still goes to yH and stays distinct from null.
		/// </summary>
		public static byte[] O(Cie reader)
		{
			int length = reader.NQ();
			byte[] bytes;
			if (length < 0)
			{
				bytes = null;
			}
			else
			{
				bytes = reader.yH(length);
			}
			return bytes;
		}
		/// <summary>
		/// Same null rule as O, but the length prefix is read with Nm, as for strings.
		/// </summary>
		public static byte[] W(Cie reader)
		{
			int length = reader.Nm();
			byte[] bytes;
			if (length < 0)
			{
				bytes = null;
			}
			else
			{
				bytes = reader.yH(length);
			}
			return bytes;
		}
		/// <summary>
		/// Reads the extra data that follows a type code. Code 0 carries a custom type name, 32 and
		/// 34 (list and set in L's table) carry one element type, 33 (map) carries two, 48 is read
		/// by E and 49 (tuple) reads its own element count first. Every other code carries nothing
		/// and yields null, so callers must treat null as a plain type. Nesting recurses through W
		/// and E: a map from text to a list reads the key code, then 32 followed by the list's
		/// element code.
		/// </summary>
		public static CyF I(Cie reader, int typeCode)
		{
			string name;
			CyF type;
			if (typeCode == 0)
			{
				name = d(reader);
				type = new CyF(name);
			}
			else if (typeCode == 32 || typeCode == 34)
			{
				type = W(reader, 1);
			}
			else if (typeCode == 33)
			{
				type = W(reader, 2);
			}
			else if (typeCode == 48)
			{
				type = E(reader);
			}
			else if (typeCode == 49)
			{
				type = W(reader, -1);
			}
			else
			{
				type = null;
			}
			return type;
		}
		/// <summary>
		/// A count, then that many key strings each followed by an O blob, stored with map.n in
		/// stream order; a negative count returns null instead of an empty map.
		/// </summary>
		public static Gtt<string, byte[]> h(Cie reader)
		{
			int count = reader.Nm();
				Gtt<string, byte[]> result;
				if (count < 0)
				{
					result = null;
				}
				else
				{					
				Gtt<string, byte[]> map = new Gtt<string, byte[]>();
				for (int index = 0; index < count; index++)
				{
					string key = d(reader);
					byte[] value = O(reader);
					map.n(key, value);
				}
				result = map;
				}

				return result;
		}
		/// <summary>
		/// Writes a header whose length field is zeroed, so L must be called after the body is
		/// written. From version 3 the stream is split into two big-endian bytes, so stream 300
		/// becomes 1 and 44; below version 3 only the low eight bits of stream are kept.
		/// </summary>
		public static void X(Cib writer, byte version, byte flags, short stream, byte opCode)
        {
            byte[] header;
            if (version >= 3)
            {
                byte streamHigh = (byte)(255 & stream >> 8);
                byte streamLow = (byte)(255 & stream);
                // Indexes 5 to 8 hold the length placeholder that L overwrites starting at offset
                // 5.
                header = new byte[]
                {
                    version,
                    flags,
                    streamHigh,
                    streamLow,
                    opCode,
                    0,
                    0,
                    0,
                    0
                };
            }
            else
            {
                // Eight-byte form: indexes 4 to 7 hold the length placeholder that L overwrites
                // starting at offset 4.
                header = new byte[]
                {
                    version,
                    flags,
                    (byte)(255 & stream),
                    opCode,
                    0,
                    0,
                    0,
                    0
                };
            }
            writer.yQ(header);
        }
		/// <summary>
		/// The byte count is cast to short and written with yB ahead of the UTF-8 bytes, which is
		/// the layout d reads back.
		/// </summary>
		public static void E(Cib writer, string value)
		{
			byte[] bytes = Cib.j(value, C);
			writer.yB((short)bytes.Length);
			writer.yQ(bytes);
		}
		/// <summary>
		/// Same as E, but the byte count goes through yA as an int.
		/// </summary>
		public static void a(Cib writer, string value)
		{
			byte[] bytes = Cib.j(value, C);
			writer.yA(bytes.Length);
			writer.yQ(bytes);
		}
		/// <summary>
		/// Null is written as length -1 and an empty array as 0, and bytes follow only for a
		/// positive length, which matches O's rule that a negative length reads back as null.
		/// </summary>
		public static void P(Cib writer, byte[] value)
		{
			int length = -1;
			if (value == null)
			{
				length = -1;
			}
			else if (value.Length == 0)
			{
				length = 0;
			}
			else
			{
				length = value.Length;
			}
			writer.yA(length);
			if (length > 0)
			{
				writer.yQ(value);
			}
		}
		/// <summary>
		/// Writes one bound value as a length followed by its bytes. UnsetValue writes -2 and null
		/// writes -1, each with no bytes. Otherwise typeCode picks the encoding, and the boxed
		/// value must be exactly the type it is cast to: long for 2, byte[] for 3, bool for 4 and
		/// int for 9, 19 and 20, because unboxing to another type throws InvalidCastException.
		/// Codes 1 and 13 take the value's ToString in ASCII and UTF-8 respectively.
		/// </summary>
		public static void X(Cib writer, int typeCode, object value)
		{
			byte[] bytes;
			if (value is UnsetValue)
        	{
			    writer.yA(-2);
			}
			else if (null == value)
			{
				writer.yA(-1);
			}
			else
			{
				bytes = new byte[0];
				if (1 == typeCode)
				{
					string text = value.ToString();
					bytes = HG.VF(text, "US-ASCII");
					writer.yA(bytes.Length);
					writer.yQ(bytes);
				}
				else if (2 == typeCode)
				{
					writer.yA(8);
					writer.yf((long)value);
				}
				else if (3 == typeCode)
				{
					bytes = (byte[])value;
					writer.yA(bytes.Length);
					writer.yQ(bytes);
				}
				else if (4 == typeCode)
				{
					// A boolean becomes a single byte of 1 or 0 after a length of 1.
					bool flag = (bool)value;
					if (flag)
					{
						bytes = new byte[]
						{
							1
						};
					}
					else
					{
						bytes = new byte[]
						{
							0
						};
					}
					writer.yA(1);
					writer.yQ(bytes);
				}
				else if (13 == typeCode)
				{
					string text = value.ToString();
					bytes = HG.VF(text, "utf-8");
					writer.yA(bytes.Length);
					writer.yQ(bytes);
				}
				else if (19 == typeCode)
				{
					// Codes 19 and 20 announce 2 bytes and 1 byte, then write the int with yB and
					// iZ.
					writer.yA(2);
					writer.yB((int)value);
				}
				else if (20 == typeCode)
				{
					writer.yA(1);
					writer.iZ((int)value);
				}
				else
				{
					// Code 9 is the last accepted code; any other, such as 6 or 12, throws here.
					if (9 != typeCode)
					{
						throw CXs.X("", "Unsupported type code: {0}.", new object[]
						{
							typeCode
						});
					}
					writer.yA(4);
					writer.yA((int)value);
				}
			}
    	}

		/// <summary>
		/// Writes the count with yB, then each key and its value as E strings, in the order map.L()
		/// yields the keys.
		/// </summary>
		public static void n(Cib writer, Gtt<string, string> map)
		{
			writer.yB(map.d());
			CbC keys = map.L();
			while (keys.Nx())
			{
				string key = (string)keys.yZ();
				string value = map.F(key);
				E(writer, key);
				E(writer, value);
			}
		}

		/// <summary>
		/// Writes the list count with yB, then each element with E; a is the matching reader.
		/// </summary>
		public static void u(Cib writer, KJV<string> list)
        {
            writer.yB(list.mB());
            using (CbJ<string> enumerator = list.P())
            {
                while (enumerator.MoveNext())
                {
                    E(writer, enumerator.Current);
                }
            }
        }

		/// <summary>
		/// Finishes a frame started by X. It treats the bytes from writer.NN() as the whole frame
		/// and stores the body length (total minus header size) big-endian at offset 4 below
		/// version 3, or at offset 5 otherwise. For a version 4 frame of 29 bytes the body is 20,
		/// so indexes 5 to 8 become 0, 0, 0, 20. The writer must therefore hold exactly one frame
		/// that starts with the X header.
		/// </summary>
		public static byte[] L(Cib writer, byte version)
        {
            byte[] frame = writer.NN();
            int headerLength = 8;
            int lengthOffset = 4;
            if (version >= 3)
            {
                headerLength = 9;
                lengthOffset = 5;
            }
            int bodyLength = frame.Length - headerLength;
            frame[lengthOffset] = (byte)((uint)(255 & bodyLength >> 24));
            frame[lengthOffset + 1] = (byte)((uint)(255 & bodyLength >> 16));
            frame[lengthOffset + 2] = (byte)((uint)(255 & bodyLength >> 8));
            frame[lengthOffset + 3] = (byte)((uint)(255 & bodyLength));
            return frame;
        }

        /// <summary>
        /// Several codes share a name: 1 and 13 give "string", 7 and 8 give "double", 9 and 19 give
        /// "int", and any unlisted code, including 10, falls back to "string".
        /// </summary>
        public static string L(int typeCode)
        {
            string result;
            switch (typeCode)
            {
                case 0:
                    result = "cassandra:Custom";
                    break;
                case 1:
                    result = "string";
                    break;
                case 2:
                    result = "long";
                    break;
                case 3:
                    result = "binary";
                    break;
                case 4:
                    result = "boolean";
                    break;
                case 5:
                    result = "cassandra:Counter";
                    break;
                case 6:
                    result = "decimal";
                    break;
                case 7:
                    result = "double";
                    break;
                case 8:
                    result = "double";
                    break;
                case 9:
                    result = "int";
                    break;
                case 11:
                    result = "datetime";
                    break;
                case 12:
                    result = "cassandra:Uuid";
                    break;
                case 13:
                    result = "string";
                    break;
                case 14:
                    result = "cassandra:Varint";
                    break;
                case 15:
                    result = "cassandra:Timeuuid";
                    break;
                case 16:
                    result = "cassandra:Inet";
                    break;
                case 17:
                    result = "date";
                    break;
                case 18:
                    result = "time";
                    break;
                case 19:
                    result = "int";
                    break;
                case 20:
                    result = "tinyint";
                    break;
                case 32:
                    result = "cassandra:List";
                    break;
                case 33:
                    result = "cassandra:Map";
                    break;
                case 34:
                    result = "cassandra:Set";
                    break;
                case 48:
                    result = "cassandra:UDT";
                    break;
                case 49:
                    result = "cassandra:Tuple";
                    break;
                default:
                    result = "string";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Reverse of L(int) through HG.FG, but each shared name resolves to one code: "string" and
        /// any unknown name give 13, "double" gives 7 and "int" gives 9. So L(1) passed to this
        /// method returns 13, and L(19) returns 9, not the starting code.
        /// </summary>
        public static int X(string typeName)
        {
            int result;
            if (HG.FG("cassandra:Custom", typeName))
            {
                result = 0;
            }
            else if (HG.FG("string", typeName))
            {
                result = 13;
            }
            else if (HG.FG("long", typeName))
            {
                result = 2;
            }
            else if (HG.FG("binary", typeName))
            {
                result = 3;
            }
            else if (HG.FG("boolean", typeName))
            {
                result = 4;
            }
            else if (HG.FG("cassandra:Counter", typeName))
            {
                result = 5;
            }
            else if (HG.FG("decimal", typeName))
            {
                result = 6;
            }
            else if (HG.FG("double", typeName))
            {
                result = 7;
            }
            else if (HG.FG("int", typeName))
            {
                result = 9;
            }
            else if (HG.FG("tinyint", typeName))
            {
                result = 20;
            }
            else if (HG.FG("datetime", typeName))
            {
                result = 11;
            }
            else if (HG.FG("cassandra:Uuid", typeName))
            {
                result = 12;
            }
            else if (HG.FG("cassandra:Timeuuid", typeName))
            {
                result = 15;
            }
            else if (HG.FG("date", typeName))
            {
                result = 17;
            }
            else if (HG.FG("time", typeName))
            {
                result = 18;
            }
            else if (HG.FG("cassandra:Inet", typeName))
            {
                result = 16;
            }
            else if (HG.FG("cassandra:List", typeName))
            {
                result = 32;
            }
            else if (HG.FG("cassandra:Map", typeName))
            {
                result = 33;
            }
            else if (HG.FG("cassandra:Set", typeName))
            {
                result = 34;
            }
            else if (HG.FG("cassandra:UDT", typeName))
            {
                result = 48;
            }
            else if (HG.FG("cassandra:Tuple", typeName))
            {
                result = 49;
            }
            else
            {
                result = 13;
            }
            return result;
        }
        /// <summary>
        /// Translates a type code into a second numeric code. Custom, text, inet, the collections,
        /// UDT, tuple and every unlisted code share 16; codes 2, 5 and 14 share 12; codes 12 and 15
        /// share 23.
        /// </summary>
        public static int I(int typeCode)
        {
            int result;
            switch (typeCode)
            {
                case 0:
                case 1:
                case 13:
                case 16:
                case 32:
                case 33:
                case 34:
                case 48:
                case 49:
                    result = 16;
                    break;
                case 2:
                    result = 12;
                    break;
                case 3:
                    result = 1;
                    break;
                case 4:
                    result = 3;
                    break;
                case 5:
                    result = 12;
                    break;
                case 6:
                    result = 7;
                    break;
                case 7:
                    result = 8;
                    break;
                case 8:
                    result = 15;
                    break;
                case 9:
                    result = 11;
                    break;
                case 11:
                    result = 6;
                    break;
                case 12:
                case 15:
                    result = 23;
                    break;
                case 14:
                    result = 12;
                    break;
                case 17:
                    result = 5;
                    break;
                case 18:
                    result = 17;
                    break;
                case 19:
                    result = 10;
                    break;
                case 20:
                    result = 14;
                    break;
                default:
                    result = 16;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Reads keyspace and type names, a field count, then for each field its name, its type
        /// code and that code's nested data through I, so a field may itself be a collection or a
        /// UDT.
        /// </summary>
        private static CyF E(Cie reader)
        {
            string keyspace = d(reader);
            string typeName = d(reader);
            int count = reader.Nm();
            string[] fieldNames = new string[count];
            int[] fieldTypeCodes = new int[count];
            CyF[] fieldTypes = new CyF[count];
            for (int index = 0; index < count; index++)
            {
                fieldNames[index] = d(reader);
                fieldTypeCodes[index] = reader.Nm();
                fieldTypes[index] = I(reader, fieldTypeCodes[index]);
            }
            CyF result = new CyF(keyspace, typeName, fieldTypeCodes, fieldTypes, fieldNames);
            return result;
        }
        private static CyF W(Cie reader, int count)
        {
            if (count == -1)
            {
                count = reader.Nm();
            }
            int[] typeCodes = new int[count];
            CyF[] types = new CyF[count];
            for (int index = 0; index < count; index++)
            {
                typeCodes[index] = reader.Nm();
                types[index] = I(reader, typeCodes[index]);
            }
            CyF result = new CyF((string)null, (string)null, typeCodes, types, (string[])null);
            return result;
        }
    }
}
