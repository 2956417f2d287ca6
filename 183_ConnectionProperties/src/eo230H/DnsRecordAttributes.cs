/*
 * Turns one DNS resource record into named text values, one per field. A static table indexed by
 * record type number gives each supported type its mnemonic and field names. Wep uses the table to
 * report the type name, field count and field names. It decodes the value of a chosen field from
 * one of three sources: wire bytes at an offset, a space-separated presentation string, or a list
 * of preparsed values. Callers pick a field with A, then read it as bytes through E or as a string
 * through m; the bytes go into one per-instance buffer that is rebuilt only while its R() is 0,
 * and A calls J on it whenever the selected field changes.
 */
using System;
using System.Collections;

namespace eo230H
{
    // name and field names of a DNS record type
    internal sealed class Web {
        public string f = "";
        public int k = 0;
        public string[] fkf = new string[0];

        /// <summary>
        /// Stores the mnemonic in f, the field names in fkf and their count in k; fkf refers to the
        /// same array passed in, and a null fields array throws on fields.Length.
        /// </summary>
        internal Web(string name, string[] fields)
        {
            f = name;
            k = fields.Length;
            fkf = fields;
        }
    }

    /// <summary>
    /// Decoder for a single DNS record; fieldIndex selects which field E and m return.
    /// </summary>
    internal sealed class Wep : MAC {
        static Web[] recordTypes;

		 static Wep()
		{
			// Slots are indexed by DNS type number; types without an entry stay null, IsKnownType
			// treats them as unsupported, and n then reports 0 fields.
			recordTypes = new Web[256];
			for (int n = 0; n < 256; n++)
				recordTypes[n] = null;

			recordTypes[1] = new Web("A", new String[] { "ADDRESS" });
			recordTypes[28] = new Web("AAAA", new String[] { "ADDRESS" });
			recordTypes[2] = new Web("NS", new String[] { "DNAME" });
			recordTypes[3] = new Web("MD", new String[] { "MADNAME" });
			recordTypes[4] = new Web("MF", new String[] { "MADNAME" });
			recordTypes[5] = new Web("CNAME", new String[] { "CNAME" });
			// The order of these names must match the parse order in E, where indexes 0 and 1 are
			// names and 2 to 6 are four-byte numbers.
			recordTypes[6] = new Web("SOA", new String[] { "MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM" });
			recordTypes[7] = new Web("MB", new String[] { "MADNAME" });
			recordTypes[8] = new Web("MG", new String[] { "MGMNAME" });
			recordTypes[9] = new Web("MR", new String[] { "NEWNAME" });
			// NULL has no fields, so n returns 0 and A rejects every index.
			recordTypes[10] = new Web("NULL", new String[0]);
			recordTypes[11] = new Web("WKS", new String[] { "ADDRESS", "PROTOCOL", "SERVICEMAP" });
			recordTypes[12] = new Web("PTR", new String[] { "PTRDNAME" });
			recordTypes[13] = new Web("HINFO", new String[] { "CPU", "OS" });
			recordTypes[14] = new Web("MINFO", new String[] { "RMAILBX", "EMAILBX" });
			recordTypes[15] = new Web("MX", new String[] { "PREFERENCE", "EXCHANGE" });
			recordTypes[16] = new Web("TXT", new String[] { "TXT" });
			recordTypes[17] = new Web("RP", new String[] { "MBOXDNAME", "TXTDNAME" });
			recordTypes[18] = new Web("AFSDB", new String[] { "SUBTYPE", "HOSTNAME" });
			recordTypes[19] = new Web("X25", new String[] { "PSDNADDRESS" });
			recordTypes[20] = new Web("ISDN", new String[] { "ISDNADDRESS" });
			recordTypes[21] = new Web("RT", new String[] { "PREFERENCE", "INTERMEDIATE" });
			recordTypes[33] = new Web("SRV", new String[] { "PRIORITY", "WEIGHT", "PORT", "TARGET" });
			recordTypes[35] = new Web("NAPTR", new String[] { "ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT" });
			recordTypes[37] = new Web("CERT", new String[] { "TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE" });
			recordTypes[38] = new Web("A6", new String[] { "PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME" });
			recordTypes[39] = new Web("DNAME", new String[] { "DNAME" });
		}

