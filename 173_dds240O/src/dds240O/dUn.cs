/*
 * Exposes the fields of one DNS resource record by index, with field names and counts taken from a
 * static table keyed by type code. When built from rdata bytes, T(int) decodes the requested field
 * straight from the record data, following name compression pointers through ReadLabels. Otherwise
 * the field values come from a space-separated write value, or from a prepared list read through
 * x. Callers pick a field with B(int) and then read it with T(). The result is cached in
 * fieldValue until the index changes, and k, w and B choose between the read and write fields by
 * whether rdata is null.
 */
using System;
using System.Collections;

namespace dds240O
{
	internal sealed class dUn : dOt
	{
		/// <summary>
		/// Indexed directly by DNS type code; codes with no entry stay null and count as unknown,
		/// so F() reports 0 fields for them.
		/// </summary>
		private static DnsRecordType[] recordTypes;

		static dUn()
		{
			recordTypes = new DnsRecordType[256];

			for (int index = 0; index < 256; index++)
				recordTypes[index] = null;

			// The order of each name array must match the order in which T(int) decodes fields;
			// for SOA, index 0 is read as a name and indexes 2 to 6 as four-byte numbers.
			recordTypes[1] = new DnsRecordType("A", new string[1] {"ADDRESS"});
			recordTypes[2] = new DnsRecordType("NS", new string[1] {"DNAME"});
			recordTypes[3] = new DnsRecordType("MD", new string[1] {"MADNAME"});
			recordTypes[4] = new DnsRecordType("MF", new string[1] {"MADNAME"});
			recordTypes[5] = new DnsRecordType("CNAME", new string[1] {"CNAME"});
			recordTypes[6] = new DnsRecordType("SOA", new string[7] {"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"});
			recordTypes[7] = new DnsRecordType("MB", new string[1] {"MADNAME"});
			recordTypes[8] = new DnsRecordType("MG", new string[1] {"MGMNAME"});
			recordTypes[9] = new DnsRecordType("MR", new string[1] {"NEWNAME"});
			recordTypes[10] = new DnsRecordType("NULL", new string[0]);
			recordTypes[11] = new DnsRecordType("WKS", new string[3] {"ADDRESS", "PROTOCOL", "SERVICEMAP"});
			recordTypes[12] = new DnsRecordType("PTR", new string[1] {"PTRDNAME"});
			recordTypes[13] = new DnsRecordType("HINFO", new string[2] {"CPU", "OS"});
			recordTypes[14] = new DnsRecordType("MINFO", new string[2] {"RMAILBX", "EMAILBX"});
			recordTypes[15] = new DnsRecordType("MX", new string[2] {"PREFERENCE", "EXCHANGE"});
			recordTypes[16] = new DnsRecordType("TXT", new string[1] {"TXT"});
			recordTypes[17] = new DnsRecordType("RP", new string[2] {"MBOXDNAME", "TXTDNAME"});
			recordTypes[18] = new DnsRecordType("AFSDB", new string[2] {"SUBTYPE", "HOSTNAME"});
			recordTypes[19] = new DnsRecordType("X25", new string[1] {"PSDNADDRESS"});
			recordTypes[20] = new DnsRecordType("ISDN", new string[1] {"ISDNADDRESS"});
			recordTypes[21] = new DnsRecordType("RT", new string[2] {"PREFERENCE", "INTERMEDIATE"});
			recordTypes[28] = new DnsRecordType("AAAA", new string[1] {"ADDRESS"});
			recordTypes[33] = new DnsRecordType("SRV", new string[4] {"PRIORITY", "WEIGHT", "PORT", "TARGET"});
			recordTypes[35] = new DnsRecordType("NAPTR", new string[6] {"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
			recordTypes[37] = new DnsRecordType("CERT", new string[4] {"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"});
			recordTypes[38] = new DnsRecordType("A6", new string[3] {"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"});
			recordTypes[39] = new DnsRecordType("DNAME", new string[1] {"DNAME"});
		}

		// fields

		private int fieldIndex = -1;

		// private fields used in read mode
		private byte[] rdata = null;
		/// <summary>
		/// Offset in rdata where this record's data starts; rdata can hold more than the record,
		/// because compression pointers followed by ReadLabels are offsets into the same array.
		/// </summary>
		private int rdataOffset = 0;
		private string recordName = "";
		private int recordClass = 0;
		private int recordType = 0;
		/// <summary>
		/// Only the CERT case reads this, to size the trailing certificate bytes.
		/// </summary>
		private int rdataLength = 0;

		// private fields used in write mode
		private ArrayList values = new ArrayList();
		private string writeName = null;
		private int writeType = 0;
		private int writeClass = 0;
		/// <summary>
		/// Space-separated field values; T(int) takes part c, or the last part when c is negative.
		/// </summary>
		private string writeValue = null;

		// current field value
		private IId fieldValue = new IId();

		public dUn() {}

		// constructor used for read mode
		public dUn(byte[] c, int e, int f, string h, int i, int l)
		{
			rdata = c;
			rdataOffset = e;
			recordName = h;
			recordClass = i;
			recordType = l;
			rdataLength = f;
		}

		// constructor used for write mode
		public dUn(string c, int e, int f, string h)
		{
			writeName = c;
			writeType = e;
			writeClass = f;
			writeValue = h;
		}

		/// <summary>
		/// List-backed form: T(int) sends every read to x whenever values is not empty, and e is
		/// stored as rdataLength.
		/// </summary>
		public dUn(ArrayList c, int e, string f, int h, int i)
		{
			values = c;
			recordName = f;
			recordClass = h;
			recordType = i;
			rdataLength = e;
		}

		public string k()
		{
			return (rdata == null ? writeName : recordName);
		}

		private bool IsKnownType()
		{
			// Type 28 maps to AAAA and counts as known, type 22 falls in a gap of the table and
			// does not, and 0 is excluded explicitly.
			return (B() > 0 && B() < 256 && recordTypes[B()] != null);
		}

        public int F()
		{
			return (IsKnownType() ? recordTypes[B()].h : 0);
		}
		
		public void B(int c)
		{
			// Valid indexes run from 0 to F() - 1; for an unknown type F() is 0, so every index
			// throws 221.
			if (c < 0 || c >= F())
				throw new WIk(221, "Field index out of range.");

			// The readers refill fieldValue only when its Y() is 0, so clearing it on an index
			// change keeps the value of the previous field from being returned.
			if (fieldIndex != c)
			{
				fieldIndex = c;
				fieldValue.T();
			}
		}

		public string a()
		{
            // Uses the index last set by B(int), so B(int) must be called first.
            return (IsKnownType() ? recordTypes[B()].I[fieldIndex] : "");
		}

		public int w()
		{
			return (rdata == null ? writeClass : recordClass);
		}

        public int B()
		{
			return (rdata == null ? writeType : recordType);
		}
		
		public string n()
		{
            return (IsKnownType() ? recordTypes[B()].T : "");
		}

		/// <summary>
		/// Serves list-backed values. For WKS (11) and SRV (33), field 0 is encoded as text and
		/// later fields as a byte or an int into a new buffer that is returned without caching.
		/// Other types cache values[c] as text in fieldValue.
		/// </summary>
		public byte[] x(int c)
		{
			if (fieldValue.Y() == 0)
			{
				IId encoded = new IId();

				switch (recordType) // hard-code as variable-length rdata types
				{
					case 11: if (c == 0)
								encoded.o((string)values[c]);
							 else
								encoded.n((byte)values[c]);

							 return encoded.i();
					case 33: if (c == 0)
								encoded.o((string)values[c]);
							 else
								encoded.x((int)values[c]);

							 return encoded.i();
					default: fieldValue.o(values[c].ToString());
							 break;
				}
			}

			return fieldValue.i();
		}

		/// <summary>
		/// Writes the two bytes at offset as nibble digits from the table, skipping leading zero
		/// nibbles but always writing the last one. Bytes 0x00 0x0A give one digit (index 10), 0x01
		/// 0x00 give three (indexes 1, 0, 0), and 0x00 0x00 give a single index-0 digit.
		/// </summary>
		private void AppendHexGroup(IId target, byte[] data, int offset)
		{
			byte[] hexDigits = new byte[]{0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x61, 0x62, 0x63, 0x64, 0x65 ,0x66};

			if ((data[offset] & 0xF0) != 0)
				target.x(hexDigits[(data[offset] >> 4) & 0x0F]);

			if ((data[offset] & 0xF0) != 0 || (data[offset] & 0x0F) != 0)
				target.x(hexDigits[data[offset] & 0x0F]);

			if ((data[offset] & 0xFF) != 0 || (data[offset+1] & 0xF0) != 0)
				target.x(hexDigits[(data[offset+1] >> 4) & 0x0F]);
				
			target.x(hexDigits[data[offset+1] & 0x0F]);
		}

		/// <summary>
		/// Returns field c by one of three routes: the list through x, a part of the write value,
		/// or decoding rdata by recordType. The last two compute only while fieldValue is empty and
		/// otherwise return the cached bytes.
		/// </summary>
		public byte[] T(int c)
		{
			if (values.Count > 0)
				return x(c);

			if (rdata == null)
			{
				if (fieldValue.Y() == 0)
				{
					// c must be below the number of parts; a negative c selects the last one.
					string[] parts = IWz.iK(writeValue, " ");
					string part = (c < 0 ? parts[parts.Length - 1] : parts[c]);

					fieldValue.v(IWz.ii(part, new char[]{'.'}));
				}

				return fieldValue.i();
			}

			if (fieldValue.Y() == 0)
			{
				// Every case starts again at rdataOffset and re-reads the earlier fields to reach
				// field c. A negative c (fieldIndex starts at -1) matches none of the early
				// breaks, so multi-field types read on to their last field.
				int position = rdataOffset;

				switch (recordType)
				{
					// A record: the four address bytes written in decimal with byte 46 between
					// them.
					case 1 : fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF)));

							 break;
					case 2 :
					case 3 :
					case 4 :
					case 5 :
					case 7 :
					case 8 :
					case 9 :
					case 12: 
					case 19: 
					case 20: 
					// Single-name types: ReadName replaces fieldValue with the name at position.
					case 39: position = ReadName(rdata, position, fieldValue);

							 break;
					case 28: byte[] separator = IWz.Ji(":");
							 byte[] doubleSeparator = IWz.Ji("::");
							 int start = position;
							 int bestStart = -1;
							 int bestLength = 0;
							 int runStart = -1;
							 int runLength = 0;
							 int group;

							 // Finds the longest run of all-zero 16-bit groups; on a tie the
							 // earlier run wins, because only a strictly longer run replaces it.
							 for (group = 0; group < 8; group++)
							 {
								if (rdata[start + group*2] != (byte)0 || rdata[start + group*2 + 1] != (byte)0)
								{
									if (runStart != -1)
									{
										if (bestStart == -1 || runLength > bestLength)
										{
											bestStart = runStart;
											bestLength = runLength;
										}

										runStart = -1;
									}
								}
								else
								{
									if (runStart == -1)
									{
										runStart = group;
										runLength = 1;
									}
									else
										runLength++;
								}
							 }

							 // A run still open after the last group reaches the end of the
							 // address and is compared the same way.
							 if (runStart != -1)
							 {
								if (bestStart == -1 || runLength > bestLength)
								{
									bestStart = runStart;
									bestLength = runLength;
								}
							 }

							 // A single zero group is not collapsed; AppendHexGroup prints it as
							 // one zero digit.
							 if (bestStart != -1 && bestLength < 2)
								bestStart = -1;

							 // Embedded form: a leading run of six zero groups, or of five
							 // followed by bytes 10 and 11 both 0xFF, prints the last four bytes
							 // as decimals joined by byte 46.
							 bool embeddedIPv4 = (bestStart == 0 && (bestLength == 6 || (bestLength == 5 && rdata[start + 10] == 0xFF && rdata[start + 11] == 0xFF)));

							 if (embeddedIPv4)
							 {
								fieldValue.C(doubleSeparator);

								if (bestLength == 5)
									fieldValue.C(IWz.Ji(""));

								fieldValue.i(IWz.Ji("" + (rdata[start + 12] & 0x00FF)));
								fieldValue.n((byte)46);
								fieldValue.i(IWz.Ji("" + (rdata[start + 12 + 1] & 0x00FF)));
								fieldValue.n((byte)46);
								fieldValue.i(IWz.Ji("" + (rdata[start + 12 + 2] & 0x00FF)));
								fieldValue.n((byte)46);
								fieldValue.i(IWz.Ji("" + (rdata[start + 12 + 3] & 0x00FF)));
							 }
							 else
							 {
								// Writing a separator at the run start, then the usual one before
								// the next group, produces the doubled separator. For groups 2001,
								// 0db8, 0, 0, 1, 0, 0, 1 both zero runs are two groups long, so
								// the run at group 2 is collapsed and groups 5 and 6 are printed
								// one by one. An all-zero address ends at group 8 with only the
								// two separators.
								group = 0;
								while (group < 8)
								{
									if (group == bestStart)
									{
										fieldValue.i(separator);
										group += bestLength;

										if (group == 8)
										{
											fieldValue.i(separator);

											break;
										}
									}

									if (group != 0)
										fieldValue.i(separator);

									AppendHexGroup(fieldValue, rdata, start + group*2);
									group++;
								}
							 }

                             break;
					// SOA: two names, then five four-byte counters, with position advanced by 4
					// after each, so reaching field c re-reads every field before it.
					case 6 : position = ReadName(rdata, position, fieldValue);

							 if (c == 0)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 if (c == 1)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 4)));
							 position += 4;

