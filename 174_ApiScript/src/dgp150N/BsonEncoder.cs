/*
 * Serializes an NxC document into BSON bytes. Encode creates a BsonByteIO buffer, and
 * WriteDocument emits the document frame and one element per key. WriteValue dispatches on each
 * element's type code, recursing into WriteDocument for nested documents, arrays and
 * code-with-scope values, and into WriteBinary for binary data. IOExceptions raised by the buffer
 * are rewrapped as NSF, and WriteValue wraps every exception, including an NSF thrown by a nested
 * call, in another NSF.
 */
using System;
using Ugml;

namespace dgp150N
{
	/// <summary>
	/// BSON (Binary JSON) serializer
	/// </summary>
	internal class BsonEncoder
	{
		/// <param name="document">
		/// BSON
		/// </param>
		/// <returns> byte[]
		/// </returns>
		/// <throws>  Exception </throws>
		public byte[] Encode(NxC document) {
			BsonByteIO output = new BsonByteIO();
			WriteDocument(output, document);
			byte[] buffer = output.ToArray();
			return buffer;
		}
		
		/// <param name="output">ByteIO
		/// </param>
		/// <param name="document">no null
		/// </param>
		/// <throws>  Exception </throws>
		private static void WriteDocument(BsonByteIO output, NxC document) {
			try {
				// The int32 from gS() fills the slot where the BSON layout puts a document's byte
				// length; the elements follow, and a single 0 byte closes the document at the end.
				output.WriteInt32(document.gS());
				for (int index = 0; index < document.i(); index++) {
					string key = document.W(index);
					// Keys are fetched by index and then resolved through U(key); a null or empty
					// key aborts the whole encode, while a null entry is skipped and nothing is
					// written for it.
					if (key == null || !(key.Length > 0)) {
						throw new NSF(Nxv.q);
					}
					NxB entry = document.U(key);
					if (entry != null) {
						int type = entry.y();
						string name = entry.x();
						object value = entry.J();
						if (name == null || !(name.Length > 0)) {
							throw new NSF(Nxv.V);
						}
						// WriteByte keeps only the low 8 bits of the type code, so 65535 is
						// written as the byte 0xFF.
						output.WriteByte(entry.y());
						output.WriteCString(name);
						WriteValue(output, type, value);
					}
				}

				output.WriteByte(0);
			}
			catch (System.IO.IOException e) {
				throw new NSF(e);
			}
		}
		
		/// <param name="output">
		/// </param>
		/// <param name="binary">not null
		/// </param>
		/// <throws>  Exception </throws>
		private static void WriteBinary(BsonByteIO output, NxL binary) {
			try {
				byte[] data = binary.gu();
				// Subtype 2 carries a second inner length: 10 data bytes are written as 14, then
				// 2, then 10, then the bytes; any other subtype is written as 10, the subtype,
				// then the bytes.
				if (binary.gV() == 2) {
					output.WriteInt32(data.Length + 4);
					output.WriteByte(binary.gV());
					output.WriteInt32(data.Length);
				}
				else {
					output.WriteInt32(data.Length);
					output.WriteByte(binary.gV());
				}
				output.WriteBytes(data);
			}
			catch (System.IO.IOException e) {
				throw new NSF(e);
			}
		}
		
		/// <param name="output">
		/// </param>
		/// <param name="code">not null
		/// </param>
		/// <throws>  Exception </throws>
		private static void WriteCodeWithScope(BsonByteIO output, Nxx code) {
			try {
				output.WriteInt32(code.gS());
				output.WriteString(code.p());
				WriteDocument(output, code.h());
			}
			catch (System.IO.IOException e) {
				throw new NSF(e);
			}
		}
		
		/// <exception cref="IOException">
		/// </exception>
		/// <exception cref="BSONException">
		/// </exception>
		private static int WriteValue(BsonByteIO output, int type, object value) {
			// size is returned as 12 only for type 7, whose bytes come raw from d(); every other
			// type returns 0.
			int size = 0;
			try {
				switch (type) {

				case 1:
						output.WriteDouble((double)value);
						break;

				case 2:
						output.WriteString((string)value);
						break;

				case 65535:
						output.WriteCString((string)value);
						break;

				case 3:
						WriteDocument(output, (NxC)value);
						break;

				case 4:
						WriteDocument(output, (NxH)value);
						break;

				case 5:
						WriteBinary(output, (NxL)value);
						break;

				case 6:
						// Undefined (6), DBPointer (12) and Symbol (14) values are refused with
						// NSF, as is any code not listed in the switch.
						throw new NSF(Nxv.r + "Type: BSON_TYPE_UNDEFINED");
				case 7:
						output.WriteBytes(((NxZ)value).d());
						size = 12;
						break;

				case 8:
						if ((bool)value) {
							output.WriteByte(1);
						}
						else {
							output.WriteByte(0);
						}
						break;

				case 9:
						output.WriteInt64((long)value);
						break;

				// Types 10, 255 and 127 write no payload, only the type byte and the name already
				// written by WriteDocument.
				case 10:
						break;

				case 11:
						output.WriteCString(((NBr)value).t());
						output.WriteCString(((NBr)value).F());
						break;

				case 12:
						throw new NSF(Nxv.r + "Type: BSON_TYPE_DBPOINTER");
				case 13:
						output.WriteString(((NxP)value).p());
						break;

				case 14:
						throw new NSF(Nxv.r + "Type: BSON_TYPE_SYMBOL");
				case 15:
						WriteCodeWithScope(output, (Nxx)value);
						break;

				case 16:
						output.WriteInt32((int)value);
						break;

				case 17:
						output.WriteInt64((long)value);
						break;

				case 18:
						output.WriteInt64((long)value);
						break;

				case 255:
						break;

				case 127:
						break;

				default:
						throw new NSF(Nxv.r + "Type: " + type);
				}
			}
			catch (System.Exception e) {
				throw new NSF(e);
			}
			return size;
		}
	}
}