		/// <summary>
		/// Stays -1 until A selects a field; R and m read it directly.
		/// </summary>
		int fieldIndex = -1;
		/// <summary>
		/// When null, J, K and b answer from the text-form fields instead of name, recordClass and
		/// recordType.
		/// </summary>
		byte[] data = null;
		/// <summary>
		/// Start of this record's field data within data; offset + length also bounds the WKS
		/// bitmap loop.
		/// </summary>
		int offset = 0;
		string name = "";
		int recordClass = 0;
		int recordType = 0;
		int length = 0;
		/// <summary>
		/// When non-empty, E delegates to x and ignores both data and text.
		/// </summary>
		ArrayList values = new ArrayList();
		string textName = null;
		int textType = 0;
		int textClass = 0;
		string text = null;

		ydZ buffer = new ydZ();

        // constructors for different cases
		public Wep()
		{
		}

		/// <summary>
		/// Record read from wire bytes; E parses the fields from offset according to recordType.
		/// </summary>
		public Wep(byte[] data, int offset, int length, string name, int recordClass, int recordType)
		{
			this.data = data;
			this.offset = offset;
			this.name = name;
			this.recordClass = recordClass;
			this.recordType = recordType;
			this.length = length;
		}

		/// <summary>
		/// Record given as presentation text; E splits text on spaces to get the field values.
		/// </summary>
		public Wep( String textName,  int textType,  int textClass, String text)
		{
			this.textName = textName;
			this.textType = textType;
			this.textClass = textClass;
			this.text = text;
		}

		/// <summary>
		/// Record given as values already split into fields, one list entry per field index, read
		/// by x.
		/// </summary>
		public Wep( ArrayList values,  int length,  String name,  int recordClass,  int recordType)
		{
			this.values = values;
			this.name = name;
			this.recordClass = recordClass;
			this.recordType = recordType;
			this.length = length;
		}

		public String J()
		{
			return data == null ? textName : name;
		}

	

		bool IsKnownType()
		{
			// The type must be 1 to 255 and have a table entry; b() picks the text or wire type
			// depending on whether data is set.
			return b() > 0 && b() < 256 && recordTypes[b()] != null;
		}

		public int n()
		{
			return IsKnownType() ? recordTypes[b()].k : 0;
		}

		public void A( int index)
		{
			// With n() at 0 every index fails, so a record of unknown type cannot select any
			// field.
			if (index < 0 || index >= n()) {
				throw new oUM(221, "Field index out of range.");
			}

			// J is called on the buffer only when the index changes, so E and x rebuild for the
			// new field; selecting the same field again keeps what is there.
			if (fieldIndex != index) {
				fieldIndex = index;
				buffer.J();
			}
		}

		public String R()
		{
			// Indexes with fieldIndex, so A must have been called first.
			return IsKnownType() ? recordTypes[b()].fkf[fieldIndex] : "";
		}

		public int K()
		{
			return data == null ? textClass : recordClass;
		}

		public int b()
		{
			return data == null ? textType : recordType;
		}

		public String E()
		{
			return IsKnownType() ? recordTypes[b()].f : "";
		}

		public byte[] x( int index)
		{
			// For types other than WKS and SRV, the string form is written into the shared buffer
			// only while buffer.R() is 0 and is reused after that.
			if (buffer.R() == 0) {
				ydZ result = new ydZ();

				// WKS and SRV are built in a new result object on each call; index 0 is taken as a
				// string, later indexes are unboxed as byte for WKS and int for SRV, and a value
				// boxed as another type throws InvalidCastException.
				switch (recordType) {
				// WKS
				case 11:
                   if (index == 0) {
                       result.b((string)values[index]);
                    } else {
                       result.Q((byte) values[index]);
                    }

                   return result.n();
				
				// SRV
				case 33:
					if (index == 0) {
                       result.b((string) values[index]);
                    }else {
                       result.m((int) values[index]);
                    }

                  return result.n();
				}

				buffer.b(values[index].ToString());
			}
			return buffer.n();
		}