							 if (c == 2)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 4)));
							 position += 4;

							 if (c == 3)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 4)));
							 position += 4;

							 if (c == 4)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 4)));
							 position += 4;

							 if (c == 5)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 4)));
							 position += 4;

							 break;
					// TXT: the first byte is a length and that many following bytes form the
					// value; only the first length-prefixed string is read.
					case 16: fieldValue.T();
							 fieldValue.i(IWz.E(rdata, position+1, (rdata[position] & 0x00FF)));
							 position += rdata[position] + 1;

							 break;
					// HINFO: CPU and OS are consecutive length-prefixed strings, and for c = 1 the
					// CPU string is skipped by its length plus one.
					case 13: fieldValue.T();
							 fieldValue.i(IWz.E(rdata, position+1, (rdata[position] & 0x00FF)));
							 position += ((rdata[position] & 0x00FF)+1);

							 if (c == 0)
								break;
 
							 fieldValue.T();
							 fieldValue.i(IWz.E(rdata, position+1, (rdata[position] & 0x00FF)));
							 position += ((rdata[position] & 0x00FF)+1);

							 break;
					case 14:
					// Two consecutive names, the second starting where ReadName reports the first
					// one ended.
					case 17: position = ReadName(rdata, position, fieldValue);

							 if (c == 0)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 break;
					case 15:
					case 18: 
					// MX, AFSDB and RT: a two-byte number followed by a name.
					case 21: fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 0)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 break;
					// WKS: four address bytes, a protocol byte, then a port bitmap read through to
					// the end of the rdata array.
					case 11: fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF))).n((byte)46);
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF)));

							 if (c == 0)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + (rdata[position++] & 0x00FF)));

							 if (c == 1)
								break;

							 fieldValue.T();

							 int highBit = 1 << 7, bit;
							 int portNumber;

							 // Each set bit, most significant first, adds its overall bit index as
							 // a port, with byte 32 between ports: a first bitmap byte 0x40 gives
							 // port 1 and a second byte 0x80 gives port 8.
							 for (portNumber = 0; position < rdata.Length; position++)
							 {
								for (bit = 0; bit < 8; bit++)
								{
									if ((rdata[position] & (highBit >> bit)) != 0)
									{
										if (fieldValue.Y() > 0)
											fieldValue.n((byte)32);

										fieldValue.i(IWz.Ji("" + portNumber));
									}

									portNumber++;
								}
							 }

                             break;
					// SRV: priority, weight and port are two-byte numbers, followed by the target
					// name.
					case 33: fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 0)
								break;
  
							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 1)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 2)
								break;

							 position = ReadName(rdata, position, fieldValue);

                             break;
					// NAPTR: two two-byte numbers, then the remaining four fields each read by
					// ReadName in turn.
					case 35: fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 0)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 1)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 if (c == 2)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 if (c == 3)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 if (c == 4)
								break;

							 position = ReadName(rdata, position, fieldValue);

							 break;
					// CERT: two two-byte numbers and a one-byte algorithm, then the remaining
					// rdataLength - 5 bytes as the certificate; a 105-byte record leaves 100
					// bytes.
					case 37: fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 0)
								break;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 2)));
							 position += 2;

							 if (c == 1)
								break;
  
							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.B(rdata, position, 1)));
							 position++;

							 if (c == 2)
								break;
  
							 fieldValue.T();
							 fieldValue.h(rdata, position, position + (rdataLength - 5));

							 break;
					// A6: the first byte is the prefix length, and field 1 passes 16 -
					// prefixLength to IWz.Em.
					case 38: int prefixLength = IWz.B(rdata, position, 1);

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + prefixLength));

							 if (c == 0)
								break;

							 position++;

							 fieldValue.T();
							 fieldValue.i(IWz.Ji("" + IWz.Em(rdata, position, 16 - prefixLength)));

							 if (c == 1)
								break;

							 position = ReadName(rdata, 16, fieldValue);

							 break;
					// Codes missing from this switch land here, including types that are in the
					// table, such as NULL (10).
					default: String message = "Unknown record type (can't parse fields).";

							 throw new WIk(223, message);
				}
			}

			return fieldValue.i();
		}

		public string T()
		{
			byte[] value = T(fieldIndex);

			// CERT field 3 holds raw copied bytes rather than digits or names, so it goes through
			// IWz.C(8, ...) before IWz.Jg.
			return ((recordType == 37 && fieldIndex == 3) ? IWz.Jg(IWz.C(8, value)) : IWz.Jg(value));
		}

		/// <summary>
		/// Replaces the contents of target with the name at offset and returns the offset just past
		/// that name as it is stored there.
		/// </summary>
		private static int ReadName(byte[] data, int offset, IId target)
		{
			target.T();

			return ReadLabels(data, offset, target, true);
		}

		/// <summary>
		/// Walks length-prefixed labels, joining them with byte 46, until a zero byte or the end of
		/// the array. next records where the name at the starting offset ends: after its zero byte,
		/// after the first two-byte pointer, or at data.Length when the array runs out.
		/// </summary>
		private static int ReadLabels(byte[] data, int offset, IId target, bool recurse)
		{
			int pointer, next = -1;
			int segmentStart = offset;

			while (true)
			{
				if (offset >= data.Length || offset < 0)
				{
					if (next < 0)
						next = data.Length;

					break;
				}
				else if (data[offset] == 0)
				{
					if (next < 0)
						next = offset + 1;

					break;
				}
				else if ((data[offset] & 192) != 0) // compressed name pointer
				{
					// The low six bits of the first byte and all of the second byte give the
					// target offset: bytes 0xC0 0x0C point to offset 12.
					pointer = (256 * (data[offset] & 63) + data[offset+1]);

					if (next < 0)
						next = offset + 2;

					// a pointer must refer to an earlier part of the message
					if (pointer >= segmentStart)
						break;

					// A jump is accepted only below segmentStart, so each one moves strictly
					// backward and a chain of pointers cannot repeat.
					segmentStart = pointer;
					offset = pointer;
				}
				else
				{
					if (target.Y() > 0)
						target.n((byte)46);
	
					target.h(data, offset + 1, offset + 1 + data[offset]);

					offset = offset + 1 + data[offset];

					// With recurse false only one label is appended, and next is set just past it.
					if (!recurse)
					{
						if (next < 0)
							next = offset;

						break;
					}
				}
			}

			return next;
		}

		public override Object Clone()
		{
		   // MemberwiseClone copies references, so a clone shares rdata, values and the fieldValue
		   // cache with its source.
		   return(this.MemberwiseClone());
		}
	}
}