		/// <summary>
		/// Writes the 16-bit group at position and position+1 as lowercase hex without leading
		/// zeros but with at least one digit: 0x00 0x0a gives a, 0x01 0x00 gives 100, 0x20 0x01
		/// gives 2001. position+1 must lie inside bytes.
		/// </summary>
		void AppendHexGroup(ydZ target,  byte[] bytes,  int position)
		{
			byte[] digits = {
				(byte)'0',
				(byte)'1',
				(byte)'2',
				(byte)'3',
				(byte)'4',
				(byte)'5',
				(byte)'6',
				(byte)'7',
				(byte)'8',
				(byte)'9',
				(byte)'a',
				(byte)'b',
				(byte)'c',
				(byte)'d',
				(byte)'e',
				(byte)'f'
			};

			if ((bytes[position] & 240) != 0) {
				target.m(digits[((bytes[position] >> 4) & 15)]);
			}

			// Once the first byte is nonzero its low digit is kept, so inner zeros survive: 0x10
			// 0x00 gives 1000.
			if ((bytes[position] & 240) != 0 || (bytes[position] & 15) != 0) {
				target.m(digits[bytes[position] & 15]);
			}

			if ((bytes[position] & 255) != 0 || (bytes[position + 1] & 240) != 0) {
				target.m(digits[((bytes[position + 1] >> 4) & 15)]);
			}

			target.m(digits[bytes[position + 1] & 15]);
		}

		public byte[] E( int index)
		{
			// Sources are tried in this order: preparsed values, then the text form when data is
			// null, then wire bytes.
			if (values.Count > 0) {
				return x(index);
			}
			else if (data == null) {
				if (buffer.R() == 0) {
					String[] parts = ydX.sl(text, " ");
					// A negative index takes the last space-separated part; that part goes through
					// ydX.sh with '.' before being handed to buffer.R.
					String part = index >= 0 ? parts[index] : parts[parts.Length - 1];
                   buffer.R(ydX.sh(part, new char[] { '.' }));
				}

				return buffer.n();
			}
			else {
				// Wire parsing runs only while buffer.R() is 0; pos starts at offset and advances
				// field by field.
				if (buffer.R() == 0) {
					int pos = offset;

               switch (recordType) {
            
					// A
					case 1:
               
						// Four bytes written as decimal octets joined by '.', so 192 0 2 1 gives
						// 192.0.2.1.
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255)));
						break;

					// NS, MD, MF, CNAME, MB, MG, MR, PTR, X25, ISDN, DNAME
					// Single name record
					case 2:
					case 3:
					case 4:
					case 5:
					case 7:
					case 8:
					case 9:
					case 12:
					case 19:
					case 20:
               case 39:
						// These types have a single name field, so index is not consulted.
						pos = ReadName(data, pos, buffer);
						break;

					// AAAA
					// IPv6 address
					case 28:
						byte[] colon = ydX.Xb(":");
						byte[] doubleColon = ydX.Xb("::");
                  int start = pos;
						int bestStart = -1;
						int bestCount = 0;
						int runStart = -1;
						int runCount = 0;
                  int group;

						// find longest run of zeros
						for(group = 0; group < 8; group++) {
							if (data[start + group * 2] == 0 && data[start + group * 2 + 1] == 0) {
								if (runStart == -1) {
									runStart = group;
									runCount = 1;
								}
								else {
									runCount++;
								}
							}
							else {
								if (runStart != -1) {
										if (bestStart == -1 || runCount > bestCount) {
											bestStart = runStart;
											bestCount = runCount;
										}

										runStart = -1;
								}
							}
						}

						// A run that reaches the last group is closed here, because the loop
						// closes runs only on a nonzero group.
						if (runStart != -1) {
							if (bestStart == -1 || runCount > bestCount) {
								bestStart = runStart;
								bestCount = runCount;
							}
						}

						// A lone zero group is not compressed and is printed as 0.
						if (bestStart != -1 && bestCount < 2) {
							bestStart = -1;
						}

						// check for embedded IPv4 address
						// <prefix>:ffff:a.b.c.d
						if (bestStart == 0 && (bestCount == 6 || (bestCount == 5 && data[start + 10] == 255 && data[(start + 10) + 1] == 255))) {
                     buffer.n(doubleColon);
							if (bestCount == 5) {
								// Mapped IPv4 address
								buffer.n(ydX.Xb(""));
							}

							buffer.E(ydX.Xb("" + (data[start + 12] & 255))).Q((byte)46);
							buffer.E(ydX.Xb("" + (data[(start + 12) + 1] & 255))).Q((byte)46);
							buffer.E(ydX.Xb("" + (data[(start + 12) + 2] & 255))).Q((byte)46);
							buffer.E(ydX.Xb("" + (data[(start + 12) + 3] & 255)));
						}
						else {
							// For 2001:db8:0:0:0:0:0:1 the best run starts at group 2 and has
							// length 5; group 2 writes ':' and jumps to 7, which writes ':' and 1,
							// giving 2001:db8::1. A run that reaches group 8 writes the second
							// colon and stops, so an all-zero address gives ::.
							for(group = 0; group < 8; group++) {
								if (group == bestStart) {
									buffer.E(colon);
									group += bestCount;

									if (group == 8) {
										buffer.E(colon);

										break;
									}
								}

								if (group!= 0) {
									buffer.E(colon);
								}

								this.AppendHexGroup(buffer, data, start + group * 2);
							}
						}

						break;

					// SOA
					// MNAME
					// RNAME
					case 6:
						// Fields are parsed in wire order and parsing stops after the requested
						// index, so earlier fields are walked only to find where the next one
						// starts.
						pos = ReadName(data, pos, buffer);

						if (index == 0) {
							break;
						}
						pos = ReadName(data, pos, buffer);

						if (index == 1) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 4)));

						// serial
						pos += 4;

						if (index == 2) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 4)));

						// refresh
						pos += 4;

						if (index == 3) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 4)));

						// retry
						pos += 4;

						if (index == 4) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 4)));

						// expire
						pos += 4;

						if (index == 5) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 4)));

						// minimum
						pos += 4;
						break;

					// TXT
					// RDATA
					case 16:
						// Only the first length-prefixed string is decoded: the byte at pos gives
						// its length and the text follows.
						buffer.J();
						buffer.E(ydX.u(data, pos + 1, data[pos] & 255));
						pos += data[pos] + 1;
						break;

					// HINFO
					// CPU
					// OS
					case 13:
						// CPU and OS are consecutive length-prefixed strings; for index 1 the CPU
						// string is skipped by its length byte plus one.
						buffer.J();
						buffer.E(ydX.u(data, pos + 1, data[pos] & 255));
						pos += (data[pos] & 255) + 1;

						if (index == 0) {
							break;
						}
						buffer.J();
						buffer.E(ydX.u(data, pos + 1, data[pos] & 255));
						pos += (data[pos] & 255) + 1;
						break;

					// MINFO
					// RP
					case 14:
					case 17:
						// Two names in a row; the second starts where ReadName stopped after the
						// first.
						pos = ReadName(data, pos, buffer);

						if (index == 0) {
							break;
						}
						pos = ReadName(data, pos, buffer);
						break;

					// MX
					// AFSDB
					// RT
					// preference
					case 15:
					case 18:
					case 21:
						// A two-byte number comes first, so the name for index 1 starts two bytes
						// in.
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 0) {
							break;
						}
						pos = ReadName(data, pos, buffer);
						break;

					// WKS
					// address
					case 11:
						// Address as dotted decimal, then one protocol byte, then the port bitmap.
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255))).Q((byte)46);
						buffer.E(ydX.Xb("" + (data[pos++] & 255)));

						if (index == 0) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + (data[pos++] & 255)));

						if (index == 1) {
							break;
						}
						buffer.J();
						byte mask = 128;
                  int port;
						// The bitmap runs to the end of the record, capped at the array length.
						int end = Math.Min(offset + length, data.Length);

						// Bit n of bitmap byte i, counting from the high bit, stands for port
						// 8*i+n, so bytes 0x00 0x05 list ports 13 and 15; a space byte is placed
						// before each port once buffer.R() is above 0.
						for (port = 0; pos < end; pos++) {
							for(int bit = 0; bit < 8; bit++) {
								if ((data[pos] & (mask >> bit)) != 0) {
									if (buffer.R() > 0) {
										buffer.Q((byte)32);
									}
									buffer.E(ydX.Xb("" + port));
								}

								port++;
							}
						}

						break;

					// SRV
					// priority
					case 33:
						// Priority, weight and port take two bytes each, so the target name starts
						// six bytes in.
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 0) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 1) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));

						// port
						pos += 2;

						if (index == 2) {
							break;
						}

						// target
						pos = ReadName(data, pos, buffer);
						break;
	
					// NAPTR
					// order
					case 35:
						// The first two fields take two bytes each; the four later fields are each
						// read with ReadName, each starting where the previous one ended.
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 0) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 1) {
							break;
						}
						pos = ReadName(data, pos, buffer);

						if (index == 2) {
							break;
						}
						pos = ReadName(data, pos, buffer);

						if (index == 3) {
							break;
						}
						pos = ReadName(data, pos, buffer);

						if (index == 4) {
							break;
						}
                     pos = ReadName(data, pos, buffer);
                     break;
					// CERT
					// type
					case 37:
						// Type and key tag take two bytes each and algorithm one, so the
						// certificate data starts five bytes in.
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 0) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 2)));
						pos += 2;

						if (index == 1) {
							break;
						}
						buffer.J();
						buffer.E(ydX.Xb("" + ydX.p(data, pos, 1)));

						// algorithm
						pos++;

						if (index == 2) {
							break;
						}
						buffer.J();
                    buffer.o(data, pos, (pos + length) - 5);
						break;

					// A6
					// prefix_len
					case 38:
						// The prefix length byte is also used as the count 16 - prefixLength given
						// to ydX.Wu; a null result becomes an empty string.
						int prefixLength = ydX.p(data, pos, 1);
						buffer.J();
						buffer.E(ydX.Xb("" + prefixLength));

						if (index == 0) {
							break;
						}
						pos++;
						buffer.J();
						buffer.E(ydX.Xb(ydX.Wu(data, pos, 16 - prefixLength) ?? ""));

						if (index == 1) {
							break;
						}
						ReadName(data, 16, buffer);
						break;

					// Types listed in the table but without a parser here, such as NULL, throw
					// error 223.
					default:
						String message = "Unknown record type (can't parse fields).";
						throw new oUM(223, message);
					}
				}

				return buffer.n();
			}
		}
        /// <summary>
        /// The certificate field of CERT (type 37, index 3) is passed through ydX.Q with 8 before
        /// ydX.Xu; every other field goes straight to ydX.Xu.
        /// </summary>
        public String m() {
            byte[] value = E(fieldIndex);
            if (recordType == 37 && fieldIndex == 3)
            {
                return ydX.Xu(ydX.Q(8, value));
            }
            else
            {
                return ydX.Xu(value);
            }
        }
      
        /// <summary>
        /// Calls J on target first, then reads with compression enabled.
        /// </summary>
        static int ReadName( byte[] bytes,  int position,  ydZ target) {
            target.J();
            return ReadName(bytes, position, target, true);
        }
		 static int ReadName( byte[] bytes,  int position,  ydZ target,  bool compressed)
		{
			// The limit starts at the array length, so the first pointer may aim anywhere earlier
			// in the message.
			return ReadName(bytes, position, target, compressed, bytes.Length);
		}

		// pointers have to lead strictly backwards, below every earlier pointer target of the same name
		static int ReadName( byte[] bytes,  int position,  ydZ target,  bool compressed,  int limit)
		{
			// An out-of-range start returns bytes.Length, so later reads from that position also
			// end at once without output.
			if (position >= bytes.Length || position < 0) {
				return bytes.Length;
			}

			if (bytes[position] == 0) {
				// zero length label, end of compressed name
				return position + 1;
			}

			// Any of the top two bits set marks a pointer, and the remaining 14 bits give its
			// target: 0xC0 0x0C points to offset 12.
			if ((bytes[position] & 192) != 0) {
				// compression pointer
				int pointer = 256 * (bytes[position] & 63) + bytes[position + 1];
				// The target must lie below both the pointer and the previous target, and it
				// becomes the new limit, so every jump goes strictly lower and the recursion ends;
				// a pointer that fails this check is skipped and the name ends there.
				if (pointer < position && pointer < limit) {
					ReadName(bytes, pointer, target, compressed, pointer);
				}
				// A pointer always ends the name at this spot, so the caller continues two bytes
				// further on.
				return position + 2;
			}

			// Each label is preceded by '.' once target.R() is above 0.
			if (target.R() > 0) {
				target.Q((byte)46);
			}

            // The length byte sits at position and the label bytes follow it.
            target.o(bytes, position + 1, position + 1 + bytes[position]);

			// Without compression only one label is read; otherwise the next label follows
			// directly.
			if (!compressed) {
				return position + 1 + bytes[position];
			}
			else {
				return ReadName(bytes, (position + 1) +  bytes[position], target, compressed, limit);
			}
		}

		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}

	}
}
